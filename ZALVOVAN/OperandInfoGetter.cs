/*
 * Lists the IO type and name of each word after word 0 of an instruction, reading each one through
 * GeneralIOInfo.
 */
using System.Collections.Generic;

namespace ZALVOVAN
{
    class OperandInfoGetter
    {
        private readonly string[] _instruction_words;

        public OperandInfoGetter(Instruction instruction)
        {
            _instruction_words = instruction.Words;
        }

        public List<OperandInfo> GetOperands()
        {
            List<OperandInfo> operands_info = new List<OperandInfo>();

            // With only the instruction name, or no words at all, the result is an empty list.
            if (_instruction_words.Length <= 1)
            {
                return new List<OperandInfo>();
            }

            for (int i = 1; i < _instruction_words.Length; i++)
            {
                // An operand that GeneralIOInfo cannot read throws InvalidIOException, and no list
                // is returned.
                IGetIOInfo ioInfo = new GeneralIOInfo(_instruction_words[i]);
                operands_info.Add(new OperandInfo(ioInfo.GetIOType(), ioInfo.GetIOName()));
            }

            return operands_info;
        }
    }
}
