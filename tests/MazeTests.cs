/*
 * Tests the labyrinth library directly, without the game: an explorer map built with a 25 by 25
 * grid, a castle map checked over twenty builds, and level items placed into chunks on restricted
 * cells. Open treats cells outside the grid and walls as closed; both the connectivity search and
 * the neighbour-flag check rest on it. Count assigns each cell to a chunk the way the placement
 * tests expect, and asserts that every cell it counts is off a wall.
 */
using System.Collections.Generic;
using LabyrinthGenerator;
using Xunit;

public class MazeTests
{
	/// <summary>
	/// The three arrays pair by index: flag k goes with row step RowStep[k] and column step
	/// ColumnStep[k]; index 0 is up and left, index 7 down and right.
	/// </summary>
	static readonly byte[] Flags = { Adj.NV, Adj.N, Adj.NE, Adj.V, Adj.E, Adj.SV, Adj.S, Adj.SE };
	static readonly int[] RowStep = { -1, -1, -1, 0, 0, 1, 1, 1 };
	static readonly int[] ColumnStep = { -1, 0, 1, -1, 1, -1, 0, 1 };

	static IMap Explorer()
	{
		IMap map = MapFactory.CreateMap(MapType.Explorer);
		map.GenerateMap(new ExplorerMapGenerator { Width = 25, Height = 25, ChunkSize = 3, MaxDirectionCounter = 2 });
		return map;
	}

	static bool Open(IMap map, int i, int j)
	{
		// The bounds tests come first, so the Cells lookup never runs with an index off the grid.
		return i >= 0 && j >= 0 && i < map.Height && j < map.Width && !map.Cells[i, j].IsWall;
	}

	[Fact]
	public void ExplorerMapAsTheFirstLevelAsksIsWalledAllRoundAndConnected()
	{
		IMap map = Explorer();
		int open = 0;
		ICell start = null;
		for (int i = 0; i < 25; i++)
		{
			// Every cell of the outer ring, rows and columns 0 and 24, must be wall.
			Assert.True(map.Cells[0, i].IsWall && map.Cells[24, i].IsWall && map.Cells[i, 0].IsWall && map.Cells[i, 24].IsWall);
			for (int j = 0; j < 25; j++)
			{
				if (Open(map, i, j))
				{
					open++;
					// The first open cell in row order becomes the search start.
					start = start ?? map.Cells[i, j];
				}
			}
		}
		// Breadth-first search over open cells that share an edge. Because seen.Add returns false
		// for a cell already reached, each cell is queued once; the map is connected when the
		// number reached equals the number open.
		HashSet<(int, int)> seen = new HashSet<(int, int)> { (start.Row, start.Column) };
		Queue<(int, int)> queue = new Queue<(int, int)>(seen);
		while (queue.Count > 0)
		{
			(int r, int c) = queue.Dequeue();
			foreach ((int, int) next in new[] { (r - 1, c), (r + 1, c), (r, c - 1), (r, c + 1) })
			{
				if (Open(map, next.Item1, next.Item2) && seen.Add(next))
				{
					queue.Enqueue(next);
				}
			}
		}
		Assert.True(open > 200);
		Assert.Equal(open, seen.Count);
	}

	/// <summary>A cell open only to its corners shows up on about every other map, so twenty are made.</summary>
	[Fact]
	public void CastleMapLeavesNoKeysAndFlagsEachOpenCellsOpenNeighboursOfWhichOneSharesAnEdge()
	{
		for (int n = 0; n < 20; n++)
		{
			IMap map = MapFactory.CreateMap(MapType.Castle);
			map.GenerateMap(new CastleMapGenerator { Width = 30, Height = 25, ChunkSize = 5 });
			Assert.Equal((30, 25), (map.Width, map.Height));
			map.AddMiscKey(0, false, 1);
			map.AddMiscKey(1, false, 1);
			map.AddMiscKey(2, false, 1);
			int walls = 0;
			for (int i = 0; i < map.Height; i++)
			{
				for (int j = 0; j < map.Width; j++)
				{
					ICell cell = map.Cells[i, j];
					walls += cell.IsWall ? 1 : 0;
					if (!cell.IsWall)
					{
						Assert.False(cell.HasNoNeighbours);
						Assert.True(Open(map, i - 1, j) || Open(map, i + 1, j) || Open(map, i, j - 1) || Open(map, i, j + 1));
						for (int k = 0; k < 8; k++)
						{
							// CheckNeighbours with each single flag must agree with Open at that
							// offset, including offsets that fall off the grid.
							Assert.Equal(Open(map, i + RowStep[k], j + ColumnStep[k]), cell.CheckNeighbours(Flags[k]));
						}
					}
				}
			}
			Assert.True(walls > 0);
		}
	}

