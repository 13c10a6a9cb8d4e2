using ZALVOVAN;
using PLCEnums;
using System;

namespace PRIDERIO.DeviceMap
{
    /// <summary>
    /// The DeviceInfo class holds a device's data: its type, its
    /// instruction, its position in the cell map and its state.<br />
    /// This class is the foundation for all of the cell map components like
    /// RowInfo and CellMap.<br />
    /// <br />
    /// The DeviceType enum provides the basic type information
    /// while the instruction string tells the specific
    /// instruction of the device. Finally the device state is used to help
    /// maintain the GUI controls in their updated state.
    /// </summary>
    [Serializable]
    public class DeviceInfo
    {
        /// <summary>
        /// The type of the device.
        /// </summary>
        public DeviceType _device_type;
        /// <summary>
        /// The state of the device indicates if it is power or not.
        /// If a device is powered, the state of the device is true; otherwise,
        /// false.
        /// </summary>
        public bool _device_state;
        private CellMapPosition _position = new CellMapPosition();

        /// <summary>
        /// Creates a null device.
        /// </summary>
        public DeviceInfo()
        {
            _device_type = DeviceType.Null;
        }
        /// <summary>
        ///  Create DeviceInfo from an instruction string.
        /// </summary>
        /// <param name="PLCInstruction">The instruction of the device.</param>
        public DeviceInfo(string PLCInstruction)
        {
            // Instruction and step count are both taken from the parsed instruction so they stay
            // consistent.
            Instruction instruction = new Instruction(PLCInstruction);
            Instruction = instruction.InstructionString;
            _device_type = PLCUtilities.GetDeviceType(Instruction);
            stepOfDevice = instruction.Steps;
        }
        public DeviceInfo(DeviceInfo device)
        {
            CopyFrom(device);
        }
        public DeviceInfo(int row, int column)
        {
            _device_type = DeviceType.Null;
            Row = row;
            Column = column;
        }
        /// <summary>
        /// Create a new DeviceInfo with a specified DeviceType
        /// </summary>
        /// <param name="deviceType">The device type being assigned to
        /// the device.</param>
        public DeviceInfo(DeviceType deviceType)
        {
            // Instruction is always null at this point, so the type is always set.
            if (Instruction.IsNullOrWhite())
            {
                _device_type = deviceType;
            }
        }
        /// <summary>
        /// Get the type of the current device.
        /// </summary>
        /// <returns> The DeviceType of the calling DeviceInfo.</returns>
        public DeviceType GetDeviceType()
        {
            return _device_type;
        }
        /// <summary>
        /// Gets or sets the instruction of "Instruction" of the device.
        /// </summary>
        public string Instruction { get; set; }
        public int stepOfDevice { get; private set; }
        public void SetInstruction(string instruction)
        {
            Instruction ins = new Instruction(instruction);
            Instruction = ins.InstructionString;
            stepOfDevice = ins.Steps;
            _device_type = PLCUtilities.GetDeviceType(Instruction);
        }
        public bool IsOutput
        {
            get
            {
                return _device_type == DeviceType.Op_inst ||
                    _device_type == DeviceType.Out;
            }
            // The empty setters drop any value given, so IsOutput, IsVariable, ReadOnly and
            // Negated are always worked out from the type and instruction.
            set { }
        }

        public bool IsVariable
        {
            get { return Instruction.IsNotNullOrWhite(); }
            set { }
        }

        public bool ReadOnly
        {
            get { return _device_type == DeviceType.Instruction; }
            set { }
        }
        public bool Negated
        {
            get
            {
                // Only the load, and and or inverse forms count as negated.
                string funcName = PLCUtilities.GetFunctionName(Instruction);
                return funcName == "LDI" ||
                    funcName == "ANI" || funcName == "ORI";
            }
            set { }
        }
        public bool GetDeviceState()
        {
            return _device_state;
        }
        public void SetDeviceState(bool value)
        {
            // Instruction devices are read only; their state never changes here or in CopyFrom.
            if (!ReadOnly)
            {
                _device_state = value;
            }
        }

