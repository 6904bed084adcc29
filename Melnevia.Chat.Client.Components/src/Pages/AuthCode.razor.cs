/*
 * Page for /authcode/{Email} that places the logo and an AuthCodeControl in a centered panel
 * inside MainFrame, with a DesktopMenu given through OnDevice. The control receives the e-mail
 * taken from the route and a return URL read from the query string when the component initializes.
 */
using System.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.GUI.Logic;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/authcode/{Email}")]
public partial class AuthCode : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.MainFrame>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            // Only the OnDesktop slot is filled, and it gets a DesktopMenu.
            __builder2.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.OnDevice>(2);
            __builder2.AddAttribute(3, "OnDesktop", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Utils.DesktopMenu>(4);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(5, "\r\n\r\n    ");
            __builder2.OpenComponent<global::Melnevia.Chat.Client.Controls.CentralPanel>(6);
            __builder2.AddComponentParameter(7, "CenterContent", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddAttribute(8, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Utils.Logo>(9);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(10, "\r\n        ");
                __builder3.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Logic.AuthCodeControl>(11);
                // Email comes from the route segment and is passed on as it is; ReturnUrl may be
                // null when the query has no returnUrl.
                __builder3.AddComponentParameter(12, "Email", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Email));
                __builder3.AddComponentParameter(13, "ReturnUrl", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.ReturnUrl));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Parameter] public string Email { get; set; } = string.Empty;

    private string ReturnUrl { get; set; }

    /// <summary>
    /// Reads returnUrl from the current address once, at initialization, so later navigations that
    /// reuse this component do not refresh it. ParseQueryString decodes values, so
    /// /authcode/x?returnUrl=%2Fchat gives /chat, and a missing key leaves ReturnUrl null.
    /// </summary>
    protected override void OnInitialized()
    {
        var uri = new Uri(this.NavigationManager.Uri);
        var query = HttpUtility.ParseQueryString(uri.Query);
        this.ReturnUrl = query["returnUrl"];
    }
}
