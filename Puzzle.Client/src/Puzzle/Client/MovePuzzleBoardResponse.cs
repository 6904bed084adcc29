/*
 * Board state payload; by default it holds an empty 0x0 board, seed 0 and steps -1.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Puzzle.Client
{
    public class MovePuzzleBoardResponse : BasePayload
    {
        public int[,] Board { get; set; } = new int[0, 0];
        public int Seed { get; set; } = 0;
        public int Steps { get; set; } = -1;
    }
}
