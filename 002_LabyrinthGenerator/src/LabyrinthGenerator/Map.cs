/*
 * Base map holding the cell grid, its size and a shared random source. Subclasses set the size,
 * call InitCells and fill the grid in GenerateMap. AddMiscKey and RemoveMiscKey apply a key to
 * every cell, so they work only after the grid exists. GenerateLevelItems splits the grid into
 * regions and sets an item flag on random valid cells, within per-region and total limits.
 */
using System.Collections.Generic;
using System;

namespace LabyrinthGenerator
{
    class Map : IMap
    {
        protected int _width;
        protected int _height;
        protected Cell[,] _cells;
        /// <summary>
        /// One instance is shared by every generation step, so steps draw from a single sequence.
        /// </summary>
        protected Random random;

        public Map()
        {
            _width = 0;
            _height = 0;
            _cells = null;
            random = new Random();
        }

        #region Property

        public int Width { get { return _width; } }

        public int Height { get { return _height; } }

        public ICell[,] Cells { get { return _cells; } }

        #endregion

        protected void InitCells()
        {
            // Indexed [row, column]. Cells start open.
            _cells = new Cell[Height, Width];
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    _cells[i, j] = new Cell { Row = i, Column = j };
                }
            }
        }

        /// <summary>
        /// Throws if any cell already has the key.
        /// </summary>
        public void AddMiscKey(int key, bool initialValue, int layer)
        {
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    _cells[i, j].AddMiscKey(key, initialValue, layer);
                }
            }
        }

        public void RemoveMiscKey(int key)
        {
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    _cells[i, j].RemoveMiscKey(key);
                }
            }
        }

        /// <summary>
        /// Does nothing here. Each map type overrides it.
        /// </summary>
        public virtual void GenerateMap(MapGenerator generator)
        {

        }

        /// <summary>
        /// The Item and every Restrictions key must already be added to the cells. Each region's
        /// quota is MaxCountPerChunk minus the items already on gen.Layer, capped by its valid
        /// cells.
        /// </summary>
        public virtual void GenerateLevelItems(LevelItemGenerator gen)
        {
            int chunkCount = gen.ChunkWidthCount * gen.ChunkHeightCount;
            List<List<ICell>> chunksCells = new List<List<ICell>>();
            List<int> chunksCellsToBePopulatedCountForEach = new List<int>();

            for (int i = 0; i < chunkCount; i++)
            {
                chunksCells.Add(new List<ICell>());
                chunksCellsToBePopulatedCountForEach.Add(0);
            }

            for (int i = 0; i < _height; i++)
            {
                for (int j = 0; j < _width; j++)
                {
                    // Scales the position to a region. In a 20x30 map split 3 by 4, cell (13, 29)
                    // lands in region row 1 (from 1.95) and region column 3 (from 3.87), giving
                    // index 7.
                    int chunkIndex = (int)((float)i / _height * gen.ChunkHeightCount) * gen.ChunkWidthCount + (int)((float)j / _width * gen.ChunkWidthCount);

                    // The list first holds the items already present. The next loop turns it into
                    // the number still allowed.
                    chunksCellsToBePopulatedCountForEach[chunkIndex] += _cells[i,j].GetItemsCount(gen.Layer);
                    if (_cells[i, j].IsValidCell(gen.Restrictions))
                    {
                        chunksCells[chunkIndex].Add( _cells[i, j]);
                    }
                }
            }

            int totalItems = 0;
            for (int i = 0; i < chunksCells.Count; i++)
            {
                int maxCountToAdd = gen.MaxCountPerChunk - chunksCellsToBePopulatedCountForEach[i];
                maxCountToAdd = maxCountToAdd > 0 ? maxCountToAdd : 0;
                // A region already at or over its limit gets 0.
                chunksCellsToBePopulatedCountForEach[i] = Math.Min(maxCountToAdd, chunksCells[i].Count);
                totalItems += chunksCellsToBePopulatedCountForEach[i];
            }

            // Never more than the regions can take, so the placing loop cannot run out of regions.
            totalItems = totalItems < gen.TotalItemsCount ? totalItems : gen.TotalItemsCount;
            // Drops exhausted regions. The index moves on only when nothing is removed.
            for (int i = 0; i < chunksCellsToBePopulatedCountForEach.Count; )
            {
                if (chunksCellsToBePopulatedCountForEach[i] == 0)
                {
                    chunksCellsToBePopulatedCountForEach.RemoveAt(i);
                    chunksCells.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            for (int i = 0; i < totalItems; i++)
            {
                // Each remaining region is equally likely, whatever its size.
                int chunkIndex = random.Next(0, chunksCells.Count);
                ICell cell = chunksCells[chunkIndex][random.Next(0, chunksCells[chunkIndex].Count)];
                if (cell != null)
                {
                    cell.SetMisc(gen.Item, true);
                    // Removing the cell stops it from being picked twice.
                    chunksCells[chunkIndex].Remove(cell);
                    chunksCellsToBePopulatedCountForEach[chunkIndex]--;
                    if (chunksCellsToBePopulatedCountForEach[chunkIndex] == 0)
                    {
                        // Both lists are trimmed together, so an index refers to the same region
                        // in each.
                        chunksCellsToBePopulatedCountForEach.RemoveAt(chunkIndex);
                        chunksCells.RemoveAt(chunkIndex);
                    }
                }
            }
        }
    }
}
