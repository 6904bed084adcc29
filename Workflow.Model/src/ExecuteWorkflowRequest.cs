/*
 * Payload carrying one WorkflowDefinition; built empty, or around a given workflow.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Workflow.Model;

public class ExecuteWorkflowRequest : BasePayload<WorkflowDefinition>
{
    public ExecuteWorkflowRequest()
    {
    }

    public ExecuteWorkflowRequest(WorkflowDefinition workflow) : base(workflow)
    {
    }
}
