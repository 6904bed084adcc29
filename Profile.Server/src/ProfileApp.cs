/*
 * Serves profile lookups: at init it registers GetProfile as the handler that turns a
 * GetProfileRequest into a GetProfileResponse, and that handler turns away unauthenticated callers
 * before asking the injected user service for the sender's profile.
 */
using Profile.Model;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Profile.Model;
using Melnevia.Chat.Abstraction.Server;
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
        AddAction<GetProfileRequest,GetProfileResponse>(GetProfile);
        return Task.CompletedTask;
    }

    private async Task<GetProfileResponse> GetProfile(IMelneviaServerContext context, GetProfileRequest request)
    {
        // Checked before the lookup, so an unauthenticated caller gets NotAuthenticated and the
        // user service is never called.
        if (context.IsNotAuthenticated())
        {
            throw new NotAuthenticated();
        }

        // The sender's own id from the context picks the profile, so nothing in the request
        // decides whose profile comes back.
        var profile = await _melneviaUserService.GetProfile(context, context.MelneviaIdSender);
        
        return new GetProfileResponse()
        {
            User = profile.D
        };
    }
}
