// Stand-in for the PLC at the far end of the serial line, which these machines lack. It holds a
// device memory set from its command line and answers the editor's ping and read frames
// (PRIDERIO.Debug.QSSerialCommunicate) from that memory, checking and sending the CRC.
//
// mono PlcStandIn.exe /tmp/ttyPLC X0=1 M5=1 D0=1234
using System;
using System.Collections.Generic;
using System.IO;
using PRIDERIO.Debug;
using ZALVOVAN;

namespace PlcStandIn
{
    public static class Program
    {
        private const byte BAD_CRC = 1;
        private const byte UNKNOWN_COMMAND = 2;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PlcStandIn.exe PORT [DEVICE=VALUE ...]");
                return 2;
            }
            // Bit devices and word devices, each by actual address.
            var memory = new[] { new Dictionary<int, int>(), new Dictionary<int, int>() };
            for (int i = 1; i < args.Length; i++)
            {
                string[] assignment = args[i].Split('=');
                var device = new GeneralIOInfo(assignment[0]);
                bool bit = (device.GetIOType() & PLCEnums.IOType.ContactArea) != 0;
                int value = int.Parse(assignment[1]);
                memory[bit ? 0 : 1][device.GetActualAddress()[0]] = bit ? (value != 0 ? 1 : 0) : value;
            }
            // One stream each way: a shared read and write buffer would send read bytes back.
            using (var input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var line = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                Func<int> readByte = () =>
                {
                    int b = input.ReadByte();
                    if (b < 0)
                    {
                        throw new EndOfStreamException();
                    }
                    return b;
                };
                Console.WriteLine("PLC stand-in listening on {0}", args[0]);
                try
                {
                    while (true)
                    {
                        byte[] answer = answer_frame(readByte, memory);
                        line.Write(answer, 0, answer.Length);
                        line.Flush();
                    }
                }
                catch (EndOfStreamException)
                {
                    return 0;
                }
            }
        }

        private static byte[] answer_frame(Func<int> readByte, Dictionary<int, int>[] memory)
        {
            byte command;
            byte[] request;
            try
            {
                request = QSSerialCommunicate.ReadFrame(readByte, out command);
            }
            catch (IOException)
            {
                return QSSerialCommunicate.CreateFrame(QSSerialCommunicate.ERROR, new[] { BAD_CRC });
            }
            switch (command)
            {
                case QSSerialCommunicate.PING:
                    return QSSerialCommunicate.CreateFrame(QSSerialCommunicate.PING, new byte[0]);
                case QSSerialCommunicate.READ:
                    var values = new byte[request.Length / 3 * 2];
                    for (int i = 0; i < request.Length / 3; i++)
                    {
                        int address = (request[i * 3 + 1] << 8) | request[i * 3 + 2];
                        int value;
                        memory[request[i * 3] == 0 ? 0 : 1].TryGetValue(address, out value);
                        values[i * 2] = (byte)(value >> 8);
                        values[i * 2 + 1] = (byte)value;
                    }
                    return QSSerialCommunicate.CreateFrame(QSSerialCommunicate.READ, values);
                default:
                    return QSSerialCommunicate.CreateFrame(QSSerialCommunicate.ERROR, new[] { UNKNOWN_COMMAND });
            }
        }
    }
}
