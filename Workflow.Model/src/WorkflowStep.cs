namespace Workflow.Model;

/// <summary>
/// Runs ActionName of ApplicationName with the previous step's result, or with the payload
/// envelope read from ParameterFilePath, or with nothing.
/// </summary>
public class WorkflowStep
{
    public int Order { get; set; }
    public string ApplicationName { get; set; } = string.Empty;
    public string ActionName { get; set; } = string.Empty;
    public string? ParameterFilePath { get; set; }
    public bool ContinueOnError { get; set; }
    public bool UseLastStepResultAsParameter { get; set; }
}
