/*
 * Chooses how to build a DeviceInfo from an instruction string. CreateDeviceMaker classifies the
 * string with PLCUtilities.GetDeviceType. Load contacts are passed through
 * ModifyInstructionWithFunctionName with LD, LDI, LDF or LDP, output-like and comparison types are
 * kept as given, and unknown types fall back to a NullDeviceMaker that holds an empty DeviceInfo.
 * Each maker owns one DeviceInfo, and CreateDevice hands back that same object on every call.
 */
using ZALVOVAN;
using PLCEnums;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Others
{
    public abstract class DeviceMaker
    {
        public static DeviceMaker CreateDeviceMaker(string instruction)
        {
            var instructionString = instruction;
            // Returned for any device type that no case below lists.
            DeviceMaker maker = new NullDeviceMaker();
            switch (PLCUtilities.GetDeviceType(instructionString))
            {
                case DeviceType.LOAD_CONTACT:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instruction, "LD");
                    return new BaseInstructionDeviceMaker(instructionString);
                case DeviceType.LOAD_INVERT:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instruction, "LDI");
                    return new BaseInstructionDeviceMaker(instructionString);
                case DeviceType.LOAD_FALLING:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instruction, "LDF");
                    return new BaseInstructionDeviceMaker(instructionString);
                case DeviceType.LOAD_RISING:
                    instructionString = PLCUtilities.ModifyInstructionWithFunctionName(instruction, "LDP");
                    return new BaseInstructionDeviceMaker(instructionString);
                case DeviceType.APPINS:
                case DeviceType.INCMP:
                case DeviceType.OUT:
                case DeviceType.OUTP:
                case DeviceType.OUT_INV:
                    return new BaseInstructionDeviceMaker(instructionString);
                case DeviceType.INLINE_OP:
                    return new InlineOperationDeviceMaker(instructionString);
                default:
                    return maker;
            }
        }

        public virtual DeviceInfo CreateDevice()
        {
            return _device;
        }

        /// <summary>
        /// Writes the position into the maker's single DeviceInfo. Calling again with other
        /// coordinates moves the device that was already returned instead of making a new one.
        /// </summary>
        public virtual DeviceInfo CreateDevice(int row, int col)
        {
            _device.Row = row;
            _device.Column = col;
            return _device;
        }
        protected DeviceMaker() { }

        /// <summary>
        /// Each subclass constructor replaces this default instance with its own.
        /// </summary>
        protected DeviceInfo _device = new DeviceInfo();
    }

    class NullDeviceMaker : DeviceMaker
    {
        public NullDeviceMaker()
        {
            _device = new DeviceInfo();
        }
    }

    class BaseInstructionDeviceMaker : DeviceMaker
    {
        public BaseInstructionDeviceMaker(string instructionString)
        {
            _device = new DeviceInfo(instructionString);
        }
    }
}
