/*
 * Converts a CellMap and its operands into plain lists that can be saved, and rebuilds them. The
 * constructor stores each row as a SaveRowInfo and each operand as a SaveOperand. GetCellMap
 * replays each saved row into a fresh CellMap through its public insert methods. GetOperands
 * rebuilds the operands and skips those of Unknown type.
 */
namespace PRIDERIO.OpenSave
{
    using PRIDERIO.DeviceMap;
    using PRIDERIO.Operands;
    using ZALVOVAN;
    using PLCEnums;
    using System.Collections.Generic;

    /// <summary>
    /// Represents ladder editor object for the purpose of saving
    /// and restoring. It is typically serialized to disk for saving
    /// current ladder editor objects.
    /// </summary>
    internal class SaveLadderObject
    {
        /// <summary>
        /// Gets or sets the object tag.
        /// </summary>
        public object Tag;
        public List<SaveRowInfo> SaveCellMap = new List<SaveRowInfo>();
        public List<SaveOperand> Operands = new List<SaveOperand>();
        /// <summary>
        /// This is the working map that the two row helpers write into. GetCellMap replaces it
        /// before using the helpers.
        /// </summary>
        private CellMap _cell_map = new CellMap();
        public SaveLadderObject()
        {
        }

        public SaveLadderObject(CellMap cellMap,
            IEnumerable<Operand> operands)
        {
            for (int i = 0; i < cellMap.NumberOfRows; i++)
            {
                // RowAt returns a new RowInfo built from the row, and that is what gets converted
                // here.
                SaveCellMap.Add(new SaveRowInfo(cellMap.RowAt(i)));
            }
            foreach (Operand op in operands)
            {
                Operands.Add(new SaveOperand(op));
            }
        }

        public CellMap GetCellMap()
        {
            // Creating one row for each saved row up front keeps the map's row indices equal to
            // the list indices used below.
            _cell_map = new CellMap(SaveCellMap.Count);
            for (int i = 0; i < SaveCellMap.Count; i++)
            {
                SaveRowInfo saveRow = SaveCellMap[i];
                if (saveRow.Comment.IsNotNullOrWhite())
                {
                    // A comment row restores no label, links or devices, so the rest of the loop
                    // body is skipped for it.
                    _cell_map.InsertComment(saveRow.Comment, i);
                    continue;
                }
                if (saveRow.LeftLabel.IsNotNullOrWhite())
                {
                    _cell_map.InsertLeftLabel(saveRow.LeftLabel, i);
                }
                get_vertical_downward_links(i);
                get_devices_in_row(i);
            }
            return _cell_map;
        }

        private void get_vertical_downward_links(int row)
        {
            SaveRowInfo saveRow = SaveCellMap[row];
            // Only the first NUMBER_OF_COLUMN - 1 link slots are read, so a link stored for the
            // last column is not restored.
            for (int i = 0; i < RowInfo.NUMBER_OF_COLUMN - 1; i++)
            {
                if (saveRow.VerticalLinks[i])
                {
                    _cell_map.InsertVerticalLink(new CellMapPosition(row, i));
                }
            }
        }

        private void get_devices_in_row(int row)
        {
            SaveRowInfo saveRow = SaveCellMap[row];
            int col = 0;
            while (col < RowInfo.NUMBER_OF_COLUMN)
            {
                // Col advances by each device's width, so cells covered by a wide device are not
                // read. A width-3 device at column 2 moves col to 5.
                DeviceInfo dev = saveRow.Devices[col].GetDevice();
                int devWidth = dev.GetDeviceWidth();
                switch (dev.GetDeviceType())
                {
                    case DeviceType.Null:
                        {
                            // Null devices are not inserted. The continue skips the advance at the
                            // end of the loop, so col is not moved twice.
                            col += devWidth;
                            continue;
                        }
                    case DeviceType.HLink:
                        {
                            _cell_map.Insert(dev, new CellMapPosition(row, col));
                            break;
                        }
                    default:
                        {
                            _cell_map.Insert(dev, new CellMapPosition(row, col));
                            break;
                        }
                }
                col += devWidth;
            }
        }

        /// <summary>
        /// Gets ladder object's operands.
        /// </summary>
        public List<Operand> GetOperands()
        {
            List<Operand> operands = new List<Operand>();
            foreach (SaveOperand op in Operands)
            {
                // Operands of Unknown type are dropped and never reach GetOperand.
                if (op.OperandType == IOType.Unknown) continue;
                operands.Add(op.GetOperand());
            }
            return operands;
        }
    }
}
