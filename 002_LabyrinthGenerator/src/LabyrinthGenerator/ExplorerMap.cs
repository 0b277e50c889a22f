/*
 * Builds a maze by a depth-first random walk over a grid of square chunks, then walls off chunk
 * pairs the walk did not link. Each chunk's Order records its depth on the walk, and PrevCell lets
 * a dead end step back. After the walk, the map draws an outer border and a wall post at every
 * chunk corner. It adds a wall segment between each pair of neighbouring chunks whose Orders do
 * not differ by exactly one. OptimizeMap then records neighbour flags for every cell.
 */
using System.Collections.Generic;
using System;

namespace LabyrinthGenerator
{
    sealed class ExplorerMap : Map
    {
        /// <summary>
        /// GetDirection returns None when no unvisited neighbour is left, which triggers a
        /// backtrack.
        /// </summary>
        public enum Direction { North = 0, East, South, West, None }

        public ExplorerMap()
        { }

        public override void GenerateMap(MapGenerator generator)
        {
            // generator must be an ExplorerMapGenerator; any other type makes gen null.
            ExplorerMapGenerator gen = generator as ExplorerMapGenerator;
            _width = gen.Width;
            _height = gen.Height;

            InitCells();
            Generate(gen.ChunkSize, gen.MaxDirectionCounter);
            OptimizeMap();
        }

        private void Generate(int chunk, int maxDirectionCounter)
        {
            // Chunks sit between wall lines one chunk apart. A height of 21 with chunk 4 gives 5
            // chunk rows, with walls on rows 0, 4, 8, 12, 16 and 20.
            int chunkHeight = (Height - 1) / chunk;
            int chunkWidth = (Width - 1) / chunk;

            BacktrackCell[,] logicMap = new BacktrackCell[chunkHeight, chunkWidth];
            for (int i = 0; i < chunkHeight; i++)
            {
                for (int j = 0; j < chunkWidth; j++)
                {
                    logicMap[i, j] = new BacktrackCell() { Row = i, Column = j };
                }
            }

            int chunkOrderCounter = 0;
            // The walk starts in the middle third of the grid. With 5 chunk rows, the start row is
            // drawn from 1 to 3.
            int chunkRow = random.Next(chunkHeight / 3, chunkHeight - chunkHeight / 3);
            int chunkColumn = random.Next(chunkWidth / 3, chunkWidth - chunkWidth / 3);
            BacktrackCell backtrackCell = logicMap[chunkRow, chunkColumn];
            // From here the counter always equals the current chunk's Order, so each new chunk
            // gets its parent's Order plus one.
            backtrackCell.Order = ++chunkOrderCounter;

            int cellCount = 1;
            Direction prevDirection = Direction.None;
            int prevDirectionCounter = 0;
            // cellCount counts chunks visited, so the loop ends once every chunk has an Order.
            while (cellCount < chunkHeight * chunkWidth)
            {
                // A direction repeated too often is passed as excluded. With a limit of 2, a
                // direction can be taken four times in a row before it is avoided, unless it is
                // the only choice.
                Direction direction = GetDirection(backtrackCell.Row, backtrackCell.Column, chunkHeight, chunkWidth, logicMap,
                    prevDirectionCounter > maxDirectionCounter ? prevDirection : Direction.None);
                if (direction != Direction.None)
                {
                    BacktrackCell oldCell = backtrackCell;
                    // The counter is 0 after the first move in a new direction and grows by one
                    // with each repeat.
                    if (direction == prevDirection)
                    {
                        prevDirectionCounter++;
                    }
                    else
                    {
                        prevDirectionCounter = 0;
                        prevDirection = direction;
                    }
                    switch (direction)
                    {
                        case Direction.North:
                            backtrackCell = logicMap[backtrackCell.Row - 1, backtrackCell.Column];
                            break;
                        case Direction.East:
                            backtrackCell = logicMap[backtrackCell.Row, backtrackCell.Column + 1];
                            break;
                        case Direction.South:
                            backtrackCell = logicMap[backtrackCell.Row + 1, backtrackCell.Column];
                            break;
                        case Direction.West:
                            backtrackCell = logicMap[backtrackCell.Row, backtrackCell.Column - 1];
                            break;
                    }
                    // Links the chain that backtracking walks back along.
                    backtrackCell.PrevCell = oldCell;
                    backtrackCell.Order = ++chunkOrderCounter;
                    cellCount++;
                }
                else
                {
                    // Backtracking.
                    backtrackCell.Backtracked = true;
                    // The direction and repeat counter stay unchanged across a backtrack, so the
                    // next move is still checked against the last direction moved.
                    backtrackCell = backtrackCell.PrevCell;
                    chunkOrderCounter--;
                }
            }

            // Place walls.
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    // Outer border plus a post wherever a row and a column are both multiples of
                    // chunk.
                    if (i == 0 || i == Height - 1 || j == 0 || j == Width - 1 || (i % chunk == 0 && j % chunk == 0))
                    {
                        _cells[i, j].IsWall = true;
                    }
                }
            }

