/*
 * Parses one device name such as "X17" or "D100" into an upper-cased, normalised name and its
 * number, and throws when the text is empty, has more than one word or does not parse. The
 * constructor fixes the order: the one-word check stores the upper-cased word in _io_name, and
 * only then can the parsing step read its first letter and the text after it.
 */
using System;

namespace ZALVOVAN
{
    public class IONameValidator
    {
        string _io_name;
		int _io_num;
        public IONameValidator(string ioString)
        {
            if (ioString.IsNullOrWhite())
            {
                throw new ArgumentException("Empty IO name", nameof(ioString));
            }
            validate_one_word_io_name(ioString);
            validate_and_refine_io_name(ioString);
        }

        void validate_and_refine_io_name(string ioString)
        {
            // Any parse failure becomes one InvalidIOException that quotes the text as given, not
            // the upper-cased form.
            if (!check_if_name_valid_and_refine_name())
            {
                throw new InvalidIOException(string.Format("Invalid IO '{0}'", ioString));
            }
        }

        /// <summary>
        /// Gets the io number.
        /// </summary>
        /// <returns>The io number.</returns>
        public int GetIONumber()
        {
			return _io_num;
        }

        /// <summary>
        /// IO名取得
        /// </summary>
        /// <returns>The IO name.</returns>
        public string GetIOName()
        {
            return _io_name;
        }

        void validate_one_word_io_name(string ioString)
        {
            // Splits on spaces, tabs and line breaks with empty entries dropped, so " x17 " gives
            // one word, while "X1 X2" gives two and is refused.
            var availableWords = ioString.Split(new char[] {' ', '\t', '\r', '\n'},
                StringSplitOptions.RemoveEmptyEntries);
            if (availableWords.Length > 1)
            {
                throw new ArgumentException("IO name has too many words. ",
                                            string.Format("'{0}' has {1} words", 
                                                          ioString, availableWords.Length));
            }
			_io_name = availableWords[0].ToUpper();
        }

        bool check_if_name_valid_and_refine_name()
        {
            char key = _io_name[0];
            string strNum = _io_name.Substring(1);
            try
            {
                // A bare "V" or "Z" stands for index 0 and is rewritten to "V0" or "Z0"; any other
                // one-letter name falls through with an empty strNum and fails to parse.
                if ((_io_name == "V") || (_io_name == "Z"))
                {
                    _io_num = 0;
                    _io_name = key.ToString() + _io_num.ToString();
                    return true;
                }
                switch (key)
                {
                    case ('X'):     /* X入力 */
                    case ('Y'):     /* Y出力 */
                        {
                            // X and Y numbers are octal and are rewritten in octal without leading
                            // zeros: "X017" parses to 15 and becomes "X17"; a digit 8 or 9 makes
                            // Convert throw, and the catch turns that into false.
                            _io_num = Convert.ToInt32(strNum, 8);
                            _io_name = key.ToString() + Convert.ToString(_io_num, 8);
                            return true;
                        }
                    case ('H'):       /* HEX表現 */
                        {
                            // H numbers are hexadecimal and are rewritten with upper-case digits,
                            // so "h1f" parses to 31 and comes out as "H1F".
                            _io_num =  Convert.ToInt32(strNum, 16);
                            _io_name = key.ToString() + Convert.ToString(_io_num, 16).ToUpper();
                            return true;
                        }

                    default:
                        {
                            // Every other letter takes a decimal number, and only K may be
                            // negative: "K-5" passes while "D-5" returns false.
                            if (int.TryParse(strNum, out _io_num))
                            {
                                if (_io_num < 0 && 
                                    key != 'K' )
                                {
                                    return false;
                                }

                                if(key == 'I')
                                {
                                    _io_name = key.ToString() + _io_num.ToString("D3");
                                } else
                                {
                                    _io_name = key.ToString() + _io_num.ToString();    
                                }
                                
                            }
                            else
                            {
                                return false;
                            }

                            break;
                        }

                }
            } catch {
                return false;
            }

            return true;
        }
    }
   
}
