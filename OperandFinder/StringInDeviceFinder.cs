/*
 * Decides whether a device's instruction contains an operand that ends with a given text. The
 * find-replace finders create one of these for each cell they visit and call Find on it once.
 */
using PRIDERIO.DeviceMap;
using ZALVOVAN;
using System.Linq;

namespace OperandFinder
{
    public class StringInDeviceFinder
    {
        private readonly string _str_to_find;
        private readonly DeviceInfo _device;
        public StringInDeviceFinder(string stringToFind, DeviceInfo device)
        {
            _str_to_find = stringToFind;
            _device = device;
        }
        public bool Find()
        {
            // Blank search text or a blank instruction never matches, so a finder with no name to
            // look for reports nothing.
            if (string.IsNullOrWhiteSpace(_str_to_find))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(_device.Instruction))
            {
                return false;
            }

            switch (_device.GetDeviceType())
            {
                case PLCEnums.DeviceType.DeviceInSeries:
                case PLCEnums.DeviceType.DeviceInParallel:
                    // Word 0 is dropped so that only operands are compared. The match is by
                    // suffix, so searching "0" matches both "X10" and "Y0".
                    string[] instructionWordsWithoutDeviceType = PLCUtilities.GetInstructionWords(_device.Instruction).Skip(1).ToArray();
                    if (instructionWordsWithoutDeviceType.Any(operand => operand.EndsWith(_str_to_find)))
                    {
                        return true;
                    }
                    break;
                // Every other device type is checked in exactly the same way as series and
                // parallel devices.
                default:
                    instructionWordsWithoutDeviceType = PLCUtilities.GetInstructionWords(_device.Instruction).Skip(1).ToArray();
                    if (instructionWordsWithoutDeviceType.Any(operand => operand.EndsWith(_str_to_find)))
                    { 
                        return true;
                    }
                    break;
            }
            return false;
        }
    }
}