        /// <summary>
        /// Instruction devices take one column per word, and double-word instructions take two per
        /// operand after the name. E.g. an instruction name plus 2 operands is 3 wide, or 2 * 3 - 1
        /// = 5 wide if it is double word.
        /// </summary>
        public int GetDeviceWidth()
        {
            switch (_device_type)
            {
                case DeviceType.Instruction:
                case DeviceType.Op_inst:
                    // The text is split on spaces, tabs and line breaks with empty pieces removed;
                    // the first piece is the instruction name.
                    string[] operands =
                        Instruction.Split(new[] { '\t', ' ', '\r', '\n' }).
                        RemoveEmptyString();

                    if (is_double_word(PLCUtilities.GetInstructionType(operands[0])))
                        return (operands.Length * 2 - 1);
                    else
                        return operands.Length;
                default:
                    return 1;
            }
        }

        public bool isDWord()
        {
            switch (_device_type)
            {
                case DeviceType.Instruction:
                case DeviceType.Op_inst:
                    string[] operands =
                    Instruction.Split(new[] { '\t', ' ', '\r', '\n' }).
                    RemoveEmptyString();
                    if (is_double_word(PLCUtilities.GetInstructionType(operands[0])))
                        return true;
                    else
                        return false;
                default:
                    return false;
            }
        }

        public bool isBit()
        {
            switch (_device_type)
            {
                case DeviceType.A:
                case DeviceType.B:
                case DeviceType.Out:
                case DeviceType.Op_reg:
                case DeviceType.Op_reg_mem:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gives 0 both for Rst and for any unmatched or non-instruction device, so 0 alone does
        /// not tell them apart.
        /// </summary>
        public int getInstrType()
        {
            switch (_device_type)
            {
                case DeviceType.Instruction:
                case DeviceType.Op_inst:
                    InstructionType type = PLCUtilities.GetInstructionType(
                    Instruction.Split(new[] { '\t', ' ', '\r', '\n' }).
                    RemoveEmptyString()[0]);
                    switch (type)
                    {
                        case InstructionType.Rst:
                            return 0;
                        case InstructionType.DMov:
                            return 1;
                        case InstructionType.Sqr:
                            return 2;
                        case InstructionType.DSum:
                            return 3;
                    }
                    break;
                default:
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// Used to determine if a function will deal with double words.
        /// </summary>
        /// <param name="insType">The instruction type of a function.</param>
        private static bool is_double_word(InstructionType insType)
        {
            return insType == InstructionType.DMov ||
                insType == InstructionType.DSum;
        }
        /// <summary>
        /// Copy all of the info from another device to this device.
        /// </summary>
        /// <param name="copyDevice"> The DeviceInfo to be copied
        /// into the calling DeviceInfo</param>
        public void CopyFrom(DeviceInfo copyDevice)
        {
            // Type and instruction are copied before the ReadOnly check, so that check uses the
            // copied type.
            _device_type = copyDevice._device_type;
            Instruction = copyDevice.Instruction;
            stepOfDevice = copyDevice.stepOfDevice;
            Row = copyDevice.Row;
            Column = copyDevice.Column;
            if (!ReadOnly)
                _device_state = copyDevice._device_state;
        }
        /// <summary>
        /// Determines if a DeviceInfo is a NullDevice
        /// </summary>
        /// <returns> True if the calling DeviceInfo is a NullDevice,
        /// otherwise, False.</returns>
        public bool IsNull()
        {
            return _device_type == DeviceType.Null;
        }
        public bool IsHorizontalLink()
        {
            return _device_type == DeviceType.HLink;
        }
        public static DeviceInfo CreateHorizontalLink(int row, int column)
        {
            return new DeviceInfo(DeviceType.HLink)
            {
                Column = column,
                Row = row
            };
        }
        /// <summary>
        /// Each set builds a new position object, so a Position taken earlier is not changed by
        /// later moves.
        /// </summary>
        public int Row
        {
            get { return _position.Row; }
            set
            {
                int column = Column;
                _position = new CellMapPosition(value, column);
            }
        }
        public int Column
        {
            get { return _position.Column; }
            set
            {
                int row = Row;
                _position = new CellMapPosition(row, value);
            }
        }
        /// <summary>
        /// E.g. a device at column 4 that is 3 wide ends at column 6.
        /// </summary>
        public int GetLastColumn()
        {
            return Column + GetDeviceWidth() - 1;
        }
        public CellMapPosition Position
        {
            // Returns a copy; changing it does not move the device.
            get { return new CellMapPosition(_position); }
        }
        public static DeviceInfo CreateVerticalLink(int row, int col)
        {
            return new DeviceInfo(DeviceType.Vertical_Link)
            {
                Row = row,
                Column = col
            };
        }
        public bool IsVerticalLink()
        {
            return _device_type == DeviceType.Vertical_Link;
        }
    }
}
