/*
 * Stores one current puzzle game under a fixed key as its seed, tile list and step count.
 */
using System.Collections.Generic;
using Melnevia.Chat.Abstraction.Base;

namespace Puzzle.Client;

public class PuzzleGameSave
    : BasePayloadEntity
{
    public const string Key = "puzzle-current-game";

    public int Seed { get; set; }

    public List<int> Tiles { get; set; } = [];

    public int Steps { get; set; } = -1;
}
