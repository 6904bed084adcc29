/*
 * Renders an invitation payload as one of two forms, chosen by whether the client is signed in. A
 * signed-in user sees a state-dependent view. For a New invitation this is an editable recipient
 * address, a custom message and a functions button, whose action result arrives in RequestResult
 * and fills a status or error line. A signed-out viewer of a Sent invitation gets an accept form
 * that calls AcceptInvitation, and the stored response then swaps the form for a sign-in prompt or
 * an error message. The fields _response, _status, _error and IsDisabled carry each handler's
 * outcome into the next render, and signInClick finishes the flow by requesting a sign-in and
 * navigating to the auth code page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Ixdetia.Client;
using Ixdetia.Model;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Ixdetia;

using System.Web;

namespace Ixdetia.GUI;

/// <summary>
/// Payload, RunAction and DialogService are not declared in this class, so they are inherited from
/// the payload control base, bound here to a Plus10Invitation payload and the Plus10App
/// application.
/// </summary>
public class Plus10InvitationControl : BasePayloadControlFatClient<Plus10Invitation, Plus10App>
{
    /// <summary>
    /// Localized error text from the last send result; the error frame is rendered only while this
    /// is not blank.
    /// </summary>
    string _error = "";
    /// <summary>
    /// Result of the last accept request, null until AcceptInvitation has completed once. While it
    /// is null or reports an error, the signed-out accept form stays on screen; the success branch
    /// below replaces it with the sign-in prompt.
    /// </summary>
    Plus10AcceptResponse _response;
    /// <summary>
    /// Localized confirmation after a successful send; shown in an info frame whenever it is not
    /// blank.
    /// </summary>
    string _status = "";

    /// <summary>
    /// Used only by signInClick to move to the auth code page.
    /// </summary>
    [Inject]
    NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Feeds the disabled attribute of the accept form's fieldset; set to true after a successful
    /// accept or a successful send and never reset here.
    /// </summary>
    private bool IsDisabled { get; set; }
    /// <summary>
    /// Bound to the accept form's email input and sent as Email in the accept request.
    /// </summary>
    private string AcceptEmail { get; set; }
    /// <summary>
    /// Bound to the display name input of the accept form and sent with the accept request.
    /// </summary>
    private string DisplayName { get; set; }

    /// <summary>
    /// Class suffix for the editor inputs: empty while the invitation is New, "disabled" in every
    /// other state. It is only a class name, so input is not blocked by it.
    /// </summary>
    private string Stye => Payload.State is Plus10Invitation.Status.New ? "" : "disabled";

    /// <summary>
    /// Class suffix for the accept email input, keyed on the accept result: null response gives "",
    /// Success false gives "", Success true gives "disabled".
    /// </summary>
    private string Style => _response == null || _response.Success == false ? "" : "disabled";

    /// <summary>
    /// IsSignedIn picks the top-level branch in BuildRenderTree; the same client sends the sign-in
    /// request.
    /// </summary>
    [Inject] IClient Client { get; set; } = null!;
    /// <summary>
    /// Looks up display text by key; result codes from send results are also used directly as keys.
    /// </summary>
    [Inject] ITranslator<Translations> Translator { get; set; } = null!;

    /// <summary>
    /// Prefills a blank custom message with the localized default so the textarea starts with text
    /// the sender can edit. A null payload is skipped, and the work is synchronous, so a completed
    /// task is returned.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        if (Payload != null && string.IsNullOrWhiteSpace(Payload.CustomMessage))
        {
            Payload.CustomMessage = Translator["customDefaultInvitation"];
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs the application action named "AcceptInvitation" with the invitation id and the typed
    /// address and display name, keeping the response for rendering. IsDisabled turns true only on
    /// success; a null or failed response leaves it false, so the form can be filled and sent
    /// again.
    /// </summary>
    async Task AcceptInvitation()
    {
        _response = await RunAction<Plus10AcceptResponse>("AcceptInvitation", new Plus10AcceptRequest { Id = Payload.Id, Email = AcceptEmail, DisplayName = DisplayName });
        IsDisabled = _response?.Success ?? false;
        // Goes through InvokeAsync so the re-render showing the sign-in prompt or the error runs
        // on the component's dispatcher.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Callback handed to FunctionsButtonControl as OnActionStarted; the tuple's second item is the
    /// payload the action produced. Only a Plus10InvitationSendResult changes state here, while any
    /// other payload just triggers a re-render.
    /// </summary>
    void RequestResult((ApplicationActionDescription, IPayload) obj)
    {
        if (obj.Item2 is Plus10InvitationSendResult result)
        {
            // Both messages are cleared first so text from an earlier attempt never shows next to
            // the new outcome.
            _status = string.Empty;
            _error = string.Empty;
            if (ErrorHelper.IsError(result))
            {
                // The result's Code is the translation key, so each server error code needs a
                // matching entry in the translations.
                _error = Translator[result.Code];
            }
            else
            {
                _error = "";
                // A successful send marks the invitation as done for this view and shows the
                // localized "invitationSent" confirmation.
                IsDisabled = true;
                _status = Translator["invitationSent"];
            }
        }
        // Re-render is requested for every payload, including ones that are not send results.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Sends a sign-in request for the invitation's address through DialogService.Handle and moves
    /// on only when the response is not an error; on error the page stays where it is.
    /// </summary>
    async Task signInClick(MouseEventArgs e)
    {
        SignInResponse identification = await DialogService.Handle(() => Client.Request<SignInResponse>(new SignInRequest { Email = Payload.EmailAddres }));
        if (ErrorHelper.IsError(identification) is false)
        {
            var encoded=HttpUtility.UrlEncode(Payload.EmailAddres);
            // Relative navigation with forceLoad and replace both false: a client-side route
            // change that adds a history entry.
            NavigationManager.NavigateTo($"authcode/{encoded}", false,false);
        }
    }

    /// <summary>
    /// Nothing is rendered while Payload is null. The outer split is signed in versus signed out,
    /// then the invitation State picks the inner view; the fixed sequence numbers let the renderer
    /// diff each branch against the previous render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Payload != null)
        {
            __builder.OpenComponent<Center>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenElement(2, "div");
                __builder2.AddAttribute(3, "class", "flex-column");
                if (Client.IsSignedIn)
                {
                    // Only a New invitation is editable, which is where the sender fills in the
                    // address and message before sending.
                    if (Payload.State is Plus10Invitation.Status.New)
                    {
                        __builder2.OpenComponent<FramedLine>(4);
                        __builder2.AddComponentParameter(5, "Centered", (object)true);
                        __builder2.AddComponentParameter(6, "Border", (object)"flex-column");
                        __builder2.AddComponentParameter(7, "FullWidth", (object)true);
                        __builder2.AddAttribute(8, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                        {
                            __builder3.OpenElement(9, "div");
                            __builder3.AddAttribute(10, "class", "p-2");
                            __builder3.OpenElement(11, "label");
                            __builder3.AddContent(12, Translator["new_user_email"]);
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(13, "\r\n                                ");
                            __builder3.OpenElement(14, "input");
                            __builder3.AddAttribute(15, "class", "form-control " + Stye);
                            __builder3.AddAttribute(16, "placeholder", Translator["email"]);
                            __builder3.AddAttribute(17, "value", BindConverter.FormatValue(Payload.EmailAddres));
                            // Each keystroke writes the text straight into Payload.EmailAddres, so
                            // the payload handed to FunctionsButtonControl already carries the
                            // edited address.
                            __builder3.AddAttribute<ChangeEventArgs>(18, "oninput", EventCallback.Factory.CreateBinder(this, __value => Payload.EmailAddres = __value, Payload.EmailAddres));
                            __builder3.SetUpdatesAttributeName("value");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(19, "\r\n                                ");
                            __builder3.OpenElement(20, "small");
                            __builder3.AddAttribute(21, "class", "form-text text-muted");
                            __builder3.AddContent(22, Translator["emailLabel"]);
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(23, "\r\n                            ");
                            __builder3.OpenElement(24, "div");
                            __builder3.AddAttribute(25, "class", "p-2");
                            __builder3.OpenElement(26, "label");
                            __builder3.AddContent(27, Translator["invitationCustomMessage"]);
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(28, "\r\n                                ");
                            __builder3.OpenElement(29, "textarea");
                            __builder3.AddAttribute(30, "class", "form-control " + Stye);
                            __builder3.AddAttribute(31, "type", "text");
                            __builder3.AddAttribute(32, "rows", "3");
                            __builder3.AddAttribute(33, "value", BindConverter.FormatValue(Payload.CustomMessage));
                            // Same binding for the custom message, which OnInitializedAsync may
                            // have prefilled with the default text.
                            __builder3.AddAttribute<ChangeEventArgs>(34, "oninput", EventCallback.Factory.CreateBinder(this, __value => Payload.CustomMessage = __value, Payload.CustomMessage));
                            __builder3.SetUpdatesAttributeName("value");
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(35, "\r\n                                ");
                            __builder3.OpenElement(36, "small");
                            __builder3.AddAttribute(37, "class", "form-text text-muted");
                            __builder3.AddContent(38, Translator["invititaionLabel"]);
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(39, "\r\n\r\n                            ");
                            __builder3.OpenComponent<FunctionsButtonControl>(40);
                            // The live payload is the action's data; the send result comes back
                            // through RequestResult, which sets _status or _error.
                            __builder3.AddComponentParameter(41, "Data", (object)(IPayload)Payload);
                            __builder3.AddComponentParameter(42, "OnActionStarted", (object)EventCallback.Factory.Create<(ApplicationActionDescription, IPayload)>((object)this, RequestResult));
                            __builder3.CloseComponent();
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    else if (Payload.State is Plus10Invitation.Status.Sent)
                    {
                        // A signed-in viewer of a Sent invitation gets only an error line with the
                        // localized message and the current state.
                        __builder2.OpenComponent<ErrorLine>(43);
                        __builder2.AddAttribute(44, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                        {
                            __builder3.AddContent(45, Translator["acceptNotAllowedSignOut"]);
                            __builder3.AddContent(46, " ");
                            __builder3.AddContent(47, Translator.Format("State_0", Payload.State));
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        // Every other state is shown as a single formatted state line with no
                        // controls.
                        __builder2.OpenComponent<FramedLine>(48);
                        __builder2.AddComponentParameter(49, "FullWidth", (object)true);
                        __builder2.AddComponentParameter(50, "Centered", (object)true);
                        __builder2.AddComponentParameter(51, "Border", (object)" flex-column border rounded border-info");
                        __builder2.AddAttribute(52, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                        {
                            __builder3.OpenElement(53, "span");
                            __builder3.AddContent(54, Translator.Format("State_0", Payload.State));
                            __builder3.CloseElement();
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    // Spacer, then the status and error frames, which every signed-in branch
                    // shares; both stay hidden until RequestResult fills them.
                    __builder2.AddMarkupContent(55, "<div class=\"mb-2\"></div>");
                    if (string.IsNullOrWhiteSpace(_status) == false)
                    {
                        __builder2.OpenComponent<FramedLine>(56);
                        __builder2.AddComponentParameter(57, "Centered", (object)true);
                        __builder2.AddComponentParameter(58, "FullWidth", (object)true);
                        __builder2.AddComponentParameter(59, "Classes", (object)"p-2");
                        __builder2.AddComponentParameter(60, "Border", (object)"border rounded border-info bg-info-subtle p-2 m-2");
                        __builder2.AddAttribute(61, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) => __builder3.AddContent(62, _status)));
                        __builder2.CloseComponent();
                    }
                    if (string.IsNullOrWhiteSpace(_error) == false)
                    {
                        __builder2.OpenComponent<FramedLine>(63);
                        __builder2.AddComponentParameter(64, "Centered", (object)true);
                        __builder2.AddComponentParameter(65, "FullWidth", (object)true);
                        __builder2.AddComponentParameter(66, "Classes", (object)"p-2");
                        __builder2.AddComponentParameter(67, "Border", (object)"");
                        __builder2.AddAttribute(68, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                        {
                            __builder3.OpenComponent<ErrorLine>(69);
                            __builder3.AddAttribute(70, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder4) => __builder4.AddContent(71, _error)));
                            __builder3.CloseComponent();
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                }
                else // not authenticated.
                {
                    // Signed-out viewers can act only on a Sent invitation; other states fall
                    // through to the error or state lines further down.
                    if (Payload.State is Plus10Invitation.Status.Sent)
                    {
                        // The form stays until an accept succeeds: first visit with no response,
                        // or after a failed attempt, when the server message is also rendered
                        // below it.
                        if (_response == null || (_response != null && _response.IsError()))
                        {
                            __builder2.OpenComponent<FramedLine>(72);
                            __builder2.AddComponentParameter(73, "Centered", (object)true);
                            __builder2.AddComponentParameter(74, "Border", (object)"p-3");
                            __builder2.AddAttribute(75, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                            {
                                __builder3.OpenElement(76, "fieldset");
                                // A disabled fieldset disables every input and the button inside
                                // it, whatever their own classes say.
                                __builder3.AddAttribute(77, "disabled", IsDisabled);
                                __builder3.OpenElement(78, "div");
                                __builder3.AddAttribute(79, "class", "p-2");
                                __builder3.OpenElement(80, "h1");
                                __builder3.AddContent(81, Translator["melneviaInvitation"]);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(82, "\r\n                                    ");
                                __builder3.OpenElement(83, "p");
                                __builder3.AddContent(84, Translator["invitiationBeg"]);
                                __builder3.CloseElement();
                                // The custom message appears only when it has text and sits in a
                                // pre element so the sender's line breaks are kept.
                                if (string.IsNullOrWhiteSpace(Payload.CustomMessage) == false)
                                {
                                    __builder3.OpenElement(85, "span");
                                    __builder3.AddContent(86, Translator["invitiationMessage"]);
                                    __builder3.CloseElement();
                                    __builder3.AddMarkupContent(87, "\r\n                                        ");
                                    __builder3.OpenElement(88, "pre");
                                    __builder3.AddAttribute(89, "class", "p-3 border rounded border-info");
                                    __builder3.AddContent(90, Payload.CustomMessage);
                                    __builder3.CloseElement();
                                }
                                __builder3.OpenElement(91, "span");
                                __builder3.AddContent(92, Translator["emailAuth"]);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(93, "\r\n                                <hr>\r\n\r\n                                ");
                                __builder3.OpenElement(94, "div");
                                __builder3.AddAttribute(95, "class", "p-2");
                                __builder3.OpenElement(96, "label");
                                __builder3.AddContent(97, Translator["userDisplayName"]);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(98, "\r\n                                    ");
                                __builder3.OpenElement(99, "input");
                                // This input uses the state-based Stye suffix, while the email
                                // input below uses the response-based Style suffix.
                                __builder3.AddAttribute(100, "class", "form-control " + Stye);
                                __builder3.AddAttribute(101, "type", "text");
                                __builder3.AddAttribute(102, "placeholder", Translator["johnDow"]);
                                __builder3.AddAttribute(103, "rows", "3");
                                __builder3.AddAttribute(104, "value", BindConverter.FormatValue(DisplayName));
                                __builder3.AddAttribute<ChangeEventArgs>(105, "oninput", EventCallback.Factory.CreateBinder(this, __value => DisplayName = __value, DisplayName));
                                __builder3.SetUpdatesAttributeName("value");
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(106, "\r\n                                    ");
                                __builder3.OpenElement(107, "small");
                                __builder3.AddAttribute(108, "class", "form-text text-muted");
                                __builder3.AddContent(109, Translator["userDisplayNameLabel"]);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(110, "\r\n\r\n                                ");
                                __builder3.OpenElement(111, "div");
                                __builder3.AddAttribute(112, "class", "p-2");
                                __builder3.OpenElement(113, "label");
                                __builder3.AddContent(114, Translator["new_user_email"]);
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(115, "\r\n                                    ");
                                __builder3.OpenElement(116, "input");
                                __builder3.AddAttribute(117, "class", "form-control " + Style);
                                __builder3.AddAttribute(118, "placeholder", Translator["email"]);
                                __builder3.AddAttribute(119, "value", BindConverter.FormatValue(AcceptEmail));
                                __builder3.AddAttribute<ChangeEventArgs>(120, "oninput", EventCallback.Factory.CreateBinder(this, __value => AcceptEmail = __value, AcceptEmail));
                                __builder3.SetUpdatesAttributeName("value");
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(121, "\r\n                                <br>\r\n                                ");
                                __builder3.OpenElement(122, "button");
                                __builder3.AddAttribute(123, "class", "btn btn-primary");
                                // The accept button runs AcceptInvitation, whose stored response
                                // decides what this branch renders next.
                                __builder3.AddAttribute<MouseEventArgs>(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AcceptInvitation));
                                __builder3.AddContent(125, Translator["accept"]);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                            ));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(126, "\r\n                        <br>");
                        }
                        // Result area for the accept attempt; absent until a response has been
                        // stored.
                        if (_response != null)
                        {
                            // On success the viewer is asked to sign in, and the button below runs
                            // signInClick with the invitation's address.
                            if (_response.Success)
                            {
                                __builder2.OpenComponent<FramedLine>(127);
                                __builder2.AddComponentParameter(128, "Centered", (object)true);
                                __builder2.AddComponentParameter(129, "Border", (object)"border rounded border-info bg-info-subtle p-2 m-2");
                                __builder2.AddAttribute(130, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) => __builder3.AddContent(131, Translator["pleaseSignIn"])));
                                __builder2.CloseComponent();
                                __builder2.AddMarkupContent(132, "\r\n                            ");
                                __builder2.OpenElement(133, "button");
                                __builder2.AddAttribute(134, "class", "btn btn-success");
                                __builder2.AddAttribute<MouseEventArgs>(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, signInClick));
                                __builder2.AddContent(136, Translator["signin"]);
                                __builder2.CloseElement();
                            }
                            else
                            {
                                // On failure the server's Message is shown as is, without a
                                // translation lookup.
                                __builder2.OpenComponent<ErrorLine>(137);
                                __builder2.AddAttribute(138, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                                {
                                    __builder3.OpenElement(139, "span");
                                    __builder3.AddContent(140, _response.Message);
                                    __builder3.CloseElement();
                                }
                                ));
                                __builder2.CloseComponent();
                            }
                        }
                    }
                    else if (Payload.IsError())
                    {
                        __builder2.OpenComponent<ErrorLine>(141);
                        __builder2.AddAttribute(142, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                        {
                            __builder3.OpenElement(143, "span");
                            __builder3.AddContent(144, Payload.Message);
                            __builder3.CloseElement();
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        // Otherwise only the formatted state is shown, in a full-width frame.
                        __builder2.OpenComponent<FramedLine>(145);
                        __builder2.AddComponentParameter(146, "FullWidth", (object)true);
                        __builder2.AddComponentParameter(147, "Classes", (object)"m-2 p-2");
                        __builder2.AddAttribute(148, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder3) =>
                        {
                            __builder3.OpenElement(149, "span");
                            __builder3.AddContent(150, Translator.Format("State_0", Payload.State));
                            __builder3.CloseElement();
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                }
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
