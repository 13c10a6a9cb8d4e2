/*
 * Tracks which window of rows is visible when NumberOfAllRows rows are shown NumberOfDisplayRows
 * at a time. FirstDisplayRow is the only position state, and LastDisplayRow is derived from it.
 * Each scrolling method moves FirstDisplayRow and clamps it to the valid range. The public setters
 * throw on negative counts or out-of-range indexes.
 */
namespace PRIDERIO.DeviceMap
{
    public class DisplayRange
    {
        public DisplayRange(int numberOfDisplayRows, int numberOfAllRows)
        {
            NumberOfDisplayRows = numberOfDisplayRows;
            NumberOfAllRows = numberOfAllRows;

            // Validation checks against NumberOfAllRows, so constructing with zero total rows
            // throws here.
            SetFirstDisplayRow(0);
        }

        public int NumberOfDisplayRows
        {
            get { return _display_row_num; }
            set { 
                validate_non_negative(value); 
                _display_row_num = value; 
            }
        }

        private void validate_non_negative(int value)
        {
            if (value < 0)
                throw new System.Exception(string.Format("Negative number of rows '{0}'", value));
        }

        public int NumberOfAllRows
        {
            get { return _all_row_num; }
            set { 
                validate_non_negative(value); 
                _all_row_num = value; 
            }
        }

        public int FirstDisplayRow { get; private set; }

        public void SetFirstDisplayRow(int row)
        {
            validate_row_index(row);
            FirstDisplayRow = row;
        }

        public int LastDisplayRow
        {
            // Clamped to the final row; e.g. with 10 rows, 4 shown and first row 8, the result is
            // min(11, 9) = 9.
            get { return System.Math.Min(FirstDisplayRow + NumberOfDisplayRows - 1, end_row()); }
        }

        public void SetLastDisplayRow(int row)
        {
            validate_row_index(row);

            // Puts row at the bottom of the window: with 4 shown, row 9 gives first row 6, and row
            // 2 gives -1, clamped to 0.
            int dispRow = row - NumberOfDisplayRows + 1;
            FirstDisplayRow = System.Math.Max(0, dispRow);
        }

        private void validate_row_index(int row)
        {
            if (row < 0)
                throw new System.Exception(string.Format("Negative row index '{0}'", row));
            if (row >= NumberOfAllRows)
                throw new System.Exception(string.Format("Row index out of range '{0}'", row));
        }

        public void Down()
        {
            int dispRow = FirstDisplayRow + 1;
            // Can scroll until only the final row is at the top, unlike End, which keeps the
            // window full.
            FirstDisplayRow = System.Math.Min(dispRow, end_row());
        }

        private int end_row()
        {
            return NumberOfAllRows - 1;
        }

        public void Up()
        {
            int dispRow = FirstDisplayRow - 1;
            FirstDisplayRow = System.Math.Max(0, dispRow);
        }

        public void Home()
        {
            FirstDisplayRow = 0;
        }

        public void End()
        {
            SetLastDisplayRow(end_row());
        }

        public void PageUp()
        {
            int dispRow = FirstDisplayRow - NumberOfDisplayRows;
            FirstDisplayRow = System.Math.Max(0, dispRow);
        }

        public void PageDown()
        {
            // Moves the window down one page by its bottom edge: with 10 rows, 4 shown and first
            // row 0, last is 3, the target is 7, and the first row becomes 4.
            int dispRow = LastDisplayRow + NumberOfDisplayRows;
            SetLastDisplayRow(System.Math.Min(end_row(), dispRow));
        }
        
        private int _display_row_num;
        private int _all_row_num;
    }
}
