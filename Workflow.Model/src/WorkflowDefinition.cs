namespace Workflow.Model;

/// <summary>
/// A workflow as read from its JSON file: steps run in ascending Order.
/// </summary>
public class WorkflowDefinition
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public List<WorkflowStep> Steps { get; set; } = [];
}
