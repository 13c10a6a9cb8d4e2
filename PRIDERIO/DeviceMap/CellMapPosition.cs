using System;

namespace PRIDERIO.DeviceMap
{
    /// <summary>
    /// Represents the row, column value of a cell map position.
    /// </summary>
    [Serializable]
    public class CellMapPosition
    {
        /// <summary>
        /// Columns run 0 to 9, matching the ten columns saved for each row.
        /// </summary>
        public static readonly int MAX_COLUMN_INDEX = 9;
        private int _column, _row;
        /// <summary>
        /// Gets or sets the column index of a cell map position.
        /// A value larger than MAX_COLUMN_INDEX or less than 0 is
        /// replaced by MAX_COLUMN_INDEX.
        /// </summary>
        public int Column
        {
            get { return _column; }
            set
            {
                // Out-of-range values, negatives included, become 9, so a position never holds an
                // invalid column; -1 turns into the last column, not 0.
                if (0 <= value && value <= MAX_COLUMN_INDEX)
                {
                    _column = value;
                }
                else
                {
                    _column = MAX_COLUMN_INDEX;
                }
            }
        }
        /// <summary>
        /// Gets or sets the row index of a cell map position.
        /// 
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// value is less than 0.
        /// </exception>
        public int Row
        {
            get { return _row; }
            set
            {
                if (value >= 0)
                {
                    _row = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(
                        string.Format("Row {0}", value),
                        "Cell map row index is non-negtive");
                }
            }
        }
        public CellMapPosition()
        {
        }

        public CellMapPosition(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public CellMapPosition(CellMapPosition position)
        {
            Row = position.Row;
            Column = position.Column;
        }
        /// <summary>
        /// Determine if two cell map positions are equal. They are equal if 
        /// the row and column are all equal.
        /// </summary>
        /// <param name="other">Other cell map position to be
        /// determined.</param>
        /// <returns>True if they are equal, otherwise False.</returns>
        public bool Equals(CellMapPosition other)
        {
            // Overloads Equals but does not override object.Equals or GetHashCode, so collections
            // and == still compare references; a null argument throws.
            return Row == other.Row && Column == other.Column;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", _row, _column);
        }
    }
}
