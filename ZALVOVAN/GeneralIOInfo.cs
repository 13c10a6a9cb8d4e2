/*
 * Wraps whichever operand reader accepts a name and forwards every getter to it. It tries a plain
 * single operand first, then a Kn operand, then a V/Z-indexed operand. Each try is a constructor
 * call inside a helper that turns expected rejection exceptions into false and wraps any other
 * exception as InvalidIOException. A name that no reader accepts also throws InvalidIOException,
 * so constructing this class fails with that one exception type.
 */
using System;
using System.Collections.Generic;

namespace ZALVOVAN
{
    public class GeneralIOInfo : IGetIOInfo
    {
        /// <summary>
        /// Set once in the constructor and never null after it returns.
        /// </summary>
        private readonly IGetIOInfo _ioInfo;

        public GeneralIOInfo(string IOName)
        {
            _ioInfo = construct_io_info(IOName);
        }

        public string GetIOName()
        {
            return _ioInfo.GetIOName();
        }

        public PLCEnums.IOType GetIOType()
        {
            return _ioInfo.GetIOType();
        }

        public List<int> GetIONumber()
        {
            return _ioInfo.GetIONumber();
        }

        public List<int> GetActualAddress()
        {
            return _ioInfo.GetActualAddress();
        }

        private static IGetIOInfo construct_io_info(string IOName)
        {
            IGetIOInfo ioInfo;

            // The first reader that constructs wins, so reading as a single operand takes
            // precedence over the Kn and V/Z forms.
            if (validate_single_io(IOName, out ioInfo))
            {
                return ioInfo;
            }

            if (validate_Kn_io(IOName, out ioInfo))
            {
                return ioInfo;
            }

            if (validate_vz_modified_io(IOName, out ioInfo))
            {
                return ioInfo;
            }

            throw new InvalidIOException(string.Format("Invalid IO '{0}'", IOName));
        }

        private static bool validate_vz_modified_io(string IOName, out IGetIOInfo ioInfo)
        {
            ioInfo = null;
            try
            {
                // Both InvalidIOException and InvalidVZmodifiedIOException count as a miss, so a
                // failed V/Z read falls through to the final throw.
                ioInfo = new VZmodifiedIOInfo(IOName);
                return true;
            }
            catch (InvalidIOException)
            {
                return false;
            }
            catch (InvalidVZmodifiedIOException)
            {
                return false;
            }
            catch (Exception e)
            {
                throw new InvalidIOException(string.Format("Invalid VZ modified IO: {0}. ", IOName), e);
            }
        }

        private static bool validate_Kn_io(string IOName, out IGetIOInfo ioInfo)
        {
            ioInfo = null;

            try
            {
                // InvalidIOException and InvalidKnIOException count as a miss and let the V/Z form
                // be tried next.
                ioInfo = new KnIOInfo(IOName);
                return true;
            }
            catch (InvalidIOException)
            {
                return false;
            }
            catch (InvalidKnIOException)
            {
                return false;
            }
            catch (Exception e)
            {
                throw new InvalidIOException(string.Format("Invalid KnIO '{0}'", IOName), e);
            }
        }

        private static bool validate_single_io(string IOName, out IGetIOInfo ioInfo)
        {
            ioInfo = null;

            try
            {
                // Only InvalidIOException counts as a miss here. Any other exception is wrapped
                // and ends the search before the Kn and V/Z forms are tried.
                ioInfo = new SingleIOInfo(IOName);
                return true;
            }
            catch (InvalidIOException)
            {
                return false;
            }
            catch (Exception e)
            {
                throw new InvalidIOException(string.Format("Invalid Single IO '{0}'", IOName), e);
            }
        }
    }
}
