/*
 * Wraps a single device made by SingleIOBase.CreateIOInfo and reports its number and address as
 * one-entry lists, the same shape that KnIOInfo fills with two entries.
 */
using System.Collections.Generic;

namespace ZALVOVAN
{
    public class SingleIOInfo : IGetIOInfo
    {
        SingleIOBase _base_io;
        public SingleIOInfo(string IOName)
        {
           _base_io = SingleIOBase.CreateIOInfo(IOName);
        }

        public string GetIOName() => _base_io.GetIOName();
        public PLCEnums.IOType GetIOType() => _base_io.GetIOType();
        public List<int> GetIONumber() => new List<int>() { _base_io.GetIONumber() };
        public List<int> GetActualAddress() => new List<int>() { _base_io.GetActualAddress() } ;
        
    }
}
