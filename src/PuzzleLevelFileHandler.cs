/*
 * Builds a PuzzleLevel from level data in one of two formats. LoadXML picks an XML TextAsset by
 * its position in the array loaded from the Resources "Puzzles" folder. It then walks the root
 * element's children by tag name, filling time thresholds, per-medal reward lists, tile counts,
 * the game mode, tile set counts and a layered tile pattern. Load instead reads a
 * binary-serialized PuzzleLevel from a ".puzzle" file under Application.dataPath. Both log and
 * return null when no data is found, so callers must check the result, while malformed numbers or
 * short lists throw from the parse calls.
 */
using UnityEngine;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;

public class PuzzleLevelFileHandler : MonoBehaviour
{

		/// <summary>
		/// filenameID is a position in the loaded array, not a file name. Tags the loop does not
		/// recognise are ignored, and absent tags leave PuzzleLevel's defaults in place.
		/// </summary>
		public PuzzleLevel LoadXML (int filenameID)
		{
				TextAsset[] levelData = Resources.LoadAll<TextAsset> ("Puzzles/");
			
				// Unity's implicit bool conversion on the TextAsset is false for a null or
				// destroyed asset, which sends control to the not-found log below.
				if (levelData[filenameID]) {
						XmlDocument xmlDoc = new XmlDocument ();
				
						xmlDoc.LoadXml (levelData[filenameID].text);
						PuzzleLevel puzzleLevel = new PuzzleLevel ();
						// Index 1 skips the document's first child node, typically the XML
						// declaration, so the root element must be the second node in the file.
						XmlNode rootNode = xmlDoc.ChildNodes.Item (1);

						for (int i = 0; i < rootNode.ChildNodes.Count; i++) {
								XmlNode node = rootNode.ChildNodes.Item (i);
						
								if (node.Name == "levelName") { 
										puzzleLevel.levelName = node.InnerText;
								} else if (node.Name == "goldTime") { 
										// Times use the invariant culture so "12.5" parses as 12.5
										// even on machines whose locale uses a comma as the
										// decimal separator.
										puzzleLevel.goldTime = float.Parse (node.InnerText, CultureInfo.InvariantCulture);
								} else if (node.Name == "silverTime") { 
										puzzleLevel.silverTime = float.Parse (node.InnerText, CultureInfo.InvariantCulture);
								} else if (node.Name == "bronzeTime") { 
										puzzleLevel.bronzeTime = float.Parse (node.InnerText, CultureInfo.InvariantCulture);
								} else if (node.Name == "failTime") {
										puzzleLevel.failTime = float.Parse (node.InnerText, CultureInfo.InvariantCulture);
								} else if (node.Name == "goldAward") {
										// The award text is strictly positional: coins, replay,
										// shuffle, hint, dragon, smoke, luck. For
										// "100,1,0,2,0,0,1", goldCoins is 100 and goldHint is 2.
										// Fewer than seven values throws IndexOutOfRangeException,
										// and extra values are ignored. The silver, bronze and
										// pass branches below use the same order.
										string[] award = node.InnerText.Split (',');
										puzzleLevel.goldCoins = float.Parse (award [0], CultureInfo.InvariantCulture);
										puzzleLevel.goldReplay = float.Parse (award [1], CultureInfo.InvariantCulture);
										puzzleLevel.goldShuffle = float.Parse (award [2], CultureInfo.InvariantCulture);
										puzzleLevel.goldHint = float.Parse (award [3], CultureInfo.InvariantCulture);
										puzzleLevel.goldDragon = float.Parse (award [4], CultureInfo.InvariantCulture);
										puzzleLevel.goldSmoke = float.Parse (award [5], CultureInfo.InvariantCulture);
										puzzleLevel.goldLuck = float.Parse (award [6], CultureInfo.InvariantCulture);
								} else if (node.Name == "silverAward") {
										string[] award = node.InnerText.Split (',');
										puzzleLevel.silverCoins = float.Parse (award [0], CultureInfo.InvariantCulture);
										puzzleLevel.silverReplay = float.Parse (award [1], CultureInfo.InvariantCulture);
										puzzleLevel.silverShuffle = float.Parse (award [2], CultureInfo.InvariantCulture);
										puzzleLevel.silverHint = float.Parse (award [3], CultureInfo.InvariantCulture);
										puzzleLevel.silverDragon = float.Parse (award [4], CultureInfo.InvariantCulture);
										puzzleLevel.silverSmoke = float.Parse (award [5], CultureInfo.InvariantCulture);
										puzzleLevel.silverLuck = float.Parse (award [6], CultureInfo.InvariantCulture);
								} else if (node.Name == "bronzeAward") {
										string[] award = node.InnerText.Split (',');
										puzzleLevel.bronzeCoins = float.Parse (award [0], CultureInfo.InvariantCulture);
										puzzleLevel.bronzeReplay = float.Parse (award [1], CultureInfo.InvariantCulture);
										puzzleLevel.bronzeShuffle = float.Parse (award [2], CultureInfo.InvariantCulture);
										puzzleLevel.bronzeHint = float.Parse (award [3], CultureInfo.InvariantCulture);
										puzzleLevel.bronzeDragon = float.Parse (award [4], CultureInfo.InvariantCulture);
										puzzleLevel.bronzeSmoke = float.Parse (award [5], CultureInfo.InvariantCulture);
										puzzleLevel.bronzeLuck = float.Parse (award [6], CultureInfo.InvariantCulture);
								} else if (node.Name == "passAward") {
										string[] award = node.InnerText.Split (',');
										puzzleLevel.passCoins = float.Parse (award [0], CultureInfo.InvariantCulture);
										puzzleLevel.passReplay = float.Parse (award [1], CultureInfo.InvariantCulture);
										puzzleLevel.passShuffle = float.Parse (award [2], CultureInfo.InvariantCulture);
										puzzleLevel.passHint = float.Parse (award [3], CultureInfo.InvariantCulture);
										puzzleLevel.passDragon = float.Parse (award [4], CultureInfo.InvariantCulture);
										puzzleLevel.passSmoke = float.Parse (award [5], CultureInfo.InvariantCulture);
										puzzleLevel.passLuck = float.Parse (award [6], CultureInfo.InvariantCulture);
								} else if (node.Name == "numberOfTiles") {
										puzzleLevel.numberOfTiles = int.Parse (node.InnerText);
								} else if (node.Name == "numberOfReversedTiles") { 
										puzzleLevel.numberOfReversedTiles = int.Parse (node.InnerText);
								} else if (node.Name == "numberOfStartingTiles") { 
										puzzleLevel.numberOfStartingTiles = int.Parse (node.InnerText);
								} else if (node.Name == "gameModes") {
										// Each child is read in order and each recognised value
										// overwrites the previous one, so the last recognised mode
										// wins. Unknown text leaves gameModes unchanged.
										for (int j = 0; j < node.ChildNodes.Count; j++) { 
												switch (node.ChildNodes.Item (j).InnerText) { 
												case "CLASSIC":
														puzzleLevel.gameModes = GameMode.CLASSIC;
														break;
												case "REVERSED":
														puzzleLevel.gameModes = GameMode.REVERSED;
														break;
												case "FIND":
														puzzleLevel.gameModes = GameMode.FIND;
														break;
												case "BATTLE":
														puzzleLevel.gameModes = GameMode.BATTLE;
														break;
												}
										}
								} else if (node.Name == "tileSets") {
										// Cleared first so the XML list replaces whatever tileSets
										// already held instead of adding to it.
										puzzleLevel.tileSets.Clear ();
										for (int j = 0; j < node.ChildNodes.Count; j++) { 
												// Each child holds "NAME,count", so "BAMBOO,4" adds
												// BAMBOO with 4. Unrecognised names are skipped, and
												// a missing count throws.
												string[] tileSets = node.ChildNodes.Item (j).InnerText.Split (',');
												switch (tileSets [0]) { 
												case "BAMBOO":
														puzzleLevel.tileSets.Add (TileSet.BAMBOO, int.Parse (tileSets [1]));
														break;
												case "COINS":
														puzzleLevel.tileSets.Add (TileSet.COINS, int.Parse (tileSets [1]));
														break;
												case "CHARACTERS":
														puzzleLevel.tileSets.Add (TileSet.CHARACTERS, int.Parse (tileSets [1]));
														break;		
												case "WINDS":
														puzzleLevel.tileSets.Add (TileSet.WINDS, int.Parse (tileSets [1]));
														break;
												case "SEASONS":
														puzzleLevel.tileSets.Add (TileSet.SEASONS, int.Parse (tileSets [1]));
														break;
												case "DRAGONS":
														puzzleLevel.tileSets.Add (TileSet.DRAGONS, int.Parse (tileSets [1]));
														break;
												case "FLOWERS":
														puzzleLevel.tileSets.Add (TileSet.FLOWERS, int.Parse (tileSets [1]));
														break;
												}
										}
								} else if (node.Name == "pattern") {
									
										for (int j = 0; j < node.ChildNodes.Count; j++) { 
												XmlNode patternNode = node.ChildNodes.Item (j);
												if (patternNode.Name == "rows") { 
														puzzleLevel.pattern.Rows = int.Parse (patternNode.InnerText);
												} else if (patternNode.Name == "columns") { 
														puzzleLevel.pattern.Columns = int.Parse (patternNode.InnerText);
												} else if (patternNode.Name == "minRow") { 
														puzzleLevel.pattern.minRow = int.Parse (patternNode.InnerText);
												} else if (patternNode.Name == "minColumn") { 
														puzzleLevel.pattern.minColumn = int.Parse (patternNode.InnerText);
												} else if (patternNode.Name == "layers") { 
														for (int k = 0; k < patternNode.ChildNodes.Count; k++) { 
																XmlNode layerNode = patternNode.ChildNodes.Item (k);
																// Layer 0 is used without AddLayer, so a new
																// PuzzleLevel is relied on to start with one layer.
																// Each further layer element adds one, which keeps
																// GetLayer(k) valid for index k.
																if (k > 0)
																		puzzleLevel.AddLayer ();
																for (int l = 0; l < layerNode.ChildNodes.Count; l++) { 
																		XmlNode tileNode = layerNode.ChildNodes.Item (l);
																		PuzzleTile tile = new PuzzleTile ();
																		// Tile fields are read by child position, not tag
																		// name: 0 is row, 1 column, 3 value, 4 lock group
																		// and 5 type. Child 2 is never read; the layer comes
																		// from k, the index of the enclosing layer element.
																		tile.row = int.Parse (tileNode.ChildNodes.Item (0).InnerText);
																		tile.column = int.Parse (tileNode.ChildNodes.Item (1).InnerText);
																		tile.layer = k;
																		tile.tileValue = tileNode.ChildNodes.Item (3).InnerText;
																		tile.lockGroup = int.Parse (tileNode.ChildNodes.Item (4).InnerText, CultureInfo.InvariantCulture);
																		// An unrecognised type string leaves the tile's type
																		// at PuzzleTile's default.
																		switch (tileNode.ChildNodes.Item (5).InnerText) {
																		case "STANDARD":
																				tile.type = TileType.STANDARD;
																				break;
																		case "REVERSED":
																				tile.type = TileType.REVERSED;
																				break;
																		case "LOCKED":
																				tile.type = TileType.LOCKED;
																				break;
																		case "UNLOCKING":
																				tile.type = TileType.UNLOCKING;
																				break;
																		case "IMMOBILE":
																				tile.type = TileType.IMMOBILE;
																				break;
																		case "FIND":
																				tile.type = TileType.FIND;
																				break;
																		}
																		puzzleLevel.GetLayer (k).addTile (tile);
																}
														}

												}
										}
								}
						}
						return puzzleLevel;
				}
				Debug.Log ("File Not Found! " + filenameID);
				return null;
		}

		/// <summary>
		/// Unlike LoadXML, this reads from the file system rather than through Resources, and the
		/// number is used as the base name: 3 opens Application.dataPath +
		/// "/Resources/Puzzles/3.puzzle".
		/// </summary>
		public PuzzleLevel Load (int filename)
		{
				if (System.IO.File.Exists (Application.dataPath + "/Resources/Puzzles/" + filename + ".puzzle")) {
						BinaryFormatter bf = new BinaryFormatter ();
						using System.IO.FileStream file = System.IO.File.Open (Application.dataPath + "/Resources/Puzzles/" + filename + ".puzzle", System.IO.FileMode.Open);
						// The cast requires the stream to hold a serialized PuzzleLevel; any other
						// type throws InvalidCastException.
						PuzzleLevel pl = (PuzzleLevel)bf.Deserialize (file);
				
						// The stream is released both here and when the using scope ends; the
						// second release has no further effect.
						file.Close ();
						return pl;
				} else {
						Debug.Log ("File Not Found! " + filename);
						return null;
				}
		}
}
