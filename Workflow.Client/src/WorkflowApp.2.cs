/*
 * Runs a workflow, which is an ordered list of actions on other chat applications, and reports how
 * each step went. OnInit registers ExecuteWorkflow as an action of this thin client app.
 * ExecuteWorkflow calls each step through the context, optionally with a payload read from a JSON
 * file, and gathers one WorkflowStepResult per attempted step. RunWorkflowCommand is the console
 * entry: it parses a workflow file, invokes that action through an IApplicationRunner and prints a
 * colored summary.
 */
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Common;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Messaging;
using Workflow.Model;

namespace Workflow.Client;

public class WorkflowApp : BaseThinClientApp 
{
    private readonly IApplicationManager       _applicationManager;
    private readonly ILogger<WorkflowApp>      _logger;

    public WorkflowApp(ITranslator<TranslationsWorkflow> translator, IApplicationManager applicationManager, ILogger<WorkflowApp> logger) : base(translator)
    {
        _applicationManager = applicationManager;
        _logger = logger;
    }

    protected override Task OnInit()
    {
        AddAction<ExecuteWorkflowRequest, ExecuteWorkflowResponse>(ExecuteWorkflow);
        return base.OnInit();
    }

    /// <summary>
    /// Returns results only for steps that were attempted. A step that throws with ContinueOnError
    /// false ends the loop, so later steps get no entry. For example, three steps where step 2
    /// throws and may not continue give two results and a log line of 1/2 successful.
    /// </summary>
    public async Task<ExecuteWorkflowResponse> ExecuteWorkflow(IThinClientContext context, ExecuteWorkflowRequest request)
    {
        List<WorkflowStepResult> results = [];

        var workflow = request.D;

        _logger.LogInformation($"Starting workflow: {workflow.Name}");

        // Execute each step in order
        foreach (var step in workflow.Steps.OrderBy(s => s.Order))
        {
            
            // Steps run in ascending Order, and OrderBy is stable, so steps sharing an Order value
            // run in their list order. Each result starts as failed and becomes a success only
            // once the action returns.
            var stepResult = new WorkflowStepResult
            {
                ApplicationName = step.ApplicationName,
                ActionName      = step.ActionName,
                Success         = false
            };

            try
            {
                _logger.LogInformation($"Executing step {step.Order}: {step.ApplicationName}.{step.ActionName}");

                IPayload? payload = null;
                // A payload is loaded only when a path is given and the file exists. Otherwise the
                // action runs with a null payload and no error is raised. The file must hold a
                // serialized PayloadEnvelope whose D is passed on, and a null envelope also yields
                // a null payload.
                if (! string.IsNullOrEmpty(step.ParameterFilePath) && File.Exists(step.ParameterFilePath))
                {
                    var json = await File.ReadAllTextAsync(step.ParameterFilePath);

                    _logger.LogInformation($"Loading parameters from: {step.ParameterFilePath}");

                    var payloadEnvelope = PayloadEnvelope.Deserialize(json);
                    payload = payloadEnvelope?.D;
                }

                // Execute the action
                var result = await context.RunAction(step.ApplicationName, step.ActionName, payload);

                // Returning without an exception counts as success unless the result is a
                // translatable error reporting IsError. Such an error marks the step failed but
                // does not stop the loop, since ContinueOnError is only consulted in the catch.
                stepResult.Success = true;

                if (result is ITranslatableError te)
                {
                    stepResult.Success = ! te.IsError();
                    
                    if ( ! stepResult.Success)
                    {
                        stepResult.Error = te.Message;
                        _logger.LogWarning("Step {StepOrder} returned an error: {ErrorMessage}", 
                            step.Order, stepResult.Error);
                    }
                }
                
                // A null result leaves Result null, which the console report then skips.
                stepResult.Result = result?.SerializeForHumans();

                _logger.LogInformation("Step {StepOrder} completed {StepResult}", step.Order, stepResult.Success ? "successfully" : "with errors");

                payload = null;
            }
            catch (Exception ex)
            {
                stepResult.Success = false;
                stepResult.Error   = ex.Message;

                _logger.LogError(ex, "Step {StepOrder} failed: {ErrorMessage}", step.Order, ex.Message);

                // Check if we should continue on error
                if ( ! step.ContinueOnError)
                {
                    _logger.LogWarning("Stopping workflow execution due to error in step {StepOrder}", step.Order);
                    // Added here because break skips the Add at the end of the loop body. Without
                    // it, the failing step would be missing from the response.
                    results.Add(stepResult);
                    break;
                }
            }

            results.Add(stepResult);
        }

        _logger.LogInformation("Workflow '{WorkflowName}' completed with {SuccessfulSteps}/{TotalSteps} successful steps",
            workflow.Name, results.Count(r => r.Success), results.Count);

        return new ExecuteWorkflowResponse(results);
    }

