/*
 * Extension methods that copy one line of a two-dimensional array into a new array; GetRow fixes
 * the second index, GetColumn the first.
 */
using System;
using System.Linq;

namespace Puzzle.Client
{
    public static class ArrayHelpers
    {
        /// <summary>
        /// For a 3x4 matrix, GetRow(m, 1) yields m[0,1], m[1,1], m[2,1].
        /// </summary>
        public static T[] GetRow<T>(this T[,] matrix, int rowNumber) =>
    Enumerable.Range(0, matrix.GetLength(0))
              .Select(x => matrix[x, rowNumber])
              .ToArray();

        public static T[] GetColumn<T>(this T[,] matrix, int columnNumber) =>
            Enumerable.Range(0, matrix.GetLength(1))
                      .Select(x => matrix[columnNumber, x])
                      .ToArray();
    }
}
