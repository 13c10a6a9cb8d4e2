/*
 * Plain records with public fields holding device comments, row comments, and devices with their
 * cell position, for saving.
 */
using System;
using PRIDERIO.DeviceMap;
using ZALVOVAN;
using PLCEnums;

namespace PRIDERIO.OpenSave
{
    internal class SaveDeviceCommentInfo
    {
        public string Comment;
        public string Description;
        public string NameIO;

        public SaveDeviceCommentInfo()
        {
        }

        public SaveDeviceCommentInfo(string nameIO, string comment, string description)
        {
            NameIO = nameIO;
            Comment = comment;
            Description = description;
        }
    }

    internal class SaveDeviceInfo
    {
        public int Column;
        /// <summary>
        /// Defaults to empty, so a record saved by type alone takes the type path in GetDevice.
        /// </summary>
        public string Instruction = String.Empty;
        public int Row;
        public DeviceType SaveDeviceType;

        public SaveDeviceInfo()
        {
        }

        /// <summary>
        /// The device is saved by its instruction text or, when that is blank, by its device type;
        /// only one of the two is filled from the device.
        /// </summary>
        public SaveDeviceInfo(DeviceInfo device)
        {
            Column = device.Column;
            Row = device.Row;
            if (device.Instruction.IsNullOrWhite())
            {
                SaveDeviceType = device.GetDeviceType();
            }
            else
            {
                Instruction = device.Instruction;
            }
        }

        /// <summary>
        /// Rebuilds the device with the constructor matching what was saved and restores Row and
        /// Column.
        /// </summary>
        public DeviceInfo GetDevice()
        {
            if (Instruction.IsNullOrWhite())
            {
                return new DeviceInfo(SaveDeviceType) {Column = Column, Row = Row};
            }
            return new DeviceInfo(Instruction) {Column = Column, Row = Row};
        }
    }

    class SaveCommentInfo
    {
        public string Comment;
        public int Row;

        public SaveCommentInfo()
        {
        }

        public SaveCommentInfo(string comment, int row)
        {
            Comment = comment;
            Row = row;
        }
    }
}
