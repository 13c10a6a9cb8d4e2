/*
 * Holds one row for saving: its comment, its left label, and the device and vertical-link state of
 * each column.
 */
namespace PRIDERIO.OpenSave
{
    using PRIDERIO.DeviceMap;

    internal class SaveRowInfo
    {
        /// <summary>
        /// There are ten columns, matching indices 0 to CellMapPosition.MAX_COLUMN_INDEX (9). Every
        /// column gets a SaveDeviceInfo, even an empty one.
        /// </summary>
        private const int MaxColumn = 10;
        public string Comment = string.Empty;
        public string LeftLabel = string.Empty;
        public SaveDeviceInfo[] Devices = new SaveDeviceInfo[MaxColumn];
        public bool[] VerticalLinks = new bool[MaxColumn];

        public SaveRowInfo()
        {
        }

        public SaveRowInfo(RowInfo rowInfo)
        {
            Comment = rowInfo.Comment;
            LeftLabel = rowInfo.LeftLabel;
            for (int j = 0; j < MaxColumn; j++)
            {
                DeviceInfo dev = rowInfo.DeviceAt(j);
                Devices[j] = new SaveDeviceInfo(dev);
                VerticalLinks[j] = rowInfo.VerticalLinkAt(j);
            }
        }
    }
}
