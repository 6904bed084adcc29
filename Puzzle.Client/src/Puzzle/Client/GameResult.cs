/*
 * Result payload pairing a game's seed and step count with the player it was generated for.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;

namespace Puzzle.Client;

public class GameResult : BasePayload
{

    public int Seed { get; set; }
    public UserReference Player { get; set; } = new UserReference();
    public int Steps { get; set; }
}
