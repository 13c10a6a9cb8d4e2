/*
 * Base for the operand code generators. CreateIOCodeGenerator reads an operand name and picks a
 * subclass by its IO type. Each subclass only sets the digits m and n and, where needed, the
 * prefixes F_cmd and S_cmd. GenerateCode packs the number as F_cmd, m, low byte, S_cmd, n, next
 * byte, and adds two more 80-prefixed bytes for double words. Subclasses choose which number to
 * code through GetNumberToGenerateCode.
 */
using System;

namespace ZALVOVAN
{
    public abstract class IOCodeGenerator : IGenerateCode
    {
        /// <summary>
        /// Defaults used when a subclass leaves them unchanged: m is 4 and both prefixes are "8".
        /// </summary>
        protected int m = 4;
        protected string F_cmd = "8";
        protected string S_cmd = "8";
        protected int n;
        protected bool is_double_word;
        protected IGetIOInfo ioInfo;

        /// <summary>
        /// Operand types with no generator, such as a V/Z-modified operand, reach the default case
        /// and throw a plain Exception.
        /// </summary>
        public static IOCodeGenerator CreateIOCodeGenerator(string IOName, bool isDword)
        {
            IOCodeGenerator codeGenerator;
            // An unreadable name throws InvalidIOException here, before any generator is chosen.
            GeneralIOInfo ioInfo = new GeneralIOInfo(IOName);

            switch (ioInfo.GetIOType())
            {
                case PLCEnums.IOType.K:
                    codeGenerator = new KCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.H:
                    codeGenerator = new HexCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.T:
                    codeGenerator = new TimerCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.C:
                case PLCEnums.IOType.CDword:
                    codeGenerator = new CounterCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.D:
                    codeGenerator = new RegisterCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.V:
                case PLCEnums.IOType.Z:
                    codeGenerator = new VZCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.P:
                    codeGenerator = new SubPointerCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.I:
                    codeGenerator = new InterruptPointerCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.KnX:
                case PLCEnums.IOType.KnY:
                case PLCEnums.IOType.KnM:
                case PLCEnums.IOType.KnS:
                case PLCEnums.IOType.KnAF:
                case PLCEnums.IOType.KnSM:
                case PLCEnums.IOType.KnG:
                    codeGenerator = new KnIOCodeGenerator(ioInfo, isDword);
                    break;
                case PLCEnums.IOType.X:
                case PLCEnums.IOType.Y:
                case PLCEnums.IOType.S:
                case PLCEnums.IOType.A:
                case PLCEnums.IOType.M:
                case PLCEnums.IOType.F:
                case PLCEnums.IOType.G:
                    codeGenerator = new ContactIOCodeGenerator(ioInfo, isDword);
                    break;
                default:
                {
                    throw new Exception(string.Format("Not support register modifier '{0}'", IOName));
                }
            }

            if (codeGenerator == null)
            {
                throw new InvalidIOException(string.Format("Unrecognized IO for Application Instruction '{0}'", IOName.ToUpper()));
            }

            return codeGenerator;
        }

        public string GenerateCode()
        {
            NumberInHex numberInHex = new NumberInHex(GetNumberToGenerateCode());
            // For C5 with the counter generator (m 6, n 4), address 5637 is 00001605 in hex,
            // giving "8"+"6"+"05"+"8"+"4"+"16", that is "86058416".
            string code = F_cmd + m.ToString() + numberInHex.AA + S_cmd + n.ToString() + numberInHex.BB;

            if (is_double_word)
            {
                // The double form appends the upper two bytes, so the C5 example becomes
                // "8605841680008000".
                return code + "80" + numberInHex.CC + "80" + numberInHex.DD;
            }

            return code;
        }

        public virtual int GetNumberToGenerateCode()
        {
            // Uses the first address in the list; KnIOCodeGenerator overrides this to read the
            // second.
            return ioInfo.GetActualAddress()[0];
        }
    }
}
