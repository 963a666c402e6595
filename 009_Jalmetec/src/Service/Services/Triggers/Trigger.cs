namespace Jalmetec.Service.Services.Triggers
{
    /// <summary>
    /// A watched condition; Key names it in the stored trigger statuses.
    /// </summary>
    public abstract class Trigger
    {
        public string Key { get; set; }
    }

    /// <summary>
    /// A trigger whose condition has raised an alert.
    /// </summary>
    public class AlertedTrigger : Trigger
    {
    }
}