            // Neighbouring chunks stay open when their Orders differ by exactly one. Every parent
            // and child on the walk meet this rule.
            for (int i = 0; i < chunkHeight; i++)
            {
                for (int j = 0; j < chunkWidth; j++)
                {
                    BacktrackCell tempBacktrackCell = logicMap[i, j];
                    // North.
                    if (i > 0 && Math.Abs(tempBacktrackCell.Order - logicMap[i - 1, j].Order) != 1)
                    {
                        // A shared side is checked from both chunks, so it may be walled twice.
                        // Setting IsWall again changes nothing.
                        AddWall(Direction.North, i, j, chunk);
                    }
                    // East.
                    if (j < chunkWidth - 1 && Math.Abs(tempBacktrackCell.Order - logicMap[i, j + 1].Order) != 1)
                    {
                        AddWall(Direction.East, i, j, chunk);
                    }
                    // South.
                    if (i < chunkHeight - 1 && Math.Abs(tempBacktrackCell.Order - logicMap[i + 1, j].Order) != 1)
                    {
                        AddWall(Direction.South, i, j, chunk);
                    }
                    // West.
                    if (j > 0 && Math.Abs(tempBacktrackCell.Order - logicMap[i, j - 1].Order) != 1)
                    {
                        AddWall(Direction.West, i, j, chunk);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the cells strictly between two corner posts on the given side of a chunk. For
        /// chunk row 1, column 2, step 4, North walls row 4, columns 9 to 11.
        /// </summary>
        private void AddWall(Direction direction, int row, int column, int wallStep)
        {
            switch (direction)
            {
                case Direction.North:
                    {
                        for (int i = column * wallStep + 1; i < (column + 1) * wallStep; i++)
                        {
                            _cells[row * wallStep, i].IsWall = true;
                        }
                        break;
                    }
                case Direction.East:
                    {
                        for (int i = row * wallStep + 1; i < (row + 1) * wallStep; i++)
                        {
                            _cells[i, (column + 1) * wallStep].IsWall = true;
                        }
                        break;
                    }
                case Direction.South:
                    {
                        for (int i = column * wallStep + 1; i < (column + 1) * wallStep; i++)
                        {
                            _cells[(row + 1) * wallStep, i].IsWall = true;
                        }
                        break;
                    }
                case Direction.West:
                    {
                        for (int i = row * wallStep + 1; i < (row + 1) * wallStep; i++)
                        {
                            _cells[i, column * wallStep].IsWall = true;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Drops directions that leave the grid or lead to a visited chunk. The survivors are
        /// equally likely.
        /// </summary>
        private Direction GetDirection(int currentRow, int currentColumn, int rowCount, int columnCount, BacktrackCell[,] logicMap, Direction excludedDirection)
        {
            List<Direction> directions = new List<Direction>();
            directions.Add(Direction.North);
            directions.Add(Direction.East);
            directions.Add(Direction.South);
            directions.Add(Direction.West);
            if (currentRow == 0)
            {
                directions.Remove(Direction.North);
            }
            else if (logicMap[currentRow - 1, currentColumn].Order != 0)
            {
                directions.Remove(Direction.North);
            }

            if (currentRow == rowCount - 1)
            {
                directions.Remove(Direction.South);
            }
            else if (logicMap[currentRow + 1, currentColumn].Order != 0)
            {
                directions.Remove(Direction.South);
            }

            if (currentColumn == 0)
            {
                directions.Remove(Direction.West);
            }
            else if (logicMap[currentRow, currentColumn - 1].Order != 0)
            {
                directions.Remove(Direction.West);
            }

            if (currentColumn == columnCount - 1)
            {
                directions.Remove(Direction.East);
            }
            else if (logicMap[currentRow, currentColumn + 1].Order != 0)
            {
                directions.Remove(Direction.East);
            }

            // The excluded direction is dropped only when another choice remains, so a corridor is
            // never cut short.
            if (excludedDirection != Direction.None && directions.Contains(excludedDirection))
            {
                if (directions.Count > 1)
                {
                    directions.Remove(excludedDirection);
                }
            }

            // None when every side is blocked or visited.
            return directions.Count > 0 ? directions[random.Next(directions.Count)] : Direction.None;
        }

        /// <summary>
        /// Records which of the eight surrounding cells are open. Walls get flags too.
        /// </summary>
        private void OptimizeMap()
        {
            // Init all cells neighbours
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    Cell cell = _cells[i, j];
                    cell.Row = i;
                    cell.Column = j;

                    // All eight surroundings are checked whether or not the cell itself is a wall.
                    // No cell is converted here.
                    if (i > 0)
                    {
                        if (j > 0 && !_cells[i - 1, j - 1].IsWall)
                        {
                            cell.SetNeighbours(Adj.NV);
                        }
                        if (!_cells[i - 1, j].IsWall)
                        {
                            cell.SetNeighbours(Adj.N);
                        }
                        if (j < Width - 1 && !_cells[i - 1, j + 1].IsWall)
                        {
                            cell.SetNeighbours(Adj.NE);
                        }
                    }
                    if (i < Height - 1)
                    {
                        if (j > 0 && !_cells[i + 1, j - 1].IsWall)
                        {
                            cell.SetNeighbours(Adj.SV);
                        }
                        if (!_cells[i + 1, j].IsWall)
                        {
                            cell.SetNeighbours(Adj.S);
                        }
                        if (j < Width - 1 && !_cells[i + 1, j + 1].IsWall)
                        {
                            cell.SetNeighbours(Adj.SE);
                        }
                    }
                    if (j > 0 && !_cells[i, j - 1].IsWall)
                    {
                        cell.SetNeighbours(Adj.V);
                    }
                    if (j < Width - 1 && !_cells[i, j + 1].IsWall)
                    {
                        cell.SetNeighbours(Adj.E);
                    }
                }
            }
        }
    }
}
