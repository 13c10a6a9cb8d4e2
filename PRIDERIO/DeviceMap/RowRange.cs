/*
 * Holds an ordered, non-negative row span, and defines an exception for device arrangements.
 */
using System;

namespace PRIDERIO.DeviceMap
{
    public class RowRange
    {
        public int Top { get; private set; }
        public int Bottom { get; private set; }
        public RowRange(int fromRow, int toRow)
        {
            Update(fromRow, toRow);
        }
        public void Update(int fromRow, int toRow)
        {
            // Negative rows are clamped to 0 before ordering. (-3, 4) gives Top 0 and Bottom 4,
            // and (6, 2) gives Top 2 and Bottom 6.
            int row1 = (fromRow < 0) ? 0 : fromRow;
            int row2 = (toRow < 0) ? 0 : toRow;
            Top = Math.Min(row1, row2);
            Bottom = Math.Max(row1, row2);
        }
    }

    [Serializable]
    public class InvalidDeviceArrangementException : Exception
    {
        public InvalidDeviceArrangementException(string message) : base(message)
        {
        }

        public InvalidDeviceArrangementException()
        {
        }
    }
}
