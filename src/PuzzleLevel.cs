/*
 * Serializable description of one puzzle level: medal times, rewards for gold, silver, bronze and
 * a plain pass, tile counts and sets, and a pattern of layers. The constructor creates the pattern
 * with one empty layer, so GetLayer(0) works on a new level; AddLayer appends more and GetLayer
 * reads by index, throwing for an index past the last layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PuzzleLevel {
    [Header("Info")]
    public string levelName;
    public GameMode gameModes;

    [Header("Times")]
    public float goldTime;
    public float silverTime;
    public float bronzeTime;
    public float failTime;

    [Header("Awards")]
    public float goldCoins, goldReplay, goldShuffle, goldHint, goldDragon, goldSmoke, goldLuck;
    public float silverCoins, silverReplay, silverShuffle, silverHint, silverDragon, silverSmoke, silverLuck;
    public float bronzeCoins, bronzeReplay, bronzeShuffle, bronzeHint, bronzeDragon, bronzeSmoke, bronzeLuck;
    public float passCoins, passReplay, passShuffle, passHint, passDragon, passSmoke, passLuck;

    [Header("Tiles")]
    public int numberOfTiles;
    public int numberOfReversedTiles;
    public int numberOfStartingTiles;
    public Dictionary<TileSet, int> tileSets = new Dictionary<TileSet, int>();
    public PuzzlePattern pattern;

    public PuzzleLevel() {
        pattern = new PuzzlePattern();
        AddLayer();
    }

    public void AddLayer() {
        pattern.Layers.Add(new PuzzleLayer());
    }

    public PuzzleLayer GetLayer(int index) {
        return pattern.Layers[index];
    }
}
