/// <summary>
/// Implemented by objects that react to an alert, given its AlertDefinition.
/// </summary>
public interface IAlertHandler
{
    void HandleAlert(AlertDefinition definition);
}
