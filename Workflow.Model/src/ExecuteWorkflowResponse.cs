using Melnevia.Chat.Abstraction.Base;

namespace Workflow.Model;

/// <summary>
/// One result per step that ran, in the order they ran.
/// </summary>
public class ExecuteWorkflowResponse : BasePayload<List<WorkflowStepResult>>
{
    public ExecuteWorkflowResponse()
    {
    }

    public ExecuteWorkflowResponse(List<WorkflowStepResult> results) : base(results)
    {
    }
}
