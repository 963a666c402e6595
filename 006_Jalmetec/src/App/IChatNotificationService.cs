/*
 * Contract for asynchronously surfacing chat activity as an alert or a chat window.
 */
using System.Threading.Tasks;

namespace Jalmetec.App {
  public interface IChatNotificationService {
    Task ShowAlert();
    Task ShowChatWindow();
  }
}
