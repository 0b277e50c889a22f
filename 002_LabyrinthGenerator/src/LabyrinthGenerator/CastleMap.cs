/*
 * Builds a castle-style map in three steps. First it places one wall seed inside each square
 * chunk. Then it joins each seed to the seed on its right and the seed below it with a straight or
 * L-shaped wall path that leaves one door cell. Finally it turns the marked path cells into walls.
 * Three temporary per-cell misc keys carry the seed, door and wall marks between these steps, and
 * all three are removed before the map is returned. OptimizeMap then records open-neighbour flags
 * and walls up open cells that cannot be entered from any side.
 */
namespace LabyrinthGenerator
{
    sealed class CastleMap : Map
    {
        /// <summary>
        /// Temporary misc keys, live only inside Generate. Removing them at the end leaves keys 0
        /// to 2 free for callers' own AddMiscKey calls, which would otherwise throw on a duplicate
        /// key.
        /// </summary>
        readonly int _miscDoor = 0;
        readonly int _miscSeed = 1;
        readonly int _miscWall = 2;

        public CastleMap()
        {

        }

        /// <summary>
        /// A door clears the wall and its wall mark and marks the cell, so a later wall path
        /// through the same cell never sets the wall flag there. The door wins over any wall added
        /// in either order.
        /// </summary>
        private void AssignCell(Cell cell, int value, bool door)
        {
            if (door)
            {
                cell.SetMisc(_miscDoor, true);
                cell.SetMisc(value, false);
                cell.IsWall = false;
            }
            else
            {
                // Only a mark is set here, not IsWall, so a door placed later on the same cell can
                // still undo it.
                if (!cell.GetMisc(_miscDoor))
                {
                    cell.SetMisc(value, true);
                }
            }
        }

        public override void GenerateMap(MapGenerator generator)
        {
            // generator must be a CastleMapGenerator; any other type makes gen null.
            CastleMapGenerator gen = generator as CastleMapGenerator;
            _width = gen.Width;
            _height = gen.Height;

            // Cells must exist before Generate adds misc keys and places seeds on them.
            InitCells();
            Generate(gen.ChunkSize);
        }

