/*
 * Serves profile lookups: OnInit registers Get as the GetProfileResponse action, and Get queries
 * the server only for signed-in clients.
 */
using Profile.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;
using System.Threading.Tasks;

namespace Profile.Client;

public class ProfileApp(ITranslator<T> translator)
	: BaseFatClientApp( translator )
{
	protected override Task OnInit()
	{
		AddAction<GetProfileResponse>(Get);
		return Task.CompletedTask;
	}

	public async Task<GetProfileResponse> Get(IFatClientContext arg)
	{
		GetProfileResponse result;
		if (arg.Client.IsSignedIn)
		{
			result = await arg.Client.Request<GetProfileResponse>(new GetProfileRequest());
			// Error responses become exceptions instead of being returned.
			result.ThrowIfError();
		}
		else
		{
			// Signed-out callers get a response whose User is null.
			result = new GetProfileResponse() { User = null! };
		}
		return result;
	}
}
