/*
 * One layer of a puzzle pattern: a serializable list of tiles that addTile appends to.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PuzzleLayer {
    public List<PuzzleTile> tiles = new List<PuzzleTile>();

    public void addTile(PuzzleTile tile) {
        tiles.Add(tile);
    }
}
