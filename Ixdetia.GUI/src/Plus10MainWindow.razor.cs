/*
 * Renders the invitation panel for a signed-in user from the invitations summary payload held by
 * the base control. When the payload and its available count are both present, the panel shows a
 * translated intro, the available and sent counts, an invitation form while invitations remain,
 * and any status or error text. While the available count is still missing, it shows a spinner
 * instead. A signed-out user, or a missing payload, gets a translated error line in place of the
 * panel. The _status and _error fields feed the render, and changes to them appear on the next
 * render.
 */
using System.Security.AccessControl;
using Ixdetia.Client;
using Ixdetia.Model;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Ixdetia;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixdetia.GUI
{
    /// <summary>
    /// Payload, which the render reads throughout, comes from the generic base class, typed here on
    /// the invitations summary and the app.
    /// </summary>
    public class Plus10MainWindow : BasePayloadControlFatClient<Plus10InvitationsSummary, Plus10App>
    {
        /// <summary>
        /// Created once per component and handed to the dynamic control on every render, so
        /// whatever the control writes into it survives re-renders.
        /// </summary>
        private readonly Plus10Invitation _invitation = new Plus10Invitation();
        /// <summary>
        /// An empty or whitespace value means no error line is drawn; _status below follows the
        /// same rule for its framed line.
        /// </summary>
        private string _error = "";
        private string _status = "";
        
        [Inject] private IClientTransport Transport { get; set; } = null!;
        [Inject] private IClient Client { get; set; } = null!;
        [Inject] private ITranslator<Ixdetia.Model.Translations> Translator { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;

        /// <summary>
        /// The numeric first arguments are Blazor render-tree sequence numbers used to match output
        /// between renders; each stays fixed to its call site and unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Both conditions are required, so a signed-in user whose payload has not arrived yet
            // gets the not-signed-in error line, not the spinner.
            if (Client.IsSignedIn && Payload != null)
            {
                {
                    __builder.OpenComponent<global::Melnevia.Chat.Client.Controls.FramedLine>(0);
                    __builder.AddComponentParameter(1, "Border", "");
                    __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        {
                            __builder2.OpenElement(3, "p");
                            __builder2.AddAttribute(4, "style", "white-space: pre-line;");
                            __builder2.AddContent(5, Translator["invitationsText"]);
                            __builder2.CloseElement();
                        }
                        // Payload is already non-null from the outer check, so the spinner branch
                        // is reached only when Available has no value yet.
                        if (Payload != null && Payload.Available.HasValue)
                        {
                            {
                                __builder2.OpenElement(6, "p");
                                __builder2.AddAttribute(7, "class");
                                __builder2.AddContent(8, Translator.Format("invitationsText_available", new object[] { Payload.Available }));
                                __builder2.CloseElement();
                            }
                            // The sent line appears only for a positive count; a user who has sent
                            // nothing sees no sent text.
                            if (Payload.Sent > 0)
                            {
                                {
                                    __builder2.OpenElement(9, "span");
                                    __builder2.AddAttribute(10, "class");
                                    __builder2.AddContent(11, Translator.Format("invitationsText_sent", new object[] { Payload.Sent }));
                                    __builder2.CloseElement();
                                }
                            }
                            // Available has a value here, so the lifted comparison is a plain
                            // count test: 3 shows the form, while 0 hides it and still keeps the
                            // available line above.
                            if (Payload.Available > 0)
                            {
                                __builder2.OpenComponent<global::Melnevia.Chat.Client.Controls.DynamicUserControl>(12);
                                // The same _invitation instance is passed on every render as the
                                // control's IPayload data; the type check only confirms that it
                                // can be assigned to IPayload.
                                __builder2.AddComponentParameter(13, "Data", (global::Melnevia.Chat.Abstraction.IPayload)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Melnevia.Chat.Abstraction.IPayload>(_invitation)));
                                __builder2.CloseComponent();
                            }
                            // A status message is shown centered and at full width inside its own
                            // framed line, above any error line.
                            if (!string.IsNullOrWhiteSpace(_status))
                            {
                                __builder2.OpenComponent<global::Melnevia.Chat.Client.Controls.FramedLine>(14);
                                __builder2.AddComponentParameter(15, "Centered", (bool)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true)));
                                __builder2.AddComponentParameter(16, "FullWidth", (bool)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true)));
                                __builder2.AddComponentParameter(17, "Border", "");
                                __builder2.AddAttribute(18, "ChildContent", (RenderFragment)((__builder3) =>
                                {
                                    __builder3.AddContent(19, _status);
                                }
                                ));
                                __builder2.CloseComponent();
                            }
                            if (!string.IsNullOrWhiteSpace(_error))
                            {
                                __builder2.OpenComponent<global::Melnevia.Chat.Client.Controls.ErrorLine>(20);
                                __builder2.AddAttribute(21, "ChildContent", (RenderFragment)((__builder3) =>
                                {
                                    __builder3.AddContent(22, _error);
                                }
                                ));
                                __builder2.CloseComponent();
                            }
                        }
                        else
                        {
                            __builder2.OpenComponent<global::Melnevia.Chat.Client.Controls.FramedLine>(23);
                            __builder2.AddComponentParameter(24, "Centered", (bool)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true)));
                            __builder2.AddComponentParameter(25, "Border", "");
                            __builder2.AddAttribute(26, "ChildContent", (RenderFragment)((__builder3) =>
                            {
                                __builder3.OpenComponent<global::Melnevia.Chat.Client.Controls.ProgressSpinner>(27);
                                __builder3.CloseComponent();
                            }
                            ));
                            __builder2.CloseComponent();
                        }
                    }
                    ));
                    __builder.CloseComponent();
                }
            }
            else
            {
                {
                    // Shown instead of the whole panel whenever the user is signed out or Payload
                    // is null.
                    __builder.OpenComponent<global::Melnevia.Chat.Client.Controls.ErrorLine>(28);
                    __builder.AddAttribute(29, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        __builder2.AddContent(30, Translator["notSignedIn"]);
                    }
                    ));
                    __builder.CloseComponent();
                }
            }
        }
    }
}
