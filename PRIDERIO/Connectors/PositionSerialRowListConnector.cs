/*
 * Joins an extend block of rows in series after a chosen cell of a source row list. Connect
 * searches from the given row downward for a row that can take the block, appending an empty row
 * at the given column when none can. It records the chosen cell in ConnectedPosition and pads the
 * source with enough empty rows for the block's height below that row. It then links the chosen
 * row upward at the connection column and copies the extend devices and links shifted one column
 * right of it. The source list is changed in place and returned.
 */
using PRIDERIO.DeviceMap;
using PRIDERIO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace PRIDERIO.Connectors
{
    internal class PositionSerialRowListConnector
    {
        private CellMapPosition cellMapPosition;
        private List<RowInfo> sourceRowList;
        private List<RowInfo> extendRowList;

        public PositionSerialRowListConnector(List<RowInfo> sourceRowList, List<RowInfo> extendRowList, CellMapPosition cellMapPosition)
        {
            this.sourceRowList = sourceRowList;
            this.extendRowList = extendRowList;
            this.cellMapPosition = new CellMapPosition(cellMapPosition);
        }

        /// <summary>
        /// The cell the extend block was joined after, known once Connect has run.
        /// </summary>
        public CellMapPosition ConnectedPosition { get; private set; }

        public List<RowInfo> Connect()
        {
            var fromRow = cellMapPosition.Row;
            var fromColumn = cellMapPosition.Column;
            // An empty source returns the extend list directly and leaves ConnectedPosition
            // unassigned.
            if (sourceRowList.IsEmpty()) return extendRowList;

            int rowIndexToConnect, columnIndexToConnect;
            if (!findPositionToConnect(fromRow, fromColumn, out rowIndexToConnect, out columnIndexToConnect))
            {
                // The appended row becomes the connection row, joined at the requested column.
                addNewRowsToSourceRowLists(1);
                rowIndexToConnect = sourceRowList.Last().RowIndex;
                columnIndexToConnect = fromColumn;
            }

            ConnectedPosition = new CellMapPosition(rowIndexToConnect, columnIndexToConnect);
            // Ranges are read after the possible new row, so sourceRange.Bottom counts it.
            var sourceRange = sourceRowList.GetRowListRange();
            var extendRange = extendRowList.GetRowListRange();

            int numberOfNewRows;
            if (extendRowListNeedMoreRows(rowIndexToConnect, sourceRange.Bottom, extendRange.Bottom, out numberOfNewRows))
            {
                addNewRowsToSourceRowLists(numberOfNewRows);
            }

            sourceRowList = connectRowListByVerticalLinks(rowIndexToConnect, columnIndexToConnect);

            return connectExtendRowList(columnIndexToConnect, rowIndexToConnect, extendRange);
        }

        private void addNewRowsToSourceRowLists(int numberOfNewRows)
        {
            sourceRowList.AddRange(createEmptyRowList(numberOfNewRows));

            for (var i = 0; i < sourceRowList.Count; i++)
            {
                sourceRowList[i].SetRowIndex(i);
            }
        }

        /// <summary>
        /// Example: joining at row 2 with an extend bottom of 3 needs rows up to 5, so a source
        /// bottom of 4 needs one new row. Zero or a negative result means the source is already
        /// tall enough.
        /// </summary>
        private static bool extendRowListNeedMoreRows(int rowIndexToConnect, int sourceLastRow, int extendLastRow, out int numberOfNewRows)
        {
            numberOfNewRows = extendLastRow + rowIndexToConnect - sourceLastRow;
            return numberOfNewRows > 0;
        }

        /// <summary>
        /// Copies each device one column right of the connection column. Each extend row above the
        /// last one with a device in column 0 gets a link at the connection column.
        /// </summary>
        private List<RowInfo> connectExtendRowList(int columnIndexToConnect, int rowIndexToConnect, BlockInfo extendRange)
        {
            for (var row = extendRange.Top; row <= extendRange.Bottom; row++)
            {
                // Extend row indices are offset by the connection row, so extend row 0 lands on
                // the connection row.
                int r = rowIndexToConnect + row;
                var rowOfLastDevice = getRowOfLastDeviceAtFirstColumn(extendRowList);
                if (row < rowOfLastDevice)
                {
                    sourceRowList[r].InsertVerticalLink(columnIndexToConnect);
                }
                for (var col = extendRange.Left; col <= extendRange.Right;)
                {
                    var device = extendRowList[row].DeviceAt(col);
                    var step = device.GetDeviceWidth();
                    var c = columnIndexToConnect + col + 1;
                    if (device.GetDeviceType() != PLCEnums.DeviceType.NONE)
                    {
                        sourceRowList[r].Insert(device, c);
                    }
                    if (extendRowList[row].VerticalLinkAt(col + step - 1))
                    {
                        var linkColumn = c + step - 1;
                        sourceRowList[r].InsertVerticalLink(linkColumn);
                    }
                    col += step;
                }
            }
            return sourceRowList;
        }

        private static int getRowOfLastDeviceAtFirstColumn(IReadOnlyList<RowInfo> extendRowList)
        {
            for (int idx = extendRowList.Count - 1; idx >= 0; idx--)
            {
                if (extendRowList[idx].DeviceAt(0).GetDeviceType() != PLCEnums.DeviceType.NONE)
                {
                    return idx;
                }
            }
            return 0;
        }

        /// <summary>
        /// If the connection cell is empty, draws vertical links upward in its column, going no
        /// higher than row 0. It stops after a row with a device there, or when the row above
        /// already has a link there.
        /// </summary>
        private List<RowInfo> connectRowListByVerticalLinks(int currentRowIndex, int currentColumnIndex)
        {
            if (sourceRowList[currentRowIndex].DeviceAt(currentColumnIndex).GetDeviceType() != PLCEnums.DeviceType.NONE)
            {
                return sourceRowList;
            }

            for (var above = currentRowIndex - 1; above >= 0; above--)
            {
                sourceRowList[above].InsertVerticalLink(currentColumnIndex);
                if (sourceRowList[above].DeviceAt(currentColumnIndex).GetDeviceType() != PLCEnums.DeviceType.NONE)
                    return sourceRowList;

                if (above > 0 && sourceRowList[above - 1].VerticalLinkAt(currentColumnIndex))
                    return sourceRowList;
            }
            return sourceRowList;
        }

        /// <summary>
        /// Returns the first row from fromRowIndex down that findColumnToConnect accepts; both
        /// outputs are -1 when no row does.
        /// </summary>
        private bool findPositionToConnect(int fromRowIndex, int fromColumnIndex, out int rowIndexToConnect, out int columnIndexToConnect)
        {
            for (var idx = fromRowIndex; idx < sourceRowList.Count; idx++)
            {
                if (findColumnToConnect(idx, fromColumnIndex, out columnIndexToConnect))
                {
                    rowIndexToConnect = idx;
                    return true;
                }
            }
            rowIndexToConnect = -1;
            columnIndexToConnect = -1;
            return false;
        }

        /// <summary>
        /// A row is rejected when its MAX_COLUMN_INDEX cell, or the cell just right of
        /// fromColumnIndex, holds a device.
        /// </summary>
        private bool findColumnToConnect(int rowIdx, int fromColumnIndex, out int columnIndex)
        {
            columnIndex = -1;

            if (sourceRowList[rowIdx].DeviceAt(CellMapPosition.MAX_COLUMN_INDEX).GetDeviceType() != PLCEnums.DeviceType.NONE)
                return false;

            if (sourceRowList[rowIdx].DeviceAt(fromColumnIndex + 1).GetDeviceType() != PLCEnums.DeviceType.NONE)
                return false;

            // Scans right to left from NUMBER_OF_COLUMN - 2 and returns the rightmost occupied
            // column not left of fromColumnIndex, falling back to fromColumnIndex itself. For
            // example, from column 2 with devices at 2 and 5 and column 3 empty, it returns 5. It
            // returns false only when fromColumnIndex is greater than NUMBER_OF_COLUMN - 2.
            for (var idx = RowInfo.NUMBER_OF_COLUMN - 2; idx >= fromColumnIndex; idx--)
            {
                var currentDeviceType = sourceRowList[rowIdx].DeviceAt(idx).GetDeviceType();
                if (currentDeviceType != PLCEnums.DeviceType.NONE || (currentDeviceType == PLCEnums.DeviceType.NONE && idx == fromColumnIndex))
                {
                    columnIndex = idx;
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<RowInfo> createEmptyRowList(int numberOfRows)
        {
            var returnRowList = new List<RowInfo>();
            for (int i = 0; i < numberOfRows; i++)
                returnRowList.Add(new RowInfo());
            return returnRowList;
        }
    }
}
