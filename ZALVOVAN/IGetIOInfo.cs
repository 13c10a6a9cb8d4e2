using System.Collections.Generic;

namespace ZALVOVAN
{
    /// <summary>
    /// One parsed operand: its normalised name, its kind, its numbers and its actual addresses.
    /// A bit group or an indexed operand gives more than one number and address.
    /// </summary>
    public interface IGetIOInfo
    {
        string GetIOName();
        PLCEnums.IOType GetIOType();
        List<int> GetIONumber();
        List<int> GetActualAddress();
    }
}
