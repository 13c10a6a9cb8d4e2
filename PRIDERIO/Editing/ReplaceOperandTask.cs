/*
 * Undoable edit that swaps one operand of the device at a fixed cell. Do replaces the old text
 * with the new at the given operand index, and Undo replaces it back. Both rebuild the device and
 * put it in place of the old one. The inherited processed flag keeps Do and Undo alternating.
 */
using PRIDERIO.FindReplace;
using ZALVOVAN;

namespace PRIDERIO.Editing
{
    public class ReplaceOperandTask : EditTask, IDoTask
    {
        private readonly string _new_str;
        private readonly string _old_str;
        private readonly int _operand_index;
        private readonly DeviceMap.CellMapPosition _device_position;

        public ReplaceOperandTask(IActionInfo actionInfo)
        {
            // When actionInfo is not a ReplaceOperandInfo, every field keeps its default.
            var info = actionInfo as ReplaceOperandInfo;
            if (info != null)
            {
                _new_str = info.NewString;
                _old_str = info.OldString;
                _operand_index = info.OperandIndex;
                _device_position = info.DevicePosition;
            }
        }

        public void Do()
        {
            if(_new_str.IsNullOrWhite() || _processed)
                return;
            replace_operand(_old_str, _new_str);
            record_processed();
        }

        /// <summary>
        /// The new instruction text is passed through Instruction, and a fresh DeviceInfo is built
        /// at the same row and column; the old device is deleted before the new one is inserted at
        /// that position.
        /// </summary>
        private void replace_operand(string oldString, string newString)
        {
            var device_info = _cell_map.DeviceAt(_device_position);
            var words = PLCUtilities.GetInstructionWords(device_info.Instruction);
            var new_instruction = new WordReplacer(words, oldString).Replace(newString,
                                                                                       _operand_index);
            device_info = new DeviceMap.DeviceInfo(new Instruction(new_instruction).InstructionString)
            {Row = _device_position.Row, Column = _device_position.Column};
            _cell_map.DeleteDevice(_device_position);
            _cell_map.Insert(device_info, _device_position);
        }

        public void Undo()
        {
            if (!_processed)
                return;
            replace_operand(_new_str, _old_str);
            record_undid();
        }
    }
}
