/*
 * Describes a rectangular cell block by two corner positions given in any order. BlockInfo holds a
 * block's four edges as plain fields.
 */
using System;

namespace PRIDERIO.DeviceMap
{
    /// <summary>
    /// This class represents a CellMapBlock.
    /// </summary>
    public class BlockRange
    {
        /// <summary>
        /// The corners are stored as the caller's own objects, so UpdateRange changes the
        /// CellMapPosition instances passed to the constructor.
        /// </summary>
        private CellMapPosition _from_position;
        private CellMapPosition _to_position;

        public BlockRange(
            CellMapPosition fromPosition, CellMapPosition toPosition)
        {
            _from_position = fromPosition;
            _to_position = toPosition;
        }

        /// <summary>
        /// Min and max let the corners come in any order. From (5,2) to (1,7) gives top 1, bottom
        /// 5, left 2 and right 7.
        /// </summary>
        public int GetTop()
        {
            return Math.Min(_from_position.Row, _to_position.Row);
        }

        public int GetBottom()
        {
            return Math.Max(_from_position.Row, _to_position.Row);
        }

        public int GetLeft()
        {
            return Math.Min(_from_position.Column, _to_position.Column);
        }

        public int GetRight()
        {
            return Math.Max(_from_position.Column, _to_position.Column);
        }

        public void UpdateRange(
            int fromRow = 0, int toRow = 0,
            int fromColumn = 0, int toColumn = 0)
        {
            // These setters go through CellMapPosition, which turns a column outside 0 to
            // MAX_COLUMN_INDEX into MAX_COLUMN_INDEX and throws on a negative row.
            _from_position.Row = fromRow;
            _from_position.Column = fromColumn;
            _to_position.Row = toRow;
            _to_position.Column = toColumn;
        }

        public int NumberOfRows
        {
            // Both edge rows are counted, so rows 1 to 5 give 5.
            get { return GetBottom() - GetTop() + 1; }
        }

        public int NumberOfColumns
        {
            get { return GetRight() - GetLeft() + 1; }
        }
    }

    //
    // This class defines the bounary of a cell block.
    //
    public class BlockInfo
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public BlockInfo()
        {
        }

        /// <summary>
        /// The four edges are copied as values, so later edits to one object do not change the
        /// other.
        /// </summary>
        public BlockInfo(BlockInfo blockInfo)
        {
            Left = blockInfo.Left;
            Right = blockInfo.Right;
            Top = blockInfo.Top;
            Bottom = blockInfo.Bottom;
        }
    }
}
