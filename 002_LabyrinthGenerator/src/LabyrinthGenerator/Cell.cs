/*
 * Defines the direction bit flags, the per-cell misc entry, and the grid cell. A cell keeps a byte
 * mask of open surroundings and a dictionary of named boolean flags, each with a layer. Map
 * generation fills both, and Map.GenerateLevelItems reads them to count and place items.
 */
using System.Collections.Generic;

namespace LabyrinthGenerator
{
    /// <summary>
    /// Each direction is its own bit, so any set of the eight surroundings fits in one byte and
    /// flags can be combined with |.
    /// </summary>
    public class Adj
    {
        public static readonly byte NV = 1;    // north west
        public static readonly byte N = 2;     // north
        public static readonly byte NE = 4;    // north east
        public static readonly byte V = 8;     // west
        public static readonly byte E = 16;     // east
        public static readonly byte SV = 32;    // south west
        public static readonly byte S = 64;     // south
        public static readonly byte SE = 128;   // south east
    }

    /// <summary>
    /// One flag of a cell. Layer groups flags so GetItemsCount can count the set ones per layer.
    /// </summary>
    public class Misc
    {
        public bool Value;
        public int Layer;
    }

    sealed class Cell : ICell
    {
        /// <summary>
        /// Bit mask of Adj values, filled by the map's OptimizeMap methods.
        /// </summary>
        byte _neighbours;
        int _row;
        int _column;
        /// <summary>
        /// Keyed by misc id. Every cell of a map gets the same keys through Map.AddMiscKey.
        /// </summary>
        Dictionary<int, Misc> _misc;
        bool _isWall;


        public Cell()
        {
            _neighbours = 0;
            _row = 0;
            _column = 0;
            _misc = new Dictionary<int, Misc>();
        }

        public bool IsWall { get { return _isWall; } set { _isWall = value; } }

        public void AddMiscKey(int misc, bool initialValue, int layer)
        {
            // Dictionary.Add throws if the key is already present on this cell.
            _misc.Add(misc, new Misc { Value = initialValue, Layer = layer });
        }

        public void RemoveMiscKey(int misc)
        {
            _misc.Remove(misc);
        }

        public void SetMisc(int misc, bool newValue)
        {
            // The indexer throws KeyNotFoundException for a key that was never added. The same
            // holds for GetMisc and IsValidCell.
            _misc[misc].Value = newValue;
        }

        /// <summary>
        /// Counts the flags that are true and belong to the given layer. A cell with no flags
        /// returns 0.
        /// </summary>
        public int GetItemsCount(int layer)
        {
            int count = 0;
            foreach (Misc m in _misc.Values)
            {
                if (m.Value && m.Layer == layer)
                {
                    count++;
                }
            }

            return count;
        }

        public bool GetMisc(int misc)
        {
            return _misc[misc].Value;
        }

        #region ICell

        public int Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
            }
        }

        public int Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
            }
        }

        public bool IsNeighbour(ICell cell)
        {
            // True for the eight surrounding coordinates only. From (3,4), the cell (4,5)
            // qualifies; (3,6) and (3,4) itself do not.
            if (cell.Column == Column - 1 || cell.Column == Column + 1 || cell.Column == Column)
            {
                if (cell.Row == Row - 1 || cell.Row == Row + 1 || cell.Row == Row)
                {
                    if (!IsTheSame(cell))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsTheSame(ICell cell)
        {
            if (cell.Column == Column && cell.Row == Row)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A cell is valid when it is open and every listed key is false. An empty list leaves only
        /// the wall test.
        /// </summary>
        public bool IsValidCell(List<int> conditions)
        {
            bool valid = true;
            foreach (int key in conditions)
            {
                if (_misc[key].Value)
                {
                    valid = false;
                    break;
                }
            }

            return valid && !IsWall;
        }

        public bool CheckNeighbours(byte input)
        {
            // True only when every bit in input is set, so CheckNeighbours(Adj.N | Adj.E) needs
            // both. An input of 0 always gives true.
            return (_neighbours & input) == input;
        }

        public void SetNeighbours(byte input)
        {
            _neighbours |= input;
        }

        public void ClearNeighbours(byte input)
        {
            // The cast is needed because ~ on a byte yields an int.
            _neighbours &= (byte)~input;
        }

        public bool HasEdgeNeighbours
        {
            get
            {
                // Diagonal flags alone don't count. Only the four side directions do.
                return (_neighbours & (Adj.N | Adj.V | Adj.S | Adj.E)) != 0;
            }
        }

        public bool HasNoNeighbours
        {
            get
            {
                return _neighbours == 0;
            }
        }
        #endregion
    }
}
