/*
 * Backs an invitation component: on start an empty custom message gets the translated default,
 * AcceptInvitation sends the entered email and display name through RunAction, and RequestResult
 * turns a send result into translated error or status text. A successful accept or send sets
 * IsDisabled, and both paths request a re-render. The sign-in click requests sign-in for the
 * payload's email, then opens the auth-code page.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Ixdetia;

using System.ComponentModel.DataAnnotations;

namespace Ixdetia.GUI;

public partial class Plus10InvitationControl
{
    [Inject]
    NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    Melnevia.Chat.Abstraction.Client.IClient Client { get; set; } = null!;

    [Inject]
    Melnevia.Chat.Abstraction.ITranslator<Ixdetia.Model.Translations> Translator { get; set; } = null!;

    bool IsDisabled { get; set; }

    string AcceptEmail { get; set; } = null!;

    string DisplayName { get; set; } = null!;

    Plus10AcceptResponse? _response = null;
    string _error = "";
    string _status = "";

    string Stye => Payload.State == Plus10Invitation.Status.New ? "" : "disabled";

    string Style =>  _response?.Success == true ? "disabled" : "";

    protected override Task OnInitializedAsync()
    {
        // Whitespace-only messages count as empty and are replaced too.
        if (Payload != null &&
           string.IsNullOrWhiteSpace(Payload.CustomMessage))
        {
            Payload.CustomMessage = Translator["customDefaultInvitation"];
        }
        return Task.CompletedTask;
    }

    async Task AcceptInvitation()
    {
        _response =
            await RunAction<Plus10AcceptResponse>(
                DialogService,
                nameof(AcceptInvitation),
                new Plus10AcceptRequest
                {
                    Id = Payload.Id,
                    Email = AcceptEmail,
                    DisplayName = this.DisplayName
                });


        // A null or failed response leaves IsDisabled false.
        IsDisabled = _response?.Success ?? false;

        await InvokeAsync(StateHasChanged);
    }

    void RequestResult((Melnevia.Chat.Abstraction.AppsDescription.ApplicationActionDescription action, Melnevia.Chat.Abstraction.IPayload payload) obj)
    {
        if (obj.payload is Plus10InvitationSendResult sendResult)
        {
            // Earlier text is cleared first so only the latest result is shown.
            _status = string.Empty;
            _error = string.Empty;
            if (sendResult.IsError())
                _error = Translator[sendResult.Code];
            else
            {
                _error = "";
                IsDisabled = true;
                _status = Translator["invitationSent"];
            }
        }

        // Runs for any payload type, so a re-render happens even when nothing changed.
        InvokeAsync(StateHasChanged);
    }

    async Task signInClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs e)
    {
        var signInResult =
            await DialogService.Handle(
                async () => await Client.Request<Melnevia.Chat.Abstraction.Payloads.SignInResponse>(
                    new Melnevia.Chat.Abstraction.Payloads.SignInRequest
                    {
                        Email = Payload.EmailAddres
                    }));

        // Navigation happens only when IsError() is false.
        if (signInResult.IsError() == false)
        {
            string encodedQuery = System.Web.HttpUtility.UrlEncode(Payload.EmailAddres);
            NavigationManager.NavigateTo($"authcode/{encodedQuery}", forceLoad: false, replace: false);
        }
    }
}
