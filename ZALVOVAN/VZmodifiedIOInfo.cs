/*
 * Reads an operand indexed by a V or Z register, such as D10Z2, as a prefix operand plus an index
 * register. The prefix is read as a single operand or, failing that, as a Kn operand. The rest of
 * the name is read as a single operand and must be of type V or Z. Names, number lists and address
 * lists join the prefix's values with the index register's, prefix first, and the reported type is
 * always VZ.
 */
using System.Collections.Generic;

namespace ZALVOVAN
{
    public class VZmodifiedIOInfo : IGetIOInfo
    {
        private readonly string _prefix_io;
        private IGetIOInfo _prefix_io_getter;
        private IGetIOInfo _vz_io;

        public VZmodifiedIOInfo(string IOName)
        {
            if (IOName.IsNullOrWhite())
            {
                throw new InvalidVZmodifiedIOException("Empty IO name");
            }

            string originalIO = IOName.ToUpper();
            // Splits on either letter V or Z, so "D10Z2" gives "D10" and "2". Only one or two
            // non-empty pieces are accepted, so "D1Z2Z3" throws.
            string[] words = originalIO.Split(@"VZ".ToCharArray()).RemoveEmptyString();

            if (words.Length != 1 && words.Length != 2)
            {
                throw new InvalidVZmodifiedIOException(string.Format("Invalid IO '{0}'", originalIO));
            }

            _prefix_io = words[0];
            get_prefix_io_getter();

            // Takes everything after the prefix, index letter included, so "D10Z2" yields "Z2".
            string vz_io = originalIO.Substring(words[0].Length);
            _vz_io = new SingleIOInfo(vz_io);

            if (!validate_vz_modified_io())
            {
                throw new InvalidVZmodifiedIOException(string.Format("Invalid IO '{0}'", originalIO));
            }
        }

        public string GetIOName()
        {
            return _prefix_io_getter.GetIOName() + _vz_io.GetIOName();
        }

        public PLCEnums.IOType GetIOType()
        {
            return PLCEnums.IOType.VZ;
        }

        public List<int> GetIONumber()
        {
            List<int> numberValues = new List<int>();

            // Prefix values come first, so for D10Z2 the list holds the D10 numbers followed by
            // the Z2 numbers.
            numberValues.AddRange(_prefix_io_getter.GetIONumber());
            numberValues.AddRange(_vz_io.GetIONumber());

            return numberValues;
        }

        public List<int> GetActualAddress()
        {
            List<int> numberValues = new List<int>();

            numberValues.AddRange(_prefix_io_getter.GetActualAddress());
            numberValues.AddRange(_vz_io.GetActualAddress());

            return numberValues;
        }

        private void get_prefix_io_getter()
        {
            // Each try swallows every exception, so the final throw is the only error a bad prefix
            // produces.
            try
            {
                _prefix_io_getter = new SingleIOInfo(_prefix_io);
                return;
            }
            catch
            { }

            try
            {
                _prefix_io_getter = new KnIOInfo(_prefix_io);
                return;
            }
            catch
            { }

            throw new InvalidVZmodifiedIOException(string.Format("Invalid IO for using index register '{0}'", _prefix_io));
        }

        private bool validate_vz_modified_io()
        {
            return validate_prefix_io() && validate_vz_io();
        }

        private bool validate_prefix_io()
        {
            PLCEnums.IOType allValidIO = PLCEnums.IOType.X | PLCEnums.IOType.Y | PLCEnums.IOType.S |
                                         PLCEnums.IOType.T | PLCEnums.IOType.C | PLCEnums.IOType.CDword |
                                         PLCEnums.IOType.M | PLCEnums.IOType.SM | PLCEnums.IOType.D |
                                         PLCEnums.IOType.KnX | PLCEnums.IOType.KnY | PLCEnums.IOType.KnM |
                                         PLCEnums.IOType.KnS | PLCEnums.IOType.A | PLCEnums.IOType.F |
                                         PLCEnums.IOType.G | PLCEnums.IOType.KnAF | PLCEnums.IOType.KnSM |
                                         PLCEnums.IOType.KnG;
            // Passes when the prefix type shares any bit with the listed set.
            return (_prefix_io_getter.GetIOType() & allValidIO) != 0;
        }

        private bool validate_vz_io()
        {
            // The index part must read as a plain V or Z operand.
            return _vz_io.GetIOType() == PLCEnums.IOType.V || _vz_io.GetIOType() == PLCEnums.IOType.Z;
        }
    }
}
