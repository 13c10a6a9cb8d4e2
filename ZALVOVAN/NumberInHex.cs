/*
 * Splits a number into four two-digit hex bytes, from DD highest to AA lowest, using its
 * eight-digit upper-case hex form.
 */
namespace ZALVOVAN
{
    class NumberInHex
    {
        private readonly string DDCCBBAA;

        public NumberInHex(int aNumber)
        {
            // 5637 becomes "00001605", so BB is "16" and AA is "05"; a negative number gives its
            // two's-complement digits, with -1 becoming "FFFFFFFF".
            DDCCBBAA = aNumber.ToString("X8");
        }

        public string DD
        {
            get
            {
                return DDCCBBAA.Substring(0, 2);
            }
        }

        public string CC
        {
            get
            {
                return DDCCBBAA.Substring(2, 2);
            }
        }

        public string BB
        {
            get
            {
                return DDCCBBAA.Substring(4, 2);
            }
        }

        public string AA
        {
            get
            {
                return DDCCBBAA.Substring(6, 2);
            }
        }
    }
}
