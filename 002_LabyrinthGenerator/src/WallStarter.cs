/*
 * Counts the cells strictly between two points along a straight or L-shaped path. For (2,2) to
 * (5,7): 3-1+5 = 7.
 */
using System;

sealed class WallStarter
{
    public int Row { get; set; }

    public int Column { get; set; }

    public int Length(WallStarter to)
    {
        if (Row == to.Row)
        {
            return Math.Abs(to.Column - Column) - 1;
        }
        else if (Column == to.Column)
        {
            return Math.Abs(to.Row - Row) - 1;
        }
        else
        {
            return Math.Abs(to.Row - Row) - 1 + Math.Abs(to.Column - Column);
        }
    }
}
