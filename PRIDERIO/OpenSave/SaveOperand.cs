/*
 * Flattens an Operand into public fields for serialization and rebuilds a concrete operand from
 * those fields.
 */
namespace PRIDERIO.OpenSave
{
    using PRIDERIO.Operands;
    using PLCEnums;

    internal class SaveOperand
    {
        public string Name = string.Empty;
        public int Value;
        public IOType OperandType;
        public string Comment = string.Empty;
        public string LongComment = string.Empty;

        public SaveOperand() { }
        /// <summary>
        /// Creates a save operand given an operand.
        /// </summary>
        /// <param name="operand">given operand.</param>
        public SaveOperand(Operand operand)
        {
            OperandType = operand.OPType;
            Name = operand.Name;
            Comment = operand.GetShortComment();
            LongComment = operand.GetDescription();
            // Only register and contact operands carry a value. For any other operand, Value stays
            // at its default of 0.
            if (operand is RegisterOperand || operand is ContactOperand)
            {
                Value = operand.GetValue();
            }
        }

        /// <summary>
        /// Gets an operand from this instance.
        /// </summary>
        /// <returns>An operand from this instance.</returns>
        public Operand GetOperand()
        {
            // OperandType is tested as bit flags. RegisterArea is checked first, so a type with
            // bits in both areas becomes a RegisterOperand.
            if ((OperandType & IOType.RegisterArea) != 0)
            {
                RegisterOperand op =
                    new RegisterOperand(Name, OperandType);
                op.SetShortComment(Comment);
                op.SetDescription(LongComment);
                op.SetValue(Value);
                return op;
            }
            if ((OperandType & IOType.ContactArea) != 0)
            {
                ContactOperand op = new ContactOperand(Name, OperandType);
                op.SetShortComment(Comment);
                op.SetDescription(LongComment);
                op.SetValue(Value);
                return op;
            }
            // A type in neither area gives a NullOperand instead of throwing.
            return new NullOperand();
        }
    }
}
