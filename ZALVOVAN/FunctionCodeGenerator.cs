/*
 * Produces the four-hex-digit code for an application function name from its API index and
 * instruction type.
 */
namespace ZALVOVAN
{
    public class FunctionCodeGenerator : IGenerateCode
    {
        private readonly int _api_index;
        private readonly int _extra;

        public FunctionCodeGenerator(string functionName)
        {
            if (functionName == null)
            {
                // Only null is rejected here; an unknown name is caught below by the negative
                // index check.
                throw new InvalidApplicationFunctionNameException("Empty function name");
            }

            string name = functionName.ToUpper();
            _api_index = PLCUtilities.GetAPIIndex(name);

            if (_api_index < 0)
            {
                throw new InvalidApplicationFunctionNameException(
                    string.Format("Invalid application function name: {0}",
                        functionName));
            }

            // Pulse adds 1 and the double forms add 4096 (0x1000); any other type leaves _extra at
            // its default of 0.
            switch (PLCUtilities.GetInstructionType(name))
            {
                case PLCEnums.InstructionType.Single:
                    _extra = 0;
                    break;
                case PLCEnums.InstructionType.Pulse:
                    _extra = 1;
                    break;
                case PLCEnums.InstructionType.Double:
                    _extra = 4096;
                    break;
                case PLCEnums.InstructionType.PulseDouble:
                    _extra = 4097;
                    break;
            }
        }
        public string GenerateCode()
        {
            // Index 12 as Single gives (12 + 8) * 2 = 40, or "0028"; as PulseDouble it gives 40 +
            // 4097 = 4137, or "1029".
            return ((_api_index + 8) * 2 + _extra).ToString("X4");
        }
    }
}
