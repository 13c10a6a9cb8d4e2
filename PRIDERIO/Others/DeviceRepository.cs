/*
 * Holds one Operand for every addressable device name, built once in the constructor, and tracks
 * their comments, descriptions and usage counts. The comment setters look the name up first and
 * throw for unknown devices. They then raise CommentChangedEvent with the values the operand holds
 * afterwards. The usage path reports 1 or 0 instead of throwing. UpdateDevices copies comments in
 * from another operand list without raising any event.
 */
using System;
using System.Collections.Generic;
using PRIDERIO.Utilities;
using PRIDERIO.Operands;
using PLCEnums;

namespace PRIDERIO.Others
{
    public class DeviceRepository
    {
        /// <summary>
        /// Each key is a prefix letter plus a number, such as "D5999" or "I007". The constructor
        /// fills the dictionary with 21,630 entries.
        /// </summary>
        public Dictionary<string, Operand> DevicesDictionary = new Dictionary<string, Operand>();

        public event EventHandler<CommentChangedArgs> CommentChangedEvent;
        public event EventHandler<UsedChangedArgs> UsedChangedEvent;
        public DeviceRepository()
        {
            initializeDevices();
        }

        private void initializeDevices()
        {
            // V and Z run from 0 to 6. Every other prefix starts at 0 and ends one below its loop
            // bound, so D stops at D5999.
            for (int idx = 0; idx < 7; ++idx)
            {
                add_io('V', idx, IOType.V);
                add_io('Z', idx, IOType.Z);
            }
            for (int idx = 0; idx < 256; ++idx)
            {
                add_io('P', idx, IOType.P);
            }
            for (int idx = 0; idx < 512; ++idx)
            {
                // X and Y take their suffix from idx.ToOctalString() instead of the decimal index,
                // and the same 512 suffixes are used for both.
                string num = idx.ToOctalString();
                add_io('X', num, IOType.X);
                add_io('Y', num, IOType.Y);
            }
            for (int idx = 0; idx < 512; ++idx)
            {
                add_io('T', idx, IOType.T);
            }
            for (int idx = 0; idx < 256; ++idx)
            {
                add_io('C', idx, IOType.C);
            }
            for (int idx = 0; idx < 2048; ++idx)
            {
                add_io('F', idx, IOType.F);
                add_io('G', idx, IOType.G);
            }
            for (int idx = 0; idx < 256; ++idx)
            {
                // Pads to three digits: idx 7 becomes I007, and idx 255 stays I255.
                string num = idx.ToString("000");
                add_io('I', num, IOType.I);
            }
            for (int idx = 0; idx < 1024; ++idx)
            {
                add_io('S', idx, IOType.S);
            }
            for (int idx = 0; idx < 4096; ++idx)
            {
                add_io('A', idx, IOType.A);
            }
            for (int idx = 0; idx < 4096; ++idx)
            {
                add_io('M', idx, IOType.M);
            }
            for (int idx = 0; idx < 6000; ++idx)
            {
                add_io('D', idx, IOType.D);
            }
        }

        private void add_io(char ioChar, string ioNum, IOType ioType)
        {
            string ioName = string.Format("{0}{1}", ioChar, ioNum);
            // Dictionary.Add throws on a name that is already present, so two loops that produce
            // the same name would stop construction.
            DevicesDictionary.Add(ioName, Operand.CreateOperand(ioName, ioType));
        }
        private void add_io(char ioChar, int ioNum, IOType ioType)
        {
            add_io(ioChar, ioNum.ToString(), ioType);
        }

        private void validate_device(string name)
        {
            if (!DevicesDictionary.ContainsKey(name))
            {
                throw new Exception(String.Format("Not existing device '{0}'", name));
            }
        }
        /// <summary>
        /// A name of at least four characters that starts with K and has a capital letter as its
        /// third character loses its first two characters, so "K4M10" becomes "M10". The method
        /// then returns 1 if the result exists and 0 if not. Because name is passed by ref, the
        /// caller's variable holds the shortened name.
        /// </summary>
        public int validate_device_incre(ref string name)
        {
            // convert long ID -> short ID
            if(name.Length >= 4 
                && name[0] == 'K' 
                && name[2] >= 'A' && name [2] <= 'Z')
            {
                name = name.Substring(2);
            }
            if (!DevicesDictionary.ContainsKey(name))
            {
                return 0;
            }
            return 1;
        }
        public string GetDeviceComment(string name)
        {
            // Unknown names throw here, with the name in the message, before the indexer could
            // throw KeyNotFoundException.
            validate_device(name);
            return DevicesDictionary[name].GetShortComment();
        }
        public string GetDeviceDescription(string name)
        {
            validate_device(name);
            return DevicesDictionary[name].GetDescription();
        }

