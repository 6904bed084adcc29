/*
 * Serves profile lookups: on initialization the app registers a single action that maps
 * GetProfileRequest to GetProfileResponse, and that action asks the injected user service for the
 * sender's profile, then unwraps the returned payload into the response.
 */
using System.Threading.Tasks;
using Profile.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Base.Server.Abstractions;

namespace Profile.Server;

public class ProfileApp : BaseServerApp
{
    private readonly IMelneviaUserService _melneviaUserService;

    public ProfileApp(IMelneviaUserService melneviaUserService) : base(null)
    {
        _melneviaUserService = melneviaUserService;
    }

    protected override Task ServerOnInit()
    {
        AddAction<GetProfileRequest, GetProfileResponse>(GetProfile);
        return Task.CompletedTask;
    }

    private async Task<GetProfileResponse> GetProfile(IMelneviaServerContext context, GetProfileRequest request)
    {
        // Unauthenticated callers are rejected before any lookup, so MelneviaIdSender is only read
        // for a signed-in sender.
        if (context.IsNotAuthenticated())
        {
            throw new NotAuthenticated();
        }

        // The profile fetched is always the sender's own, taken from the context.
        var profile = await _melneviaUserService.GetProfile(context, context.MelneviaIdSender);

        // If the service returns an object of another type, the explicit cast throws
        // InvalidCastException instead of producing an empty user.
        return new GetProfileResponse
        {
            User = ((BasePayload<MelneviaUser>)profile).D
        };
    }
}
