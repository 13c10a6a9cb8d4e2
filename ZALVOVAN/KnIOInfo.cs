/*
 * Parses a bit-group operand made of a Kn part and a device, such as "K4Y10", into two
 * SingleIOInfo parts. It then checks that the first part is a K number from 0 to 8 and the second
 * is an X, Y, S, M, G, F or A device. The constructor splits the text, builds both parts and
 * validates them before the object can be used. Each getter then pairs the results of the two
 * parts, with the K part first.
 */
using System.Collections.Generic;

namespace ZALVOVAN
{
    public class KnIOInfo : IGetIOInfo
    {
        readonly IGetIOInfo _kn;
        readonly IGetIOInfo _suffix_io;
        public KnIOInfo(string IOName)
        {
            if(IOName.IsNullOrWhite())
            {
                throw new InvalidKnIOException("Empty IO name");
            }
            var upperStr = IOName.ToUpper();
            // The text is cut only where a device letter appears: "K4Y10" gives "K4" and "10",
            // while "K4Y" gives one piece and "K4X1Y2" gives three, and both of those are refused.
            var words = upperStr.Split(
                new char[] { 'X', 'Y', 'S', 'M', 'G', 'F', 'A' })
                .RemoveEmptyString();
            if(words.Length != 2)
            {
                throw new InvalidKnIOException(
                    $"Invalid KnIO '{upperStr}'");
            }


            var kn = words[0];
            _kn = new SingleIOInfo(kn);

            // The suffix is everything after the Kn text, so it keeps the device letter that the
            // split removed: "K4Y10" yields "Y10".
            var suffix = upperStr.Substring(words[0].Length);
            _suffix_io = new SingleIOInfo(suffix);

            validate_KnIO();
        }

        public string GetIOName() => _kn.GetIOName() + _suffix_io.GetIOName();

        public PLCEnums.IOType GetIOType()
        {
            switch (_suffix_io.GetIOType())
            {
                case PLCEnums.IOType.X:
                    return PLCEnums.IOType.KnX;
                case PLCEnums.IOType.Y:
                    return PLCEnums.IOType.KnY;
                case PLCEnums.IOType.S:
                    return PLCEnums.IOType.KnS;
                case PLCEnums.IOType.M:
                    return PLCEnums.IOType.KnM;
                case PLCEnums.IOType.F:
                    return PLCEnums.IOType.KnF;
                case PLCEnums.IOType.G:
                    return PLCEnums.IOType.KnG;
                case PLCEnums.IOType.A:
                    return PLCEnums.IOType.KnA;
                default:
                    throw new InvalidKnIOException(
                    $"Invalid KnIO '{GetIOName()}'");
            }
        }

        public List<int> GetIONumber()
        {
            // Returns two numbers, the Kn value first and the suffix device number second, each
            // read from its part's one-entry list.
            return new List<int>() { _kn.GetIONumber()[0],
                _suffix_io.GetIONumber()[0] };
        }

        public List<int> GetActualAddress()
        {
            return new List<int>() { _kn.GetActualAddress()[0],
                _suffix_io.GetActualAddress()[0] };
        }

        void validate_KnIO()
        {
            if(_kn.GetIOType() != PLCEnums.IOType.K)
            {
                throw new InvalidKnIOException($"Invalid KnIO '{GetIOName()}'");
            }

            int knName = _kn.GetIONumber()[0];
            // The K value must lie between 0 and 8 inclusive, and both ends are checked here.
            if(knName > 8 || knName < 0)
            {
                throw new InvalidKnIOException(
                    $"{_kn.GetIOName()} is out of range 0~{8}. ");
            }

            if(!validate_suffix_io())
            {
                throw new InvalidKnIOException(
                    $"Invalid KnIO. Invalid suffix IO '{_suffix_io.GetIOName()}'");
            }
        }

        bool validate_suffix_io()
        {
            return _suffix_io.GetIOType() == PLCEnums.IOType.X ||
                _suffix_io.GetIOType() == PLCEnums.IOType.Y ||
                _suffix_io.GetIOType() == PLCEnums.IOType.S ||
                _suffix_io.GetIOType() == PLCEnums.IOType.M ||
                _suffix_io.GetIOType() == PLCEnums.IOType.G ||
                _suffix_io.GetIOType() == PLCEnums.IOType.F ||
                _suffix_io.GetIOType() == PLCEnums.IOType.A;

        }

        public string GetKn() => _kn.GetIOName();
        public string GetSuffixIOName() => _suffix_io.GetIOName();
        public PLCEnums.IOType GetSuffixIOType() => _suffix_io.GetIOType();
    }
}
