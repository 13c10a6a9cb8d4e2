using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using ZALVOVAN;

namespace PRIDERIO.Debug
{
    /// <summary>
    /// The serial link to the PLC. A frame is STX, a command byte, a payload length byte, the
    /// payload and a CRC-CCITT (polynomial 0x1021, seed InitialCrcValue.NonZero1) over command,
    /// length and payload, high byte first. Commands: 'P' ping (no payload, answered by an empty
    /// 'P'); 'R' read (three bytes a device: 0 for a bit or 1 for a word, then its actual address
    /// high byte first; answered by an 'R' with two bytes a device, its value high byte first);
    /// the PLC answers 'E' with one error byte to a frame it refuses.
    /// </summary>
    public class QSSerialCommunicate
    {
        public const byte STX = 0x02;
        public const byte PING = (byte)'P';
        public const byte READ = (byte)'R';
        public const byte ERROR = (byte)'E';
        /// <summary>
        /// Devices in one read frame; the length byte holds at most 255 payload bytes.
        /// </summary>
        private const int DEVICES_PER_FRAME = 80;

        private readonly SerialPort _serial_port;

        /// <summary>
        /// Not connected: ping and reads fail.
        /// </summary>
        public QSSerialCommunicate()
        {
        }

        public QSSerialCommunicate(string portName, int baudrate)
        {
            _serial_port = new SerialPort(portName, baudrate) { ReadTimeout = 1000, WriteTimeout = 1000 };
        }

        public bool PingConnection()
        {
            try
            {
                return exchange(PING, new byte[0]).Length == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills each Value from the PLC: 0 or 1 for a bit device, the value of a word device. A
        /// timeout, a bad CRC or an error answer throws.
        /// </summary>
        public bool ReadDebugMonitoring(List<DeviceDebugInfo> infos)
        {
            for (int first = 0; first < infos.Count; first += DEVICES_PER_FRAME)
            {
                int count = Math.Min(DEVICES_PER_FRAME, infos.Count - first);
                var request = new byte[count * 3];
                for (int i = 0; i < count; i++)
                {
                    int address = new GeneralIOInfo(infos[first + i].Name).GetActualAddress()[0];
                    request[i * 3] = (byte)(infos[first + i].Is_Bit ? 0 : 1);
                    request[i * 3 + 1] = (byte)(address >> 8);
                    request[i * 3 + 2] = (byte)address;
                }
                byte[] answer = exchange(READ, request);
                if (answer.Length != count * 2)
                {
                    throw new IOException("Bad read answer length. ");
                }
                for (int i = 0; i < count; i++)
                {
                    infos[first + i].Value = (short)((answer[i * 2] << 8) | answer[i * 2 + 1]);
                }
            }
            return infos.Count > 0;
        }

        public void Close()
        {
            if (_serial_port != null && _serial_port.IsOpen)
            {
                _serial_port.Close();
            }
        }

        public static ushort ComputeCrc(byte[] data, int offset, int count)
        {
            ushort crc = (ushort)InitialCrcValue.NonZero1;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// The frame of a command and its payload, CRC included.
        /// </summary>
        public static byte[] CreateFrame(byte command, byte[] payload)
        {
            var frame = new byte[payload.Length + 5];
            frame[0] = STX;
            frame[1] = command;
            frame[2] = (byte)payload.Length;
            Array.Copy(payload, 0, frame, 3, payload.Length);
            ushort crc = ComputeCrc(frame, 1, payload.Length + 2);
            frame[frame.Length - 2] = (byte)(crc >> 8);
            frame[frame.Length - 1] = (byte)crc;
            return frame;
        }

        /// <summary>
        /// Reads one frame from the stream: returns its command and payload, throws on a bad CRC.
        /// </summary>
        public static byte[] ReadFrame(Func<int> readByte, out byte command)
        {
            while (readByte() != STX)
            {
            }
            var header = new byte[] { (byte)readByte(), (byte)readByte() };
            command = header[0];
            var body = new byte[header[1] + 4];
            body[0] = header[0];
            body[1] = header[1];
            for (int i = 2; i < body.Length; i++)
            {
                body[i] = (byte)readByte();
            }
            ushort crc = (ushort)((body[body.Length - 2] << 8) | body[body.Length - 1]);
            if (crc != ComputeCrc(body, 0, header[1] + 2))
            {
                throw new IOException("Bad CRC. ");
            }
            var payload = new byte[header[1]];
            Array.Copy(body, 2, payload, 0, payload.Length);
            return payload;
        }

        private byte[] exchange(byte command, byte[] payload)
        {
            if (_serial_port == null)
            {
                throw new InvalidOperationException("The serial port is not set. ");
            }
            if (!_serial_port.IsOpen)
            {
                _serial_port.Open();
            }
            _serial_port.DiscardInBuffer();
            byte[] frame = CreateFrame(command, payload);
            _serial_port.Write(frame, 0, frame.Length);
            byte answerCommand;
            byte[] answer = ReadFrame(_serial_port.ReadByte, out answerCommand);
            if (answerCommand == ERROR)
            {
                throw new IOException(string.Format("The PLC refused the frame, error {0}. ", answer.Length > 0 ? answer[0] : 0));
            }
            if (answerCommand != command)
            {
                throw new IOException("Unexpected answer. ");
            }
            return answer;
        }
    }
}
