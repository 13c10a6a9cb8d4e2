using System;
using System.Collections.Generic;

namespace PRIDERIO.DeviceMap
{
    /// <summary>
    /// This class represents a ladder object holding all the cell map
    /// information. It provides interface for inserting, deleting, 
    /// rearranging a device. Its functions is defined as high level. 
    /// It is also able to get the cell map information of device, 
    /// comment or vertical links.
    /// 
    /// Typical usage:
    /// CellMap cellMap = new CellMap();
    /// CellMapPosition position = ...;
    /// DeviceInfo device = new DeviceInfo( "LD X0" );
    /// cellMap.Insert( device, position );
    /// DeviceInfo deletedDevice = cellMap.DeleteDevice( position );
    /// DeviceInfo readDevice = cellMap.DeviceAt( position );
    /// bool hasVerticalLink = cellMap.VerticalLinkAt( position );
    /// </summary>
    [Serializable]
    public class CellMap
    {
        #region Event handling
        /// <summary>
        /// Defines the cell map changed event according to the location
        /// of the changed cell.
        /// </summary>
        public class DeviceChangedEventArgs : EventArgs
        {
            public readonly int Row;
            public readonly int Column;
            public DeviceChangedEventArgs(int row, int col)
            {
                Row = row;
                Column = col;
            }
        }
        /// <summary>
        ///  Will be triggered when the state of the cell map changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<DeviceChangedEventArgs> CellMapChanged;
        /// <summary>
        /// Action which occurs the device changed event.
        /// </summary>
        /// <param name="row"> the row of changed cell</param>
        /// <param name="col"> the column of changed cell</param>
        private void on_cell_map_changed(int row = 0, int col = 0)
        {
            // Copying the handler to a local first is not done here, so a handler removed on
            // another thread between the check and the call can still cause trouble.
            if (CellMapChanged != null)
            {
                CellMapChanged(this, new DeviceChangedEventArgs(row, col));
            }
        }
        #endregion Event handling
        public int NumberOfRows
        {
            get { return _row_list.Count; }
        }
        /// <summary>
        /// An empty map also reports 0, the same as a map with one row; use NumberOfRows to tell
        /// them apart.
        /// </summary>
        public int LastRow
        {
            get { return Math.Max(_row_list.Count - 1, 0); }
        }
        public int LastColumn
        {
            get { return RowInfo.NUMBER_OF_COLUMN - 1; }
        }
        private readonly List<RowInfo> _row_list = new List<RowInfo>();
        public CellMap()
        {
            Clear();
        }
        /// <summary>
        /// Rows are numbered 0 to numberOfRows - 1 when they are built, so no reindexing is needed.
        /// </summary>
        public CellMap(int numberOfRows)
        {
            Clear();
            for (int i = 0; i < numberOfRows; i++)
            {
                _row_list.Insert(i, new RowInfo(i));
            }
        }
        /// <summary>
        /// Raises CellMapChanged with (0, 0) to show the whole map changed.
        /// </summary>
        public void Clear()
        {
            _row_list.Clear();
            on_cell_map_changed();

        }
        /// <summary>
        /// Gives true for a map with no rows.
        /// </summary>
        public bool IsEmpty()
        {
            return _row_list.TrueForAll(row => { return row.IsEmpty(); });
        }
        /// <summary>
        /// The target row is created if needed by validate_row, so inserting past the end grows the
        /// map.
        /// </summary>
        public List<DeviceInfo> Insert(
            DeviceInfo device, CellMapPosition position)
        {
            validate_argument(device, "device");
            validate_position_argument(position);
            int row = position.Row;
            validate_row(row);
            int col = position.Column;
            // A comment row accepts only the null device; anything else throws.
            if (RowAt(row).IsComment() && !device.IsNull())
                throw new Exception(
                    string.Format("Insert device in a comment row. Row: {0}",
                    row));
            List<DeviceInfo> insertedDevs = _row_list[row].Insert(device, col);
            // The event is raised only when every device the row returns is non-null, so clearing
            // a cell with a null device raises nothing.
            if (valid_device_list(insertedDevs))
            {
                on_cell_map_changed(row, col);
            }
            return insertedDevs;
        }
        private static bool valid_device_list(List<DeviceInfo> insertedDevs)
        {
            if (insertedDevs == null) return false;
            if (insertedDevs.Count <= 0) return false;
            return insertedDevs.TrueForAll(
                dev => { return !dev.IsNull(); });
        }
        private static void validate_argument(object position, string argName)
        {
            if (position == null)
            {
                throw new ArgumentNullException(
                    argName, "Null " + argName);
            }
        }
        /// <summary>
        /// Grows the map if the row is past the end. If a row below exists, the device there must
        /// end exactly at this column, or the link is refused.
        /// </summary>
        public void InsertVerticalLink(CellMapPosition position)
        {
            validate_position_argument(position);
            int row = position.Row;
            validate_row(position.Row);
            int col = position.Column;
            // On the last row there is nothing below to check, so the link is always accepted.
            if (row < LastRow)
            {
                DeviceInfo devNextRowSameColumn = device_at(row + 1, col);
                if (devNextRowSameColumn.GetLastColumn() != col)
                {
                    throw new Exception(
                        string.Format("Cannot insert vertical link at {0}",
                        position));
                }
            }
            _row_list[row].InsertVerticalLink(col);
        }
        /// <summary>
        /// Does no row check, so a row past the end throws from the list. The device returned is
        /// built new to describe the removed link.
        /// </summary>
        public DeviceInfo DeleteVerticalLink(CellMapPosition position)
        {
            validate_position_argument(position);
            _row_list[position.Row].DeleteVerticalLink(position.Column);
            return DeviceInfo.CreateVerticalLink(
                position.Row, position.Column);
        }
        /// <summary>
        /// Reading past the last row grows the map, since validate_row adds the missing rows.
        /// </summary>
        public DeviceInfo DeviceAt(CellMapPosition position)
        {
            validate_position_argument(position);
            validate_row(position.Row);
            return device_at(position.Row, position.Column);
        }
        private DeviceInfo device_at(int row, int col)
        {
            return _row_list[row].DeviceAt(col);
        }
        public bool VerticalLinkAt(CellMapPosition position)
        {
            validate_position_argument(position);
            validate_row(position.Row);
            return _row_list[position.Row].VerticalLinkAt(position.Column);
        }

