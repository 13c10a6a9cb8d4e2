/*
 * Event payloads that DeviceRepository raises: CommentChangedArgs carries a device's comment and
 * description after either one is set or cleared, and UsedChangedArgs carries its usage count
 * after a change.
 */
using System;

namespace PRIDERIO.Others
{
    public class CommentChangedArgs : EventArgs
    {
        public readonly string DeviceName;

        public readonly string NewComment;

        public readonly string NewDescription;

        public CommentChangedArgs(string name, string comment, string description)
        {
            this.DeviceName = name;
            this.NewComment = comment;
            this.NewDescription = description;
        }
    }
    public class UsedChangedArgs : EventArgs
    {
        public readonly string DeviceName;
        /// <summary>
        /// The repository reads this count back from the operand after the change, so it is 0 after
        /// ClearDeviceUsed.
        /// </summary>
        public readonly int Used;
        public UsedChangedArgs(string name, int used)
        {
            this.DeviceName = name;
            this.Used = used;
        }
    }
}
