/*
 * Holds a row and a column in the editor grid, with range rules in the setters. A negative row
 * throws ArgumentOutOfRangeException. A column outside 0 to 11 is replaced by
 * MAX_EDITOR_COLUMN_NUMBER (12) instead of failing. The constructor goes through both setters, so
 * its arguments follow the same rules.
 */
using System;

namespace PRIDERIO.Others
{
    public class EditorPosition
    {
        public EditorPosition(int rowIndex = 0, int columnIndex = 0)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int ColumnIndex
        {
            get { return columnIndex; }
            set
            {
                // Examples: 5 stays 5, while 12, 15 and -1 all become 12.
                if (value < MAX_EDITOR_COLUMN_NUMBER && value >= 0)
                {
                    columnIndex = value;
                }
                else
                {
                    columnIndex = MAX_EDITOR_COLUMN_NUMBER;
                }
            }
        }

        public int RowIndex
        {
            get { return rowIndex; }
            set
            {
                if (value >= 0)
                {
                    rowIndex = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Bad value " + value, "Editor row index is non-negtive");
                }
            }
        }

        private int rowIndex;
        private int columnIndex;
        public const int MAX_EDITOR_COLUMN_NUMBER = 12;
    }
}
