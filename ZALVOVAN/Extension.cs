/*
 * String and enum helpers used across the parser. They cover octal checks and conversions,
 * blank-text tests and an integer parse that returns false instead of throwing. They also group
 * device types into output, end, input-contact, inline-contact and link categories.
 */
using System;
using System.Linq;

namespace ZALVOVAN
{
    public static class Extension
    {
        /// <summary>
        /// True only when int.TryParse accepts the whole string and every character is a digit
        /// below 8, so "17" passes and "18" fails. A sign or surrounding space gives false.
        /// </summary>
        public static bool IsOctal(this string numberString)
        {
            int result;
            if(int.TryParse(numberString, out result))
            {
                return numberString.All(digitChar => digitChar >= '0' && digitChar < '8');
            }

            return false;
        }

        public static int OctalToDecimal(this string octalNumber)
        {
            // Convert.ToInt32 with base 8 turns "17" into 15; a string IsOctal rejects throws
            // FormatException instead.
            if (octalNumber.IsOctal() == true)
            {
                return Convert.ToInt32(octalNumber, 8);
            }
            throw new FormatException("The string is not a octal number. ");
        }

        public static string OctalToHexadecimal(this string octalNumber)
        {
            // "17" becomes 15 and then "F"; the result uses upper-case digits with no padding.
            return octalNumber.OctalToDecimal().ToString("X");
        }

        public static string[] RemoveEmptyString(this string[] words)
        {
            // Drops null and empty entries and keeps the order; this removes the empty pieces that
            // a split leaves between adjacent separators.
            return words.Where(t => !string.IsNullOrEmpty(t)).ToArray();
        }

        public static bool IsWhite(this string str)
        {
            // Only space, CR and LF count as blank, so a tab makes this false, while an empty
            // string gives true.
            return !str.ToCharArray().Any(c => c != ' ' && c != '\r' && c != '\n');
        }

        public static bool IsNullOrWhite(this string str)
        {
            // IsNullOrEmpty is tested first, so a null string never reaches IsWhite.
            return (string.IsNullOrEmpty(str) || str.IsWhite());
        }

        public static bool IsNotNullOrWhite(this string str)
        {
            return !str.IsNullOrWhite();
        }

        public static bool TryParse(this string numberString, out int numberValue)
        {
            // numberValue stays 0 whenever parsing fails. Any exception from int.Parse, such as on
            // null, overflow or a bad format, becomes false.
            numberValue = 0;
            try
            {
                numberValue = int.Parse(numberString);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsOutput(this PLCEnums.DeviceType deviceType)
        {
            return deviceType == PLCEnums.DeviceType.Coil || deviceType == PLCEnums.DeviceType.MultipleCoil;
        }

        public static bool IsEndType(this PLCEnums.DeviceType deviceType)
        {
            // Stop counts as an end type here, but IsEndProgram accepts only End.
            return deviceType == PLCEnums.DeviceType.End
                   || deviceType == PLCEnums.DeviceType.MultipleEnd || deviceType == PLCEnums.DeviceType.Stop;
        }

        public static bool IsEndProgram(this PLCEnums.DeviceType deviceType)
        {
            return deviceType == PLCEnums.DeviceType.End;
        }

        public static bool IsInputContact(this PLCEnums.DeviceType deviceType)
        {
            return deviceType == PLCEnums.DeviceType.AndLoadInverse
                   || deviceType == PLCEnums.DeviceType.AndLoad || deviceType == PLCEnums.DeviceType.LoadInverse
                   || deviceType == PLCEnums.DeviceType.Load;
        }

        public static bool IsInlineContact(this PLCEnums.DeviceType deviceType)
        {
            return deviceType == PLCEnums.DeviceType.InlineContact;
        }

        public static bool IsHorizontalLink(this PLCEnums.DeviceType deviceType)
        {
            return deviceType == PLCEnums.DeviceType.HorizontalLink;
        }
    }
}
