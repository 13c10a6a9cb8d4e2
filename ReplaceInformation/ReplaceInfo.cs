/*
 * Records one device position and the operand indices chosen for replacement there. Row and column
 * are read through the stored position on each access, and the index list is kept by reference.
 */
using PRIDERIO.DeviceMap;
using System.Collections.Generic;

namespace ReplaceInformation
{
    public class ReplaceInfo
    {
        CellMapPosition _position;
        public ReplaceInfo(CellMapPosition cellMapPosition, List<int> replaceOperandIndices)
        {
            _position = cellMapPosition;
            ReplaceOperandIndices = replaceOperandIndices;
        }

        public int RowIndex { get { return _position.Row; } }
        public int ColumnIndex { get { return _position.Column; } }
        public List<int> ReplaceOperandIndices { get; private set; }
    }
}
