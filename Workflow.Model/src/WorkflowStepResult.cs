namespace Workflow.Model;

/// <summary>
/// Outcome of one step: Result is the action's reply as readable JSON, Error the failure message.
/// </summary>
public class WorkflowStepResult
{
    public string ApplicationName { get; set; } = string.Empty;
    public string ActionName { get; set; } = string.Empty;
    public bool Success { get; set; }
    public string? Error { get; set; }
    public string? Result { get; set; }
}
