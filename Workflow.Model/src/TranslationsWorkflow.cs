namespace Workflow.Model;

/// <summary>
/// Resource class of the workflow texts: TranslationsWorkflow.resx beside it is embedded under
/// this class's full name, the base name its translator reads.
/// </summary>
public class TranslationsWorkflow
{
}