        private void Generate(int chunk)
        {
            AddMiscKey(_miscDoor, false, 0);
            AddMiscKey(_miscSeed, false, 0);
            AddMiscKey(_miscWall, false, 0);

            // wallSeed encodes a position inside a chunk: the row offset is wallSeed % chunk and
            // the column offset is wallSeed / chunk.
            int chunkVolume = chunk * chunk;

            // Creating seed
            WallStarter[,] wallStarterArray = new WallStarter[Height / chunk, Width / chunk];
            // Integer division drops leftover rows and columns, so they get no seed.
            for (int i = 0; i < Height / chunk; i++)
            {
                for (int j = 0; j < Width / chunk; j++)
                {
                    // The range keeps the column offset in 1..chunk-2, and the adjustment below
                    // moves a row offset of 0 or chunk-1 inward. With chunk 5, a draw of 10
                    // becomes 11 (row 1, column 2), and a draw of 14 becomes 13 (row 3, column 2).
                    // Seeds therefore never lie on a chunk's edge.
                    int wallSeed = random.Next(chunk, chunkVolume - chunk);
                    if (wallSeed % chunk == 0)
                        wallSeed++;
                    else if (wallSeed % chunk == chunk - 1)
                        wallSeed--;
                    wallStarterArray[i, j] = new WallStarter { Row = i * chunk + wallSeed % chunk, Column = j * chunk + wallSeed / chunk };

                    // Seeds become walls at once, unlike path cells, which only get a mark.
                    _cells[wallStarterArray[i, j].Row, wallStarterArray[i, j].Column].IsWall = true;
                    _cells[wallStarterArray[i, j].Row, wallStarterArray[i, j].Column].SetMisc(_miscSeed, true);
                }
            }

            // Build
            for (int i = 0; i < Height / chunk; i++)
            {
                for (int j = 0; j < Width / chunk; j++)
                {
                    // Joining each seed only to its right and lower neighbours connects every
                    // adjacent pair of seeds exactly once.
                    WallStarter ws1 = wallStarterArray[i, j];
                    WallStarter ws2 = null;
                    bool horizontalMove = false;
                    int wsLength = 0;
                    int doorWsLength = -1;

                    // See Horizontally
                    if (j + 1 < Width / chunk)
                    {
                        // Column offsets stay inside the chunk, so ws2.Column is always greater
                        // than ws1.Column, and every column loop below counts upward.
                        ws2 = wallStarterArray[i, j + 1];
                        // The coin flip picks which of the two corners, (ws1.Row, ws2.Column) or
                        // (ws2.Row, ws1.Column), the L-shaped path bends at.
                        horizontalMove = random.Next(2) == 1;
                        // Length equals the number of path cells each branch below visits, so the
                        // counter can reach every door index.
                        wsLength = ws1.Length(ws2);
                        if (wsLength > 0)
                        {
                            // The door is the path cell whose zero-based position along the path
                            // equals this value, in 0..wsLength-1.
                            doorWsLength = random.Next(0, wsLength);
                            int wsLengthCounter = 0;
                            // Straight run between the seeds, endpoints excluded. Seeds at (2,2)
                            // and (2,7) give wsLength 4, covering columns 3 to 6.
                            if (ws1.Row == ws2.Row)
                            {
                                for (int k = ws1.Column + 1; k < ws2.Column; k++)
                                {
                                    AssignCell(_cells[ws1.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                }
                            }
                            else if (horizontalMove)
                            {
                                if (ws1.Row < ws2.Row)
                                {
                                    // The path bends at (ws1.Row, ws2.Column) and includes the
                                    // corner, then runs down to just above ws2.
                                    for (int k = ws1.Column + 1; k <= ws2.Column; k++)
                                    {
                                        AssignCell(_cells[ws1.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Row + 1; k < ws2.Row; k++)
                                    {
                                        AssignCell(_cells[k, ws2.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                                else
                                {
                                    // The path climbs from ws1 to ws2's row and includes the
                                    // corner (ws2.Row, ws1.Column), then runs right to just before
                                    // ws2.
                                    for (int k = ws1.Row - 1; k >= ws2.Row; k--)
                                    {
                                        AssignCell(_cells[k, ws1.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Column + 1; k < ws2.Column; k++)
                                    {
                                        AssignCell(_cells[ws2.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                            }
                            else
                            {
                                if (ws1.Row < ws2.Row)
                                {
                                    // The path goes down at ws1's column through the corner
                                    // (ws2.Row, ws1.Column), then right to just before ws2.
                                    for (int k = ws1.Row + 1; k <= ws2.Row; k++)
                                    {
                                        AssignCell(_cells[k, ws1.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Column + 1; k < ws2.Column; k++)
                                    {
                                        AssignCell(_cells[ws2.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                                else
                                {
                                    // The path goes right at ws1's row through the corner
                                    // (ws1.Row, ws2.Column), then up to just below ws2.
                                    for (int k = ws1.Column + 1; k <= ws2.Column; k++)
                                    {
                                        AssignCell(_cells[ws1.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Row - 1; k > ws2.Row; k--)
                                    {
                                        AssignCell(_cells[k, ws2.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                            }
                        }
                    }

                    // See Vertically
                    if (i + 1 < Height / chunk)
                    {
                        // The lower seed always has the greater row, so every row loop in this
                        // part counts upward.
                        ws2 = wallStarterArray[i + 1, j];
                        horizontalMove = random.Next(2) == 1;
                        wsLength = ws1.Length(ws2);
                        if (wsLength > 0)
                        {
                            // The door is kept off the first and last path cells. Its index falls
                            // in 1..wsLength-2.
                            doorWsLength = random.Next(1, wsLength - 1);
                            int wsLengthCounter = 0;
                            // Straight vertical run between the seeds, endpoints excluded.
                            if (ws1.Column == ws2.Column)
                            {
                                for (int k = ws1.Row + 1; k < ws2.Row; k++)
                                {
                                    AssignCell(_cells[k, ws1.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                }
                            }
                            else if (horizontalMove)
                            {
                                // Whenever horizontalMove is set, the path bends at (ws1.Row,
                                // ws2.Column). Otherwise it bends at (ws2.Row, ws1.Column).
                                if (ws1.Column < ws2.Column)
                                {
                                    for (int k = ws1.Column + 1; k <= ws2.Column; k++)
                                    {
                                        AssignCell(_cells[ws1.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Row + 1; k < ws2.Row; k++)
                                    {
                                        AssignCell(_cells[k, ws2.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                                else
                                {
                                    for (int k = ws1.Column - 1; k >= ws2.Column; k--)
                                    {
                                        AssignCell(_cells[ws1.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Row + 1; k < ws2.Row; k++)
                                    {
                                        AssignCell(_cells[k, ws2.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                            }
                            else
                            {
                                if (ws1.Column < ws2.Column)
                                {
                                    for (int k = ws1.Row + 1; k <= ws2.Row; k++)
                                    {
                                        AssignCell(_cells[k, ws1.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Column + 1; k < ws2.Column; k++)
                                    {
                                        AssignCell(_cells[ws2.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                                else
                                {
                                    for (int k = ws1.Row + 1; k <= ws2.Row; k++)
                                    {
                                        AssignCell(_cells[k, ws1.Column], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                    for (int k = ws1.Column - 1; k > ws2.Column; k--)
                                    {
                                        AssignCell(_cells[ws2.Row, k], _miscWall, doorWsLength == wsLengthCounter++);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Assign misc walls
            RemoveMiscKey(_miscSeed);
            RemoveMiscKey(_miscDoor);
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    // Only cells that never became a door still hold the wall mark.
                    if (_cells[i, j].GetMisc(_miscWall))
                    {
                        _cells[i, j].IsWall = true;
                    }
                }
            }
            RemoveMiscKey(_miscWall);

            // Runs last, because neighbour flags depend on the final walls.
            OptimizeMap();
        }

        /// <summary>
        /// Gives each open cell a bit for every open cell among its eight surroundings, then walls
        /// up open cells that have no open edge neighbour.
        /// </summary>
        private void OptimizeMap()
        {
            // Init all cells neighbours
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    Cell cell = _cells[i, j];
                    // Reassigns the same coordinates InitCells already set.
                    cell.Row = i;
                    cell.Column = j;

                    // Only open cells get flags. Walls keep a zero mask.
                    if (!cell.IsWall)
                    {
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

            // Remove cells if a cell has no neighbours or has not all neighbours.
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    Cell cell = _cells[i, j];
                    if (!cell.IsWall)
                    {
                        // A cell open only to its corners can't be reached either. Only its
                        // corner neighbours see it open, so they see it closed now.
                        if (cell.HasNoNeighbours || !cell.HasEdgeNeighbours)
                        {
                            cell.IsWall = true;
                            // None of this cell's edge neighbours is open, so only diagonal cells
                            // hold a flag for it. Clearing diagonal flags never changes any cell's
                            // HasEdgeNeighbours, so one row-major pass finds every such cell.
                            if (i > 0 && j > 0)
                                _cells[i - 1, j - 1].ClearNeighbours(Adj.SE);
                            if (i > 0 && j < Width - 1)
                                _cells[i - 1, j + 1].ClearNeighbours(Adj.SV);
                            if (i < Height - 1 && j > 0)
                                _cells[i + 1, j - 1].ClearNeighbours(Adj.NE);
                            if (i < Height - 1 && j < Width - 1)
                                _cells[i + 1, j + 1].ClearNeighbours(Adj.NV);
                        }
                    }
                }
            }
        }
    }
}
