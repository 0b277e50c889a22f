/*
 * Contract for a grid cell: its position, wall state, adjacency tests, open-neighbour flags and
 * named boolean misc flags grouped by layer, which item placement uses.
 */
using System.Collections.Generic;

namespace LabyrinthGenerator
{
    public interface ICell
    {
        int Row { get; }

        int Column { get; set; }

        bool IsWall { get; set; }

        bool IsNeighbour(ICell cell);

        bool IsTheSame(ICell cell);

        bool IsValidCell(List<int> conditions);

        bool CheckNeighbours(byte input);

        bool HasEdgeNeighbours { get; }

        bool HasNoNeighbours { get; }

        void AddMiscKey(int misc, bool initialValue, int layer);

        void RemoveMiscKey(int misc);

        void SetMisc(int misc, bool value);

        int GetItemsCount(int layer);

        bool GetMisc(int misc);
    }
}
