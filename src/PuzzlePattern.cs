/*
 * Holds a puzzle's layers and grid size, and tracks the smallest row and column seen by
 * setMinPositions.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PuzzlePattern
{
    public List<PuzzleLayer> Layers;
    public int Rows;
    public int Columns;
    public int minRow = -1;
    public int minColumn = -1;

    internal PuzzlePattern()
    {
        Layers = new List<PuzzleLayer>();
    }

    public PuzzlePattern(int columns, int rows)
    {
        Rows = rows;
        Columns = columns;
        Layers = new List<PuzzleLayer>();
    }

    /// <summary>
    /// Row comes before column here; calls (3,5) then (4,2) leave minRow 3 and minColumn 2.
    /// </summary>
    public void setMinPositions(int row, int column)
    {
        if ( minColumn == -1 || minColumn > column)
        {
            minColumn = column;
        }
        if (minRow == -1 || minRow > row)
        {
            minRow = row;
        }
    }
}
