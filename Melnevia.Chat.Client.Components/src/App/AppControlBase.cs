/*
 * Hosts one application inside a frame component and starts it once the component has rendered.
 * OnInitialized records whether the Target's description declares an action named MelneviaMain.
 * The first OnAfterRenderAsync registers ReferenceToApp as WindowAppManager.MainFrame, chooses an
 * action, runs it through ApplicationRunner wrapped by DialogService.Handle, and passes any
 * non-null payload to Show. Show and Hide delegate to ReferenceToApp, so they rely on it having
 * been assigned before they are called.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;
using System;
using System.Linq;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.App;

/// <summary>
/// Hosts one application for Target. After the first render it runs RunAction, or the application's
/// MelneviaMain action, and shows a non-null result in the app frame.
/// </summary>
public class AppControlBase : ComponentBase, IFrame
{
    [Inject]
    protected ILogger<AppControl> Logger { get; set; }

    [Inject]
    protected IDialogService DialogService { get; set; }

    [Inject]
    protected IApplicationManager ApplicationManager { get; set; }

    [Inject]
    protected IApplicationRunner ApplicationRunner { get; set; }


    [Parameter]
    public IInterlocutor Target { get; set; }

    [Parameter]
    public string RunAction { get; set; }

    [Inject]
    protected IJSEngine MelneviaJsInterop { get; set; }

    [Inject]
    protected IWindowAppManager WindowAppManager { get; set; }

    /// <summary>
    /// Frame that Show, Hide and CurrentControl forward to; reading CurrentControl while it is
    /// still null throws NullReferenceException.
    /// </summary>
    protected AppResults ReferenceToApp;
    public IMelneviaPayloadControl CurrentControl => ReferenceToApp.CurrentControl;

    protected CentralPanel? ReferenceToInputControl { get; set; }

    [Parameter]
    public bool ShowHeader { get; set; } = true;

    [Parameter]
    public bool HandleBorder { get; set; } = true;
    /// <summary>
    /// Stays false when Target is null, so a blank RunAction then runs nothing.
    /// </summary>
    protected bool HasMain { get; set; }

    protected override void OnInitialized()
    {
        if (Target != null)
        {
            // The name match is exact and case-sensitive.
            HasMain = Target.Description.Actions.FirstOrDefault(a => a.Name == "MelneviaMain") != null;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Only the first render starts the action, so it runs once per component instance; later
        // renders do nothing here.
        if (firstRender)
        {
            WindowAppManager.MainFrame = ThisAppFrame();

            var mainTask = CallRunAction();

            var mainResult = await mainTask;

            if (mainResult != null)
            {
                await Show(mainResult);
            }
        }
    }

    public IFrame ThisAppFrame()
    {
        return ReferenceToApp;
    }

    private async Task<IPayload> CallRunAction()
    {
        // A non-blank RunAction wins; otherwise MelneviaMain is used if declared, else nothing
        // runs. For example, a blank RunAction with HasMain true runs "MelneviaMain".
        var proceedWith = string.IsNullOrWhiteSpace(RunAction) ? HasMain ? "MelneviaMain" : null : RunAction;

        if (!string.IsNullOrWhiteSpace(proceedWith))
        {
            // Only the first description returned by MatchesName is run; with no match the method
            // returns null and nothing is shown.
            var main = Target.Description.MatchesName(proceedWith).FirstOrDefault();

            if (main != null)
            {
                return await CallAction(main);
            }
        }
        return null;
    }

    public async Task<IPayload> CallAction(ApplicationActionDescription main)
    {
        return await DialogService.Handle(async () =>
        {
            // The action is started with null as its second argument.
            return await ApplicationRunner.RunAction(main, null);
        });
    }

    private async Task ScrollToBottom()
    {
        if (ReferenceToInputControl != null)
        {
            await ReferenceToInputControl.ScrollToBottom();
        }
    }

    public async Task Show(IPayload data)
    {
        await ThisAppFrame().Show(data);
        // Scrolling comes after the payload is in the frame, and it is skipped while
        // ReferenceToInputControl is null.
        await ScrollToBottom();
    }

    public async Task Hide(IPayload data)
    {
        await ThisAppFrame().Hide(data);
    }
}
