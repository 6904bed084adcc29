/*
 * Keeps a list of saved puzzle games under one fixed key, each with an id, seed, step count, save
 * time and tiles, and a request payload naming a saved game by id.
 */
using System;
using System.Collections.Generic;
using Melnevia.Chat.Abstraction.Base;

namespace Puzzle.Client;

public class PuzzleSavedGames
    : BasePayloadEntity
{
    public const string Key = "puzzle-saved-games";

    public List<PuzzleSavedGame> Games { get; set; } = [];
}

public class PuzzleSavedGame
{
    public string Id { get; set; } = string.Empty;

    public int Seed { get; set; }

    public int Steps { get; set; }

    public DateTimeOffset SavedAt { get; set; }

    public List<int> Tiles { get; set; } = [];
}

public class LoadPuzzleSavedGameRequest
    : BasePayload
{
    public string Id { get; set; } = string.Empty;
}
