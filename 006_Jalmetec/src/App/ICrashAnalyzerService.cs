/*
 * Contract with a single parameterless operation for logging crashes.
 */
namespace Jalmetec.App {
  public interface ICrashAnalyzerService {
    void LogCrashes();
  }
}
