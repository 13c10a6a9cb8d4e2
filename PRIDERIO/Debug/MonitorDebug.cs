/*
 * Wraps a serial link that polls live I/O values. InitSerial builds the communicator, and
 * GetAddress hands over the list of DeviceDebugInfo entries to read. Monitoring asks the
 * communicator to read into that list and then raises UpdateMonitor, and GetValue looks a value up
 * by name. The list set by GetAddress is the state every later call shares, so it has to be set
 * before Monitoring or GetValue can return anything other than zero.
 */
using System;
using System.Collections.Generic;

namespace PRIDERIO.Debug
{
    public class MonitorDebug
    {
        public string PortName;
        public int Baudrate;
        public bool StartDebug;
        public QSSerialCommunicate serialCommunicate = new QSSerialCommunicate();
        List<DeviceDebugInfo> deviceDebugInfos = new List<DeviceDebugInfo>();
        public MonitorDebug()
        {

        }

        /// <summary>
        /// Replaces the communicator created by the field initialiser, so the new port and baud
        /// rate only apply to calls made after this one.
        /// </summary>
        public void InitSerial(string port, int baudrate)
        {
            this.PortName = port;
            this.Baudrate = baudrate;
            this.serialCommunicate = new QSSerialCommunicate(PortName, Baudrate);
        }
        public bool PingConnection()
        {
            return serialCommunicate.PingConnection();
        }

        public void GetAddress(List<DeviceDebugInfo> debugInfos)
        {
            // GetRange makes a new list that holds the same DeviceDebugInfo objects, so a change
            // to an entry's Value is also seen through the caller's list.
            deviceDebugInfos = debugInfos.GetRange(0, debugInfos.Count);

        }
        public delegate void UpdateMonitoringHandler(object sender, UpdateMonitoringEventArgs e);
        public event UpdateMonitoringHandler UpdateMonitor;
        /// <summary>
        /// Returns false only when the read throws. A read that reports false still returns true,
        /// but UpdateMonitor is not raised.
        /// </summary>
        public bool Monitoring()
        {
            try
            {
                if (serialCommunicate.ReadDebugMonitoring(deviceDebugInfos))
                {
                    if (UpdateMonitor != null)
                        UpdateMonitor(this, new UpdateMonitoringEventArgs(0));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public int GetValue(string IOName)
        {
            foreach (DeviceDebugInfo info in deviceDebugInfos)
            {
                if (info.Name == IOName)
                {
                    return info.Value;
                }
            }
            // An unknown name returns 0, the same as an input that reads 0. When names are
            // duplicated, the first matching entry wins.
            return 0;
        }
    }
    public class UpdateMonitoringEventArgs : EventArgs
    {
        public int _status;
        public UpdateMonitoringEventArgs(int status)
        {
            _status = status;
        }
    }

    public class DeviceDebugInfo
    {
        public PLCEnums.IOType OPType;
        public bool Is_Bit;
        public string Name;
        public bool Is_Word;
        public int Value;
        public DeviceDebugInfo()
        {

        }
        public DeviceDebugInfo(PLCEnums.IOType ioType, string name, bool bit, bool word, int value)
        {
            OPType = ioType;
            Name = name;
            Is_Bit = bit;
            Is_Word = word;
            Value = value;
        }
    }
}
