/*
 * Builds a castle or explorer labyrinth from three arguments and registers eight item keys, each
 * on its layer. It then places the guide, the exit, three wisp tiers and three pick-ups through
 * LevelItemGenerator, all with one shared restriction list. Finally it prints the grid as
 * characters, followed by a legend.
 */
using System;
using System.Collections.Generic;
using LabyrinthGenerator;

/// <summary>
/// Prints a castle or explorer map of the given size and chunk, with items placed as the game's
/// Level places them on its first level: `castle 25 5` or `explorer 25 3`.
/// </summary>
public static class Program
{
	// Misc keys and their layers, as in Level: guide 0, wisps 1, pick-ups 2, exit 3.
	static readonly int[] Keys = { 0, 1, 2, 3, 4, 5, 7, 8 };
	/// <summary>
	/// These are parallel to Keys by index: Keys[k] is registered on Layers[k] and printed as
	/// Letters[k], so key 7 goes on layer 0 and shows as G.
	/// </summary>
	static readonly int[] Layers = { 1, 1, 1, 2, 2, 2, 0, 3 };
	static readonly string Letters = "crets$GX";

	public static int Main(string[] args)
	{
		if (args.Length != 3 || (args[0] != "castle" && args[0] != "explorer"))
		{
			Console.Error.WriteLine("usage: castle|explorer SIZE CHUNK");
			return 2;
		}
		int size = int.Parse(args[1]);
		int chunk = int.Parse(args[2]);
		IMap map = MapFactory.CreateMap(args[0] == "castle" ? MapType.Castle : MapType.Explorer);
		if (args[0] == "castle")
		{
			map.GenerateMap(new CastleMapGenerator { Width = size, Height = size, ChunkSize = chunk });
		}
		else
		{
			// With size 25 and chunk 3, MaxDirectionCounter is 24 / 3 / 3 = 2 in integer division.
			map.GenerateMap(new ExplorerMapGenerator { Width = size, Height = size, ChunkSize = chunk, MaxDirectionCounter = (size - 1) / chunk / 3 });
		}
		for (int i = 0; i < Keys.Length; i++)
		{
			map.AddMiscKey(Keys[i], false, Layers[i]);
		}
		List<int> restrictions = new List<int>(Keys);
		Place(map, 7, 0, 1, 1, 1, restrictions);
		Place(map, 8, 3, 1, 1, 1, restrictions);
		int wispChunks = size / 7;
		for (int tier = 0; tier < 3; tier++)
		{
			// With size 25, wispChunks is 3, so perChunk is 1, 1 and 2 for the three tiers (4, 8
			// and 12 over 9, plus 1), and each tier asks for 4 wisps in all.
			Place(map, tier, 1, wispChunks, 4, 4 * (tier + 1) / (wispChunks * wispChunks) + 1, restrictions);
		}
		for (int pickup = 3; pickup < 6; pickup++)
		{
			Place(map, pickup, 2, 2, 1, 1, restrictions);
		}

		for (int i = 0; i < map.Height; i++)
		{
			char[] line = new char[map.Width];
			for (int j = 0; j < map.Width; j++)
			{
				ICell cell = map.Cells[i, j];
				line[j] = cell.IsWall ? '#' : '.';
				// Later keys overwrite earlier ones, so a cell holding several items shows the
				// letter of the last.
				for (int k = 0; k < Keys.Length; k++)
				{
					if (cell.GetMisc(Keys[k]))
					{
						line[j] = Letters[k];
					}
				}
			}
			Console.WriteLine(new string(line));
		}
		Console.WriteLine("# wall  . open  G guide  X exit  c/r/e common, rare, epic wisp  t time  s speed  $ score");
		return 0;
	}

	static void Place(IMap map, int item, int layer, int chunks, int total, int perChunk, List<int> restrictions)
	{
		map.GenerateLevelItems(new LevelItemGenerator
		{
			Item = item,
			Layer = layer,
			ChunkWidthCount = chunks,
			ChunkHeightCount = chunks,
			TotalItemsCount = total,
			MaxCountPerChunk = perChunk,
			Restrictions = restrictions
		});
	}
}
