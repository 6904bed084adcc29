/*
 * Sets up the puzzle thin-client app. OnInit registers a feed, four actions keyed by payload
 * types, and two user controls. ConfigurePublicLink needs an authenticated user. It keeps the
 * first stored link, deletes the rest, and then either creates a new link or loads that link's
 * data. GenerateSuccess turns a board response into a GameResult for the calling user.
 * SendHelloPuzzle pushes a greeting to the user's data feed when one is available.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;

namespace Puzzle.Client;

/// <summary>
/// The main application class for the Puzzle Client module.
/// </summary>
public class App : BaseThinClientApp
{
    /// <summary>
    /// Initializes a new instance of the <see cref="App"/> class.
    /// </summary>
    /// <param name="translator">The translator service.</param>
    public App(ITranslator<Translations> translator) : base(translator)
    {
    }

    /// <inheritdoc />
    public override string SVGIcon =>
        """
<svg xmlns="http://www.w3.org/2000/svg" width="8" height="8" viewBox="0 0 8 8" style="color: currentColor; fill: currentColor;">
  <path d="M3 0c-.28 0-.54.1-.72.28-.18.18-.28.44-.28.72 0 .28.18.48.28.72.03.06.03.16.03.28h-2.31v6h2.31c0-.12-.01-.22-.03-.28-.1-.24-.28-.44-.28-.72 0-.28.1-.54.28-.72.18-.18.44-.28.72-.28.28 0 .54.1.72.28.18.18.28.44.28.72 0 .28-.18.48-.28.72-.03.06-.03.16-.03.28h2.31v-2.31c.12 0 .22.01.28.03.24.1.44.28.72.28.28 0 .54-.1.72-.28.18-.18.28-.44.28-.72 0-.28-.1-.54-.28-.72-.18-.18-.44-.28-.72-.28-.28 0-.48.18-.72.28-.06.03-.16.03-.28.03v-2.31h-2.31c0-.12.01-.22.03-.28.1-.24.28-.44.28-.72 0-.28-.1-.54-.28-.72-.18-.18-.44-.28-.72-.28z"
  />
</svg>
""";

    /// <inheritdoc />
    protected override async Task OnInit()
    {
        RegisterFeed();

        AddAction<MovePuzzleBoardResponse>(MelneviaMainGame);
        AddAction<HelloPuzzlePayload>(SendHelloPuzzle);
        // This action takes a MovePuzzleBoardResponse as input and answers with a GameResult built
        // from it.
        AddAction<MovePuzzleBoardResponse, GameResult>(GenerateSuccess);
        AddAction<PlayHouseData>(ConfigurePublicLink);

        // Register user controls.
        AddControl<MovepozleUserControl>();
        AddControl<GameEndUserControl>();
    }

    private async Task<PlayHouseData> ConfigurePublicLink(IThinClientContext context)
    {
        // A null user or a blank user id rejects the call before any link is read or deleted.
        if (context.User is null || string.IsNullOrWhiteSpace(context.User.Id))
        {
            throw new NotAuthenticated();
        }

        var linkIds = await Services.ActionHelperService.GetAllLinks<PlayHouseData>(context);

        // Find one link to use, and delete any links which are not main.
        var link = linkIds.FirstOrDefault();
        // With zero or one link, nothing is deleted. With three ids, the first is kept and the
        // other two each get a DeleteLink request; any later id equal to the first is also kept.
        if (linkIds.Count > 1)
        {
            foreach (var id in linkIds)
            {
                if (id != link)
                {
                    _ = await context.RunAction("Link.Client.LinkApp", "DeleteLink",
                        new DeleteLinkRequest { Id = id });
                }
            }
        }

        // Configure Data available for link.
        var data = new PlayHouseData { Name = "PlayHouse for " + context.User.DisplayName };


        // When no link is stored, a new one is created from the default data built above, and that
        // default data is returned.
        if (string.IsNullOrWhiteSpace(link))
        {
            var token = await Services.ActionHelperService
                .CreateLink(context, Services, data, "Play Puzzle Game");
        }
        else
        {
            var dataFromLink = await Services.ActionHelperService.GetLinkData<PlayHouseData>(
                context, Services, link);

            // Stored data replaces the default only when the lookup returns non-null; otherwise
            // the name built from the user's display name is kept.
            if (dataFromLink != null)
                data = dataFromLink;
        }

        return data;
    }


    private class ShowPuzzlePlayHouse : BasePayload
    {
        public PlayHouseData? Data { get; set; }
    }

    /// <summary>
    /// Request to delete a link.
    /// </summary>
    private class DeleteLinkRequest : BasePayload
    {
        /// <summary>
        /// Gets or sets the ID of the link to delete.
        /// </summary>
        public string? Id { get; set; }
    }

    /// <summary>
    /// Respond is applied first, so the seed and step values copied afterwards override anything it
    /// set on those properties.
    /// </summary>
    private Task<GameResult> GenerateSuccess(IThinClientContext context, MovePuzzleBoardResponse response)
    {
        var result = new GameResult().Respond(response);
        result.Seed = response.Seed;
        result.Steps = response.Steps;

        result.Player = context.User;

        return Task.FromResult(result);
    }

    /// <summary>
    /// Returns a fresh response with default values: an empty 0x0 board, seed 0 and steps -1.
    /// </summary>
    private Task<MovePuzzleBoardResponse> MelneviaMainGame(IThinClientContext arg)
    {
        return Task.FromResult(new MovePuzzleBoardResponse());
    }

    private async Task<HelloPuzzlePayload> SendHelloPuzzle(IThinClientContext ctx)
    {
        var response = new HelloPuzzlePayload();

        response.Message = "hello puzzle";

        // The payload is only sent when both a data feed and a user id exist, but it is returned
        // either way.
        if (ctx.DataFeed != null && ctx.User?.Id != null)
            await ctx.DataFeed.Send(response, ctx.User.Id);

        return response;
    }
}
