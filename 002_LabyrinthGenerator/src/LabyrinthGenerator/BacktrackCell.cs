/*
 * Holds one chunk of the explorer maze's search grid: its position, its visit order (zero until
 * visited), the chunk it was entered from, and a backtracked flag.
 */
namespace LabyrinthGenerator
{
    sealed class BacktrackCell
    {
        public BacktrackCell()
        {
            Order = 0;
            Row = 0;
            Column = 0;
            PrevCell = null;
            Backtracked = false;
        }

        #region Properties

        public bool Backtracked { get; set; }

        public int Order { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }

        public BacktrackCell PrevCell { get; set; }

        #endregion
    }
}