        /// <summary>
        /// No range check on the row; only a non-null removed device raises the change event.
        /// </summary>
        public DeviceInfo DeleteDevice(CellMapPosition position)
        {
            validate_position_argument(position);
            DeviceInfo deletedDevice =
                _row_list[position.Row].DeleteDevice(position.Column);
            if (!deletedDevice.IsNull())
            {
                on_cell_map_changed(position.Row, position.Column);
            }
            return deletedDevice;
        }
        /// <summary>
        /// The comment is set only if it is not blank and the row is empty or already a comment;
        /// otherwise the call is ignored.
        /// </summary>
        public void InsertComment(string comment, int row)
        {
            validate_row(row);
            if (valid_comment(comment) && available_for_comment(row))
            {
                _row_list[row].Comment = comment;
            }
        }
        private static bool valid_comment(string comment)
        {
            return !string.IsNullOrWhiteSpace(comment);
        }
        private bool available_for_comment(int row)
        {
            return _row_list[row].IsComment() || _row_list[row].IsEmpty();
        }
        public void ClearComment(int row)
        {
            _row_list[row].Comment = String.Empty;
        }
        /// <summary>
        /// Blank labels and comment rows are ignored, so a row never has both a comment and a left
        /// label.
        /// </summary>
        public void InsertLeftLabel(string label, int row)
        {
            validate_row(row);
            if (string.IsNullOrWhiteSpace(label)) return;
            if (_row_list[row].IsComment()) return;
            _row_list[row].LeftLabel = label;
        }
        public void ClearLeftLabel(int row)
        {
            _row_list[row].LeftLabel = string.Empty;
        }
        /// <summary>
        /// Returns a copy of the row; changes to it never reach the map.
        /// </summary>
        public RowInfo RowAt(int row)
        {
            validate_row(row);
            return new RowInfo(_row_list[row]);
        }
        /// <summary>
        /// Insert the specified number rows at the specified index.
        /// </summary>
        /// <param name="row">The index to insert rows. If the specified index
        /// is negative, it will insert the rows at the first row; If 
        /// the row is larger than the last row, it will insert the rows at
        /// the last row.</param>
        /// <param name="numberOfRows">Number of rows to insert.</param>
        public void InsertNewRows(int row, int numberOfRows)
        {
            // E.g. with rows 0 to 4 a row of 9 inserts at 5, the end; a negative row inserts at 0.
            int insertedRow = row;
            if (row < 0)
            {
                insertedRow = 0;
            }
            else if ( row > LastRow )
            {
                insertedRow = NumberOfRows;
            }
            // Each insert goes in at the same index, pushing the ones before it down; the indices
            // are then renumbered once.
            for (int i = 0; i < numberOfRows; i++)
            {
                _row_list.Insert(insertedRow, new RowInfo());
            }
            update_row_indices();
        }
        /// <summary>
        /// Validates the row index to avoid index out of bounds exception.
        /// </summary>
        /// <param name="row">The zero-based index of a ladder row.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Row is nagative.
        /// </exception>
        private void validate_row(int row)
        {
            if (row < 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("Row {0}", row),
                    "Row index is non-negative");
            }
            if (row >= NumberOfRows)
            {
                // Adds the rows up to this one. E.g. rows 0 to 4 and row 6 add 2 rows (5, 6); an
                // empty map and row 0 add 1.
                InsertNewRows(NumberOfRows, row - NumberOfRows + 1);
            }
        }
        /// <summary>
        /// Get the next below row where no up vertical links in
        /// the row. This is used for collecting vertical link calculation.
        /// </summary>
        /// <param name="fromRow">Starting row for searching the next below row.
        /// </param>
        public int GetNextBelowRowWithoutUpVerticalLink(int fromRow)
        {
            // Returns the row after the first row from fromRow on that has no vertical links; if
            // none is found, or that row is the last, returns the last row (-1 for an empty map).
            for (int rowIndex = fromRow; rowIndex < NumberOfRows; rowIndex++)
            {
                if (RowAt(rowIndex).NoVerticalLinks())
                {
                    if (rowIndex + 1 < NumberOfRows)
                    {
                        return rowIndex + 1;
                    }
                }
            }
            return NumberOfRows - 1;
        }
        /// <summary>
        /// Get the next above row where no up vertical links in
        /// the row. This is used for collecting vertical link calculation.
        /// </summary>
        /// <param name="fromRow">Starting row for searching the next above row.
        /// </param>
        public int GetNextAboveRowWithoutUpVerticalLink(int fromRow)
        {
            // Looks upward for the first row above without vertical links and returns the row just
            // below it; returns 0 when the search reaches the top.
            for (int rowIndex = fromRow; rowIndex > 0; rowIndex--)
            {
                if (RowAt(rowIndex - 1).NoVerticalLinks())
                {
                    return rowIndex;
                }
            }
            return 0;
        }
        /// <summary>
        /// Removes the row from the cell map.
        /// </summary>
        /// <param name="row">The zero base row number.</param>
        public void RemoveRow(int row)
        {
            // validate_row may add rows before removing, so an index past the end grows the map
            // and then removes one of the new rows.
            validate_row(row);
            _row_list.RemoveAt(row);
            update_row_indices();
        }
        /// <summary>
        /// Removes the specifed number of rows starting from the
        /// given row index.
        /// </summary>
        /// <param name="row">Starting row index for removing rows.</param>
        /// <param name="numberOfDeleteRows">Number of rows to remove.</param>
        public void RemoveRows(int row, int numberOfDeleteRows)
        {
            // No clamping: a range past the end throws ArgumentOutOfRangeException from the list.
            _row_list.RemoveRange(row, numberOfDeleteRows);
            update_row_indices();
        }
        /// <summary>
        /// Updates the row index for each row in the cell map. The row
        /// index for each row must be striclty increased by one.
        /// </summary>
        private void update_row_indices()
        {
            for (int i = 0; i < _row_list.Count; i++)
            {
                _row_list[i].SetRowIndex(i);
            }
        }
        /// <summary>
        /// Returns 0 both when row 0 is the only non-empty row and when every row is empty.
        /// </summary>
        public int GetLastNotEmptyRow()
        {
            for (int row = LastRow; row >= 0; row--)
            {
                if (!RowAt(row).IsEmpty())
                {
                    return row;
                }
            }
            return 0;
        }
        /// <summary>
        /// Determines the row in which an 'END' program instruction
        /// is to be placed after the last non-empty row.<br />
        /// The word 'Last' in this area always indicates the last empty rows
        /// instead of the row in which there is a 'END' insruction
        /// because the end row does not belong to ladder program.
        /// </summary>
        /// <returns>
        /// if there is an END instruction in the last non-empty row,
        /// return -1;<br />
        /// else return a row index for the end instruction.
        /// </returns>
        public int AddLastRowEndProgram()
        {
            // With an all-empty map this looks at row 0 and gives 1, leaving row 0 empty above the
            // END row.
            int lastNotEmptyRow = GetLastNotEmptyRow();
            if (RowAt(lastNotEmptyRow).IsEndProgramRow())
            {
                return -1;
            }
            else
            {
                // get the row index to insert the END instruction.
                return lastNotEmptyRow + 1;
            }
        }
        /// <summary>
        /// Maintains a specified number of last empty rows in the ladder
        /// object cell map. if the number of last empty rows is larger than
        /// the specified number, delete the difference rows; otherwise add
        /// the difference rows.
        /// </summary>
        /// <param name="maxNumberOfLastEmptyRows">
        /// The number of last empty rows to be maintained.
        /// </param>
        public void MaintainLastEmptyRows(int maxNumberOfLastEmptyRows)
        {
            int lastNotEmptyRow = GetLastNotEmptyRow();
            // E.g. LastRow 9 with the last content on row 6 gives 3 trailing empty rows; with a
            // max of 1, rows 7 and 8 are removed.
            int numberOfLastEmptyRows = LastRow - lastNotEmptyRow;
            if (numberOfLastEmptyRows > maxNumberOfLastEmptyRows)
            {
                int diff = numberOfLastEmptyRows - maxNumberOfLastEmptyRows;
                RemoveRows(lastNotEmptyRow + 1, diff);
            }
            else
            {
                // When the count already matches, diff is 0 and nothing is added beyond the
                // reindex.
                int diff = maxNumberOfLastEmptyRows - numberOfLastEmptyRows;
                InsertNewRows(lastNotEmptyRow + 1, diff);
            }
        }
        public void UpdateDeviceState(CellMapPosition position,
            bool value)
        {
            validate_position_argument(position);
            // No range check on the row; a row past the end throws from the list.
            _row_list[position.Row].UpdateDeviceState(position.Column, value);
        }
        private static void validate_position_argument(CellMapPosition position)
        {
            validate_argument(position, "position");
        }
        /// <summary>
        /// Clears all event handlers.
        /// </summary>
        public void ClearAllEventHandlers()
        {
            // Removes every subscriber, including ones added by other objects.
            CellMapChanged = null;
        }
        /// <summary>
        /// Forces CellMap to perform refresh.
        /// </summary>
        public void Refresh()
        {
            on_cell_map_changed();
        }
    }
}