        public void SetCommentString(string name, string comment)
        {
            validate_device(name);
            DevicesDictionary[name].SetShortComment(comment);
            // The event carries the new comment together with the description already stored.
            onCommentChanged(name, comment, DevicesDictionary[name].GetDescription());
        }

        private void onCommentChanged(string name, string comment, string description)
        {
            if (CommentChangedEvent != null)
            {
                CommentChangedEvent(this, new CommentChangedArgs(name, comment, description));
            }
        }
        private void onUsedChanged(string name, int used)
        {
            if (UsedChangedEvent != null)
            {
                UsedChangedEvent(this, new UsedChangedArgs(name, used));
            }
        }
        public void SetDescription(string name, string description)
        {
            validate_device(name);
            DevicesDictionary[name].SetDescription(description);
            onCommentChanged(name, DevicesDictionary[name].GetShortComment(), description);
        }

        public void SetCommentAndDescription(string name, string comment, string description)
        {
            validate_device(name);
            DevicesDictionary[name].SetShortComment(comment);
            DevicesDictionary[name].SetDescription(description);
            onCommentChanged(name, comment, description);
        }

        /// <summary>
        /// Returns 1 after incrementing the count and raising UsedChangedEvent. Returns 0, with no
        /// event, when the name is unknown even after the K-prefix rewrite. The rewrite only
        /// changes this method's copy of the name.
        /// </summary>
        public int IncreDeviceUsed(string name)
        {
            if (validate_device_incre(ref name) == 1)
            {
                DevicesDictionary[name].IncrNumUsed();
                onUsedChanged(name, DevicesDictionary[name].GetNumUsed());
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same lookup as validate_device_incre but without the K-prefix rewrite, so "K4M10"
        /// returns 0 here.
        /// </summary>
        public int ValidateDeviceRef(string name)
        {
            if (!DevicesDictionary.ContainsKey(name))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Raises UsedChangedEvent once per device, 21,630 times, even for counts that were already
        /// 0.
        /// </summary>
        public void ClearDeviceUsed()
        {
            foreach (var kv in DevicesDictionary)
            {
                DevicesDictionary[kv.Key].SetNumUsed(0);
                onUsedChanged(kv.Key, DevicesDictionary[kv.Key].GetNumUsed());
            }
        }

        public void UpdateDevices(List<Operand> deviceList)
        {
            // Each operand is validated and then copied before the next one is checked. An unknown
            // name therefore throws after the earlier operands were already updated. No
            // CommentChangedEvent is raised.
            foreach (var op in deviceList)
            {
                validate_device(op.Name);
                DevicesDictionary[op.Name].SetShortComment(op.GetShortComment());
                DevicesDictionary[op.Name].SetDescription(op.GetDescription());
            }
        }

        public void ClearAllComments()
        {
            foreach (var kv in DevicesDictionary)
            {
                // Raises both events for every device. UsedChangedEvent reports whatever count
                // ClearComments leaves behind.
                DevicesDictionary[kv.Key].ClearComments();
                onCommentChanged(kv.Key, DevicesDictionary[kv.Key].GetShortComment(), DevicesDictionary[kv.Key].GetDescription());
                onUsedChanged(kv.Key, DevicesDictionary[kv.Key].GetNumUsed());                
            }
        }

        public Operand GetDevice(string devName)
        {
            // Unlike the Get methods above, an unknown name here throws the dictionary's
            // KeyNotFoundException.
            return DevicesDictionary[devName];
        }

        public List<Operand> GetCommentedOperands()
        {
            var commentedOp = new List<Operand>();
            foreach(var kv in DevicesDictionary)
            {
                var op = kv.Value;
                if(op.IsCommented())
                {
                    commentedOp.Add(op);
                }
            }
            return commentedOp;
        }
    }
}