	static int Count(IMap map, int key, int chunkCount, int chunk)
	{
		int count = 0;
		for (int i = 0; i < map.Height; i++)
		{
			for (int j = 0; j < map.Width; j++)
			{
				// The chunk index is the row chunk times chunkCount plus the column chunk. With 25
				// columns and 2 chunks, column 12 gives (int)(0.96) = 0 and column 13 gives
				// (int)(1.04) = 1; so chunks 0 and 2 are the left half, columns 0–12, and chunks 1
				// and 3 the right half.
				int index = (int)((float)i / map.Height * chunkCount) * chunkCount + (int)((float)j / map.Width * chunkCount);
				// A chunk of -1 counts over the whole map.
				if ((chunk < 0 || index == chunk) && map.Cells[i, j].GetMisc(key))
				{
					Assert.False(map.Cells[i, j].IsWall);
					count++;
				}
			}
		}
		return count;
	}

	static void Place(IMap map, int item, int layer, int chunks, int total, int cap, List<int> restrictions)
	{
		// The same chunk count is passed for width and height, so chunks make a square grid of
		// chunks × chunks.
		map.GenerateLevelItems(new LevelItemGenerator { Item = item, Layer = layer, ChunkWidthCount = chunks, ChunkHeightCount = chunks, TotalItemsCount = total, MaxCountPerChunk = cap, Restrictions = restrictions });
	}

	[Fact]
	public void LevelItemsKeepTheChunkCapOfTheirLayerAndStayOffWallsAndRestrictedCells()
	{
		IMap map = Explorer();
		map.AddMiscKey(0, false, 1);
		map.AddMiscKey(1, false, 1);
		map.AddMiscKey(5, false, 2);
		map.AddMiscKey(9, false, 3);
		int free = 0;
		for (int i = 0; i < 25; i++)
		{
			for (int j = 0; j < 25; j++)
			{
				// Key 9 marks columns 0–12 as restricted; free counts the open cells to their
				// right.
				map.Cells[i, j].SetMisc(9, j < 13);
				free += j >= 13 && Open(map, i, j) ? 1 : 0;
			}
		}
		List<int> restrictions = new List<int> { 0, 1, 5, 9 };

		// Left chunks are all restricted: only the two right ones take items, two each.
		Place(map, 0, 1, 2, 8, 2, restrictions);
		Assert.Equal(4, Count(map, 0, 2, -1));
		Assert.Equal(0, Count(map, 0, 2, 0) + Count(map, 0, 2, 2));

		// The cap counts what the layer already holds: one more in each right chunk.
		Place(map, 1, 1, 2, 100, 3, restrictions);
		Assert.Equal(3, Count(map, 0, 2, 1) + Count(map, 1, 2, 1));
		Assert.Equal(3, Count(map, 0, 2, 3) + Count(map, 1, 2, 3));

		// Another layer does not count against layer 1, and no more go in than free cells allow.
		Place(map, 5, 2, 1, 10000, 10000, restrictions);
		// With total and cap far above the space, item 5 takes every open right-half cell except
		// the 4 + 2 holding items 0 and 1, which its restriction list excludes.
		Assert.Equal(free - 6, Count(map, 5, 1, -1));
		// The key-9 mark set on corner cell [0,0] counts as one item on layer 3.
		Assert.Equal(1, map.Cells[0, 0].GetItemsCount(3));
	}
}
