using System;
using System.Collections.Generic;
using System.Linq;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Utilities
{
    public static class ListExtension
    {
        /// <summary>
        /// True for a null list as well as an empty one.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static bool IsEmpty(this List<RowInfo> rowList)
        {
            return rowList.TrueForAll(row => row.IsEmpty());
        }

        /// <summary>
        /// The bounding block of the occupied cells: Right is the last column of the rightmost
        /// device, Bottom the last row that holds one. A list with no device gives all zeros.
        /// </summary>
        public static BlockInfo GetRowListRange(this List<RowInfo> rowList)
        {
            BlockInfo range = null;
            for (int row = 0; row < rowList.Count; row++)
            {
                for (int col = 0; col < RowInfo.NUMBER_OF_COLUMN; col++)
                {
                    DeviceInfo device = rowList[row].DeviceAt(col);
                    if (device.IsNull())
                    {
                        continue;
                    }
                    if (range == null)
                    {
                        range = new BlockInfo { Top = row, Bottom = row, Left = col, Right = col };
                    }
                    range.Bottom = row;
                    range.Left = Math.Min(range.Left, col);
                    range.Right = Math.Max(range.Right, col);
                }
            }
            return range ?? new BlockInfo();
        }

        /// <summary>
        /// The number in octal digits, as X and Y devices are numbered: 8 gives "10".
        /// </summary>
        public static string ToOctalString(this int number)
        {
            return Convert.ToString(number, 8);
        }
    }
}
