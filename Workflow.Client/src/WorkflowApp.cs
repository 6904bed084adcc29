/*
 * WorkflowApp runs a sequence of application actions described by a WorkflowDefinition, one step
 * at a time in ascending Order, through the thin client context. Each step gets its parameters
 * from the previous step's payload, from a JSON envelope file, or not at all. Each step's outcome
 * is recorded in a WorkflowStepResult, and the list is returned as ExecuteWorkflowResponse. The
 * static RunWorkflowCommand and RunWorkflow let a console host load a definition from JSON, invoke
 * the action named "ExecuteWorkflow" through IApplicationRunner and print a coloured summary.
 * OnInit registers ExecuteWorkflow together with Show, which opens this application and hands a
 * payload to the main frame.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using System.Text.Json;
using Melnevia.Chat.Messaging;
using Workflow.Model;
using Melnevia.Chat.Common;
using Melnevia.Chat.Abstraction.Payloads;
using System.IO;
using Melnevia.Chat.Abstraction.Extensions;

namespace Workflow.Client;

public class WorkflowApp : BaseThinClientApp
{
    private readonly IWindowAppManager _windowAppManager;
    private readonly ILogger<WorkflowApp> _logger;
    private readonly IDialogService dialogService;

    public WorkflowApp(IWindowAppManager windowAppManager, ITranslator<TranslationsWorkflow> translator, ILogger<WorkflowApp> logger, IDialogService dialogService)
        : base(translator)
    {
        _windowAppManager = windowAppManager;
        _logger = logger;
        this.dialogService = dialogService;
    }

    protected override Task OnInit()
    {
        // RunWorkflow invokes an action by the literal string "ExecuteWorkflow", so this
        // registration and that string have to stay in step.
        AddAction<ExecuteWorkflowRequest, ExecuteWorkflowResponse>(ExecuteWorkflow);
        AddAction<BasePayload>(Show);

        return base.OnInit();
    }

    private async Task Show(IThinClientContext context, BasePayload response)
    {
        dialogService.OpenApplication(Id);
        // When MainFrame is null the expression falls back to a completed task, so Show only opens
        // the application and doesn't fail.
        await (_windowAppManager.MainFrame?.Show(response) ?? Task.CompletedTask);
    }

    public async Task<ExecuteWorkflowResponse> ExecuteWorkflow(IThinClientContext context, ExecuteWorkflowRequest request)
    {
        var results = new List<WorkflowStepResult>();
        // The definition is used without a null check, so a request whose D is null throws on the
        // next line before any step runs.
        var workflow = request.D;

        _logger.LogInformation($"Starting workflow: {workflow.Name}");

        // Carries the raw payload from one step to the next. It is replaced after every step whose
        // RunAction returns, including null results and results flagged as errors, and is left
        // unchanged when a step throws.
        IPayload? lastResult = null;

        // OrderBy is a stable sort, so steps sharing an Order run in list order; for example,
        // orders 2, 1, 2 run as 1, then the first 2, then the second 2.
        foreach (var step in workflow.Steps.OrderBy(s => s.Order))
        {
            var stepResult = new WorkflowStepResult
            {
                ApplicationName = step.ApplicationName,
                ActionName = step.ActionName,
                Success = false
            };

            try
            {
                _logger.LogInformation($"Executing step {step.Order}: {step.ApplicationName}.{step.ActionName}");

                IPayload? parameters = null;

                // Check if we should use last step result as parameter
                if (step.UseLastStepResultAsParameter)
                {
                    // On the first step, or after a step that returned null, the step runs with
                    // null parameters instead of failing.
                    if (lastResult == null)
                    {
                        _logger.LogWarning("Step {StepOrder} is configured to use last step result as parameter, but there is no last result. Skipping parameter.",
                            step.Order);
                    }
                    else
                    {
                        _logger.LogInformation("Using last step result as parameter for step {StepOrder}", step.Order);
                        parameters = lastResult;
                    }
                }
                else if (!string.IsNullOrEmpty(step.ParameterFilePath) && File.Exists(step.ParameterFilePath))
                {
                    // Load parameters from file if specified
                    var parametersJson = await File.ReadAllTextAsync(step.ParameterFilePath);
                    _logger.LogInformation($"Loading parameters from: {step.ParameterFilePath}");

                    // Only the envelope's D payload is passed on, and a null envelope leaves
                    // parameters null. An empty or nonexistent ParameterFilePath skips this branch
                    // silently. A step that uses the last result ignores its file path entirely.
                    var loadedParameters = PayloadEnvelope.Deserialize(parametersJson);
                    parameters = loadedParameters?.D;
                }

                // Execute the action on the application
                var result = await context.RunAction(step.ApplicationName, step.ActionName, parameters);

                // Set before the error check, so any result that isn't an ITranslatableError, null
                // included, counts as success.
                stepResult.Success = true;
                // Store the actual payload for passing to next action
                lastResult = result;

                // A result implementing ITranslatableError can mark a step as failed without
                // throwing. Such a failure never stops the workflow, because ContinueOnError is
                // only consulted for exceptions.
                if (result is ITranslatableError translatableError)
                {
                    stepResult.Success = !translatableError.IsError();
                    if (!stepResult.Success)
                    {
                        stepResult.Error = translatableError.Message;
                        _logger.LogWarning("Step {StepOrder} returned an error: {ErrorMessage}", step.Order, stepResult.Error);
                    }
                }
                // A null result leaves Result null, and RunWorkflow then prints no Result line for
                // the step.
                stepResult.Result = result != null ? SerializationHelper.SerializeForHumans(result) : null;

                _logger.LogInformation("Step {StepOrder} completed {StepResult}", step.Order, stepResult.Success ? "successfully" : "with errors");
            }
            catch (Exception ex)
            {
                stepResult.Success = false;
                stepResult.Error = ex.Message;

                _logger.LogError(ex, "Step {StepOrder} failed: {ErrorMessage}", step.Order, ex.Message);

                // When a thrown error should stop the run, the step is recorded here and the loop
                // breaks past the Add below. Later steps get no entry at all: with three steps and
                // the second throwing, the response holds two results.
                if (!step.ContinueOnError)
                {
                    _logger.LogWarning("Stopping workflow execution due to error in step {StepOrder}", step.Order);
                    results.Add(stepResult);
                    break;
                }
            }

            // Reached for successful steps and for failures that continue.
            results.Add(stepResult);
        }

        // The total counts only recorded steps, so after an early stop it can be smaller than the
        // number of defined steps.
        _logger.LogInformation("Workflow '{WorkflowName}' completed with {SuccessfulSteps}/{TotalSteps} successful steps",
            workflow.Name, results.Count(r => r.Success), results.Count);

        return new ExecuteWorkflowResponse(results);
    }

    /// <summary>
    /// Returns false for an unreadable file or one that deserializes to null. A failure inside
    /// RunWorkflow is rethrown as MelneviaException and caught here too, so this method reports
    /// false instead of throwing.
    /// </summary>
    public static async Task<bool> RunWorkflowCommand(string workflowFile, ILogger _logger, IApplicationRunner _manager)
    {
        _logger.LogInformation($"Loading workflow from: {workflowFile}");

        try
        {
            var workflow = await LoadWorkflow(workflowFile);

            if (workflow == null)
            {
                _logger.LogError("Failed to parse workflow");
                Console.WriteLine("Error: Failed to parse workflow");
            }
            else
            {
                // A workflow that ran with some failed steps still returns true here. Only load,
                // parse or execution failures produce false.
                return await RunWorkflow(workflow, _logger, _manager);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Failed to load workflow from file: {workflowFile}");
            Console.WriteLine($"Error: Failed to load workflow from file: {workflowFile}. Exception: {ex.Message}");
        }

        return false;
    }

    /// <summary>
    /// True means a result came back, even when some steps failed; false means a null workflow or
    /// no response. Other errors are logged, printed and rethrown as MelneviaException.
    /// </summary>
    public static async Task<bool> RunWorkflow(WorkflowDefinition workflow, ILogger _logger, IApplicationRunner _manager)
    {
        // The null-conditional access is needed because the null check happens only inside the try
        // below.
        _logger.LogInformation($"Loading workflow: {workflow?.Name}");

        try
        {
            if (workflow == null)
            {
                _logger.LogError("Failed to parse workflow");
                Console.WriteLine("Error: Failed to parse workflow");
                return false;
            }
            else
            {
                _logger.LogInformation($"Executing workflow: {workflow.Name}");
                Console.WriteLine($"\n=== Executing Workflow: {workflow.Name} ===");
                Console.WriteLine($"Description: {workflow.Description}");
                Console.WriteLine($"Steps: {workflow.Steps.Count}");
                Console.WriteLine();

                // Execute the workflow through the ExecuteWorkflow action
                var request = new ExecuteWorkflowRequest(workflow);
                // The as cast turns a response of any other type into null, which is handled the
                // same as no response.
                var result = await _manager.RunAction<WorkflowApp>("ExecuteWorkflow", request) as ExecuteWorkflowResponse;

                if (result == null || result.D == null)
                {
                    _logger.LogError("Workflow execution failed - no result returned");
                    Console.WriteLine("Error: Workflow execution failed");
                    return false;
                }
                else
                {
                    // Display results
                    Console.WriteLine("\n=== Workflow Results ===");
                    // These counts come from the returned list, so an early stop lowers totalSteps
                    // rather than adding failures.
                    var successCount = result.D.Count(r => r.Success);
                    var totalSteps = result.D.Count;

                    Console.WriteLine($"Completed: {successCount}/{totalSteps} steps successful\n");

                    foreach (var stepResult in result.D)
                    {
                        var status = stepResult.Success ? "✓ SUCCESS" : "✗ FAILED";
                        // The colour applies only to the bracketed status; it is reset before the
                        // application and action name are written.
                        Console.ForegroundColor = stepResult.Success ? ConsoleColor.Green : ConsoleColor.Red;

                        Console.Write($"[{status}]");
                        Console.ResetColor();
                        Console.WriteLine($" {stepResult.ApplicationName}.{stepResult.ActionName}");

                        if (!string.IsNullOrEmpty(stepResult.Result))
                        {
                            Console.WriteLine($"  Result: {stepResult.Result}");
                        }

                        if (!string.IsNullOrEmpty(stepResult.Error))
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine($"  Error: {stepResult.Error}");
                            Console.ResetColor();
                        }

                        Console.WriteLine();
                    }

                    // Equality also holds for 0/0, so a workflow with no steps, or one whose
                    // response holds no results, reports success.
                    if (successCount == totalSteps)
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
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to execute workflow");
            Console.WriteLine($"Error executing workflow: {ex.Message}");
            // Wrapping gives callers a single exception type. RunWorkflowCommand catches it and
            // turns it into false.
            throw new MelneviaException("Failed to execute workflow", ex);
        }

        return true;
    }

    private static async Task<WorkflowDefinition?> LoadWorkflow(string workflowFile)
    {
        var workflowJson = await File.ReadAllTextAsync(workflowFile);
        // Uses default System.Text.Json options, under which property names match case-sensitively
        // unless WorkflowDefinition's own attributes say otherwise. A JSON literal null returns
        // null, and malformed JSON throws JsonException to the caller.
        return JsonSerializer.Deserialize<WorkflowDefinition>(workflowJson);
    }

}
