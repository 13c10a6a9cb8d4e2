/*
 * Rewrites an inline-operation instruction into a load form and stores the result in the inherited
 * _device. The function name is read from the instruction and a comparison sign is extracted from
 * it. Signed 16-bit and 32-bit integer types become "LD" plus the sign, and float and double types
 * become "DLD" plus the sign. Any other type returns without assigning _device.
 */
using PRIDERIO.DeviceMap;
using ZALVOVAN;

namespace PRIDERIO.Others
{
    class InlineOperationDeviceMaker : DeviceMaker
    {
        public InlineOperationDeviceMaker(string instructionString)
        {
            modify_inline_operation_instruction(instructionString);
        }

        private void modify_inline_operation_instruction(string instructionString)
        {            
            string functionName = PLCUtilities.GetFunctionName(instructionString);
            string sign = PLCUtilities.ExtractSignFromInlineComparison(functionName);

            PLCEnums.InstructionType deviceType = PLCUtilities.GetInstructionType(functionName);
            string newInstructionString = string.Empty;

            switch (deviceType)
            {
                case PLCEnums.InstructionType.LdSignedInteger:
                case PLCEnums.InstructionType.LdSigned32bitInteger:
                    // Only the function name is swapped. The rest of the instruction string is
                    // passed on to ModifyInstructionWithFunctionName unchanged.
                    newInstructionString = PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "LD" + sign);
                    _device = new DeviceInfo(newInstructionString);
                    break;

                case PLCEnums.InstructionType.LdFloat:
                case PLCEnums.InstructionType.LdDouble:
                    newInstructionString = PLCUtilities.ModifyInstructionWithFunctionName(instructionString, "DLD" + sign);
                    _device = new DeviceInfo(newInstructionString);
                    break;

                default:
                    return;
            }
        }
    }    
}
