/*
 * Value pair holding an operand's IO type and name, filled by OperandInfoGetter.
 */
namespace ZALVOVAN {
    public struct OperandInfo {
        public PLCEnums.IOType OPType;
        public string Name;

        public OperandInfo(PLCEnums.IOType ioType, string name) {
            OPType = ioType;
            Name = name;
        }
    }
}
