/*
 * Adapts a dialog service to IProgress: each Report call passes the value and text straight to its
 * ReportProgress.
 */
namespace Melnevia.Chat.Abstraction.Client;

public sealed class DialogServiceProgress : IProgress<ActionProgressInfo>
{
    private readonly IDialogService _dialogService;

    public DialogServiceProgress(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    public void Report(ActionProgressInfo value)
    {
        _dialogService.ReportProgress(value.Value, value.Text);
    }
}