    public static async Task<bool> RunWorkflowCommand(string workflowFile, ILogger _logger, IApplicationRunner _manager)
    {
        _logger.LogInformation($"Loading workflow from: {workflowFile}");

        try
        {
            var json        = await File.ReadAllTextAsync(workflowFile);
            // Malformed JSON throws and is handled by the outer catch, while a JSON null literal
            // yields null and is reported below. Property names are matched case-sensitively under
            // default serializer options.
            var workflow = System.Text.Json.JsonSerializer.Deserialize<WorkflowDefinition>(json);

            if (workflow == null)
            {
                _logger.LogError("Failed to parse workflow file");
                Console.WriteLine("Error: Failed to parse workflow file");
                return false;
            }

            _logger.LogInformation($"Executing workflow: {workflow.Name}");
            Console.WriteLine($"\n=== Executing Workflow: {workflow.Name} ===");
            Console.WriteLine($"Description: {workflow.Description}");
            Console.WriteLine($"Steps: {workflow.Steps.Count}");
            Console.WriteLine();

            // Execute the workflow
            var request = new ExecuteWorkflowRequest(workflow);
            // The cast gives null if the runner returns anything other than an
            // ExecuteWorkflowResponse, and that is then treated like a missing result.
            var result  = await _manager.RunAction<WorkflowApp>("ExecuteWorkflow", request) as ExecuteWorkflowResponse;

            if (result == null || result.D == null)
            {
                _logger.LogError("Workflow execution failed - no result returned");
                Console.WriteLine("Error: Workflow execution failed");
                return false;
            }

            // Display results
            Console.WriteLine("\n=== Workflow Results ===");
            var successCount = result.D.Count(r => r.Success);
            var totalCount   = result.D.Count;

            Console.WriteLine($"Completed: {successCount}/{totalCount} steps successful\n");

            foreach (var stepResult in result.D)
            {
                var status = stepResult.Success ? "✓ SUCCESS" : "✗ FAILED";
                var color = stepResult.Success ? ConsoleColor.Green : ConsoleColor.Red;

                Console.ForegroundColor = color;
                Console.Write($"[{status}]");
                Console.ResetColor();
                Console.WriteLine($" {stepResult.ApplicationName}.{stepResult.ActionName}");

                if ( ! string.IsNullOrEmpty(stepResult.Result))
                {
                    Console.WriteLine($"  Result: {stepResult.Result}");
                }

                if ( ! string.IsNullOrEmpty(stepResult.Error))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"  Error: {stepResult.Error}");
                    Console.ResetColor();
                }

                Console.WriteLine();
            }

            // An empty step list gives 0/0 and counts as full success. A run stopped early is
            // compared against attempted steps only, so steps that never ran do not lower the
            // ratio.
            if (successCount == totalCount)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Workflow completed successfully!");
                Console.ResetColor();
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("Workflow completed with errors.");
                Console.ResetColor();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to execute workflow");
            Console.WriteLine($"Error executing workflow: {ex.Message}");
            // Failures are logged and printed, then rethrown wrapped. The method therefore returns
            // false only for an unparsable file or a missing result, and true whenever results
            // were printed, even if some steps failed.
            throw new MelneviaException("Failed to execute workflow", ex);
        }

        return true;
    }
}
