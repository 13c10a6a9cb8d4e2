/*
 * Places an output device on a row list at a given cell. It picks the first row at or below the
 * position's row whose cell at MAX_COLUMN_INDEX is empty, or appends a new row at the bottom when
 * none is. Before the device is inserted one column right of the position, vertical links are
 * drawn upward from the chosen row at the position column, never above the position's row. The row
 * list is modified in place and returned.
 */
using PRIDERIO.DeviceMap;
using System.Collections.Generic;
using System.Linq;

namespace PRIDERIO.Connectors
{
    internal class OutputConnector
    {
        private DeviceInfo outputDevice;
        private CellMapPosition cellMapPosition;
        private List<RowInfo> sourceRowList;

        public OutputConnector(List<RowInfo> sourceRowList, DeviceInfo outputDevice, CellMapPosition cellMapPosition)
        {
            this.sourceRowList = sourceRowList;
            this.outputDevice = new DeviceInfo(outputDevice);
            this.cellMapPosition = new CellMapPosition(cellMapPosition);
        }

        public List<RowInfo> Connect()
        {
            var returnRowList = sourceRowList;
            int rowIndex = cellMapPosition.Row;
            int columnIndex = cellMapPosition.Column;

            // A negative result means every row from the position's row down is occupied at
            // MAX_COLUMN_INDEX, or that the row lies past the end of the list.
            var outputRowIndex = findRowForOutput(returnRowList, rowIndex);
            if (outputRowIndex < 0)
            {
                return insertOutputToRowListOutOfRange(returnRowList, rowIndex, columnIndex);
            }
            else
            {
                return insertOutputToRowListInRange(returnRowList, rowIndex, columnIndex, outputRowIndex);
            }
        }

        private List<RowInfo> insertOutputToRowListOutOfRange(List<RowInfo> returnRowList, int rowIndex, int columnIndex)
        {
            // The appended row is numbered with its list index so RowIndex stays in step with its
            // position.
            returnRowList.Add(new RowInfo());
            returnRowList.Last().SetRowIndex(returnRowList.Count - 1);
            int c = returnRowList.Count - 1;
            returnRowList = connectRowListByVerticalLinks(returnRowList, c, rowIndex, columnIndex);
            returnRowList.Last().Insert(outputDevice, columnIndex + 1);

            return returnRowList;
        }

        /// <summary>
        /// Draws links from the row above currentRowIndex up to topRowIndex, and an occupied
        /// starting cell draws none. It stops early after a row holding a device at that column, or
        /// when the row above it already has a link there. Example: going from row 5 up to row 2
        /// with empty cells, rows 4, 3 and 2 get links.
        /// </summary>
        private static List<RowInfo> connectRowListByVerticalLinks(List<RowInfo> returnRowList, int currentRowIndex, int topRowIndex, int currentColumnIndex)
        {
            if (returnRowList[currentRowIndex].DeviceAt(currentColumnIndex).GetDeviceType() != PLCEnums.DeviceType.NONE)
            {
                return returnRowList;
            }

            for (var above = currentRowIndex - 1; above >= topRowIndex; above--)
            {
                returnRowList[above].InsertVerticalLink(currentColumnIndex);
                if (returnRowList[above].DeviceAt(currentColumnIndex).GetDeviceType() != PLCEnums.DeviceType.NONE)
                    return returnRowList;

                if (above > 0 && returnRowList[above - 1].VerticalLinkAt(currentColumnIndex))
                    return returnRowList;
            }
            return returnRowList;
        }

        private List<RowInfo> insertOutputToRowListInRange(List<RowInfo> returnRowList, int rowIndex, int columnIndex, int outputRowIndex)
        {
            returnRowList = connectRowListByVerticalLinks(returnRowList, outputRowIndex, rowIndex, columnIndex);
            returnRowList[outputRowIndex].Insert(outputDevice, columnIndex + 1);
            return returnRowList;
        }

        private int findRowForOutput(IReadOnlyList<RowInfo> returnRowList, int rowIndex)
        {
            for (var idx = rowIndex; idx < sourceRowList.Count; idx++)
            {
                if (returnRowList[idx].DeviceAt(CellMapPosition.MAX_COLUMN_INDEX).GetDeviceType() == PLCEnums.DeviceType.NONE)
                    return idx;
            }
            return -1;
        }
    }
}
