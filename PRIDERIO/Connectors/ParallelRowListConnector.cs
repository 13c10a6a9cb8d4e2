/*
 * Stacks a second row list beneath an existing one as a parallel branch. Both ranges are measured
 * before the lists are merged; then the extend rows are appended and every row is renumbered. A
 * vertical link down the rightmost column of either block joins the source rows. Horizontal links
 * fill the empty cells of the source's top row and of the first row after the source's bottom, so
 * both branches reach that column.
 */
using PRIDERIO.DeviceMap;
using PRIDERIO.Utilities;
using System;
using System.Collections.Generic;

namespace PRIDERIO.Connectors
{
    internal class ParallelRowListConnector
    {
        private List<RowInfo> sourceRowList;
        private List<RowInfo> extendRowList;

        public ParallelRowListConnector(List<RowInfo> sourceRowList, List<RowInfo> extendRowList)
        {
            this.sourceRowList = sourceRowList;
            this.extendRowList = extendRowList;
        }

        public List<RowInfo> Connect()
        {
            if (sourceRowList.IsEmpty())
                return extendRowList;

            var sourceListRange = sourceRowList.GetRowListRange();
            var extendListRange = extendRowList.GetRowListRange();

            sourceRowList.AddRange(extendRowList); // Combine two row lists together
            for (int rowIdx = 0; rowIdx < sourceRowList.Count; rowIdx++) // Resort row index for right result
                sourceRowList[rowIdx].SetRowIndex(rowIdx);

            // Example: a source right of 3 and an extend right of 5 put the joining links at
            // column 5, and the filled rows run over columns 0 to 5.
            int mostRightColumnIndex = Math.Max(sourceListRange.Right, extendListRange.Right);

            for (var rowIdx = 0; rowIdx <= sourceListRange.Bottom; rowIdx++) // Insert vertical link for sourceRowList
                insertVerticalLinkAt(mostRightColumnIndex, rowIdx);

            for (int colIdx = 0; colIdx <= mostRightColumnIndex; colIdx++) // Insert horizontal link for top of sourceRowList
                if (sourceRowList[sourceListRange.Top].DeviceAt(colIdx).GetDeviceType() == PLCEnums.DeviceType.NONE)
                    insertHorizontalLinkAt(sourceListRange.Top, colIdx);

            // Row Bottom + 1 is the first extend row when the source's bottom row is also its last
            // row.
            for (int colIdx = 0; colIdx <= mostRightColumnIndex; colIdx++) // Insert horizontal link for bottom of extendRowList
                if (sourceRowList[sourceListRange.Bottom + 1].DeviceAt(colIdx).GetDeviceType() == PLCEnums.DeviceType.NONE)
                    insertHorizontalLinkAt(sourceListRange.Bottom + 1, colIdx);

            return sourceRowList;
        }

        private void insertHorizontalLinkAt(int rowIdx, int colIdx)
        {
            sourceRowList[rowIdx].Insert(DeviceInfo.CreateHorizontalLink(rowIdx, colIdx), colIdx);
        }

        private void insertVerticalLinkAt(int mostRightColumnIndex, int rowIdx)
        {
            sourceRowList[rowIdx].InsertVerticalLink(mostRightColumnIndex);
        }

    }
}
