/*
 * Joins a second block of ladder rows in series to the right of an existing row list, at the
 * source block's rightmost column. Connect pads the source with empty rows when the extend block
 * reaches lower. It then copies each extend device and vertical link into the source rows, shifted
 * one column past that connection column. The source list is changed in place and returned, and an
 * empty source returns the extend list itself.
 */
using PRIDERIO.DeviceMap;
using PRIDERIO.Utilities;
using System.Collections.Generic;

namespace PRIDERIO.Connectors
{
    internal class InlineSerialRowListConnector
    {
        private List<RowInfo> sourceRowList;
        private List<RowInfo> extendRowList;

        public InlineSerialRowListConnector(List<RowInfo> sourceRowList, List<RowInfo> extendRowList)
        {
            this.sourceRowList = sourceRowList;
            this.extendRowList = extendRowList;
        }

        public List<RowInfo> Connect()
        {
            if (sourceRowList.IsEmpty())
                return extendRowList;

            var sourceRange = sourceRowList.GetRowListRange();
            var extendRange = extendRowList.GetRowListRange();
            var columnIndexToConnect = sourceRange.Right;
            // Example: a source bottom of 2 and an extend bottom of 4 append two empty rows.
            var numberOfNewRows = extendRange.Bottom - sourceRange.Bottom;

            if (numberOfNewRows > 0)
            {
                addNewRowsToSourceRowLists(numberOfNewRows);
            }

            sourceRowList = connectRowListByVerticalLinks(0, columnIndexToConnect);

            return connectExtendRowList(columnIndexToConnect, 0, extendRange);
        }

        private void addNewRowsToSourceRowLists(int numberOfNewRows)
        {
            sourceRowList.AddRange(createEmptyRowList(numberOfNewRows));

            // Renumbers every row, not only the new ones, so each RowIndex matches its list
            // position.
            for (var i = 0; i < sourceRowList.Count; i++)
            {
                sourceRowList[i].SetRowIndex(i);
            }
        }

        /// <summary>
        /// Each extend row lands on the same source row index. Each extend row above the last one
        /// with a device in column 0 gets a vertical link at the connection column.
        /// </summary>
        private List<RowInfo> connectExtendRowList(int columnIndexToConnect, int rowIndexToConnect, BlockInfo extendRange)
        {
            for (var row = extendRange.Top; row <= extendRange.Bottom; row++)
            {
                int r = rowIndexToConnect + row;
                var rowOfLastDevice = getRowOfLastDeviceAtFirstColumn(extendRowList);
                if (row < rowOfLastDevice)
                {
                    sourceRowList[r].InsertVerticalLink(columnIndexToConnect);
                }
                // Advances by device width, so only each device's left cell is read; widths must
                // be at least 1 for the loop to move.
                for (var col = extendRange.Left; col <= extendRange.Right;)
                {
                    var device = extendRowList[row].DeviceAt(col);
                    var step = device.GetDeviceWidth();
                    var c = columnIndexToConnect + col + 1;
                    if (device.GetDeviceType() != PLCEnums.DeviceType.NONE)
                    {
                        sourceRowList[r].Insert(device, c);
                    }
                    // A link on the device's last cell is carried over: a width-2 device at extend
                    // column 0, joined after column 3, lands at column 4 and its link at column 5.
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

        /// <summary>
        /// Scans from the bottom and returns 0 when no row has a device in column 0.
        /// </summary>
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
        /// If the starting cell is empty, draws vertical links upward in that column. It stops
        /// after a row holding a device there, or when the row above already has a link there.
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

        private static IEnumerable<RowInfo> createEmptyRowList(int numberOfRows)
        {
            var returnRowList = new List<RowInfo>();
            for (int i = 0; i < numberOfRows; i++)
                returnRowList.Add(new RowInfo());
            return returnRowList;
        }
    }
}
