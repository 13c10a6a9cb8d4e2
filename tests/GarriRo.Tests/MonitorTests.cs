/*
 * Runs serial monitoring over a real pseudo-terminal pair. The constructor starts socat and waits
 * for both links, and Dispose stops the processes and removes the links, so each test gets a fresh
 * line. One test starts a separate PLC program under mono with preset memory and reads states and
 * values through the editor. The other plays the PLC itself on the PLC end: it sends a corrupted
 * frame, then an error frame, then stays silent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PLCEnums;
using PRIDERIO.Connectors;
using PRIDERIO.Debug;
using PRIDERIO.DeviceMap;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    /// <summary>
    /// Each test joins two pseudo-terminals with socat: the editor's end and the PLC's end.
    /// </summary>
    public class MonitorTests : IDisposable
    {
        private const string EDITOR_PORT = "/tmp/ttyGarriRoTest";
        private const string PLC_PORT = "/tmp/ttyGarriRoTestPLC";
        /// <summary>
        /// _line is the socat process owned by this instance. _plc is set by start_plc and stays
        /// null until then.
        /// </summary>
        private readonly Process _line;
        private Process _plc;

        public MonitorTests()
        {
            // Links left by an earlier run would make the wait below end at once, before socat is
            // ready.
            remove_links();
            _line = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", PLC_PORT, EDITOR_PORT)) { UseShellExecute = false });
            // Polls up to 50 times at 100 ms, about five seconds, and goes on even if the links
            // never appear.
            for (int i = 0; i < 50 && !(File.Exists(PLC_PORT) && File.Exists(EDITOR_PORT)); i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // The PLC process is stopped before socat is killed, and the links are deleted last.
            stop_plc();
            _line.Kill();
            _line.WaitForExit();
            remove_links();
        }

        private static void remove_links()
        {
            File.Delete(EDITOR_PORT);
            File.Delete(PLC_PORT);
        }

        private void start_plc(params string[] memory)
        {
            // Climbs five directories from the test output directory to the root the PLC
            // executable path is built from.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            // Each memory argument, such as "X0=1", presets one device, and PLC_PORT tells the
            // program which end to open.
            _plc = Process.Start(new ProcessStartInfo("mono",
                Path.Combine(root, "stubs/PlcStandIn/bin/Debug/net48/PlcStandIn.exe") + " " + PLC_PORT + " " + string.Join(" ", memory))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading its first output line blocks until the program reports it is listening, so
            // monitoring cannot start too early.
            Assert.StartsWith("PLC stand-in listening", _plc.StandardOutput.ReadLine());
        }

        private void stop_plc()
        {
            // Covers tests that never started the process and a second call from Dispose.
            if (_plc != null && !_plc.HasExited)
            {
                _plc.Kill();
                _plc.WaitForExit();
            }
        }

        [Fact]
        public void Monitoring_shows_the_states_and_values_read_from_the_plc()
        {
            var editor = NewEditor();
            editor.InsertRows(1);
            Type(editor, 0, 0, "LD X0", "OUT Y0");
            // MOV D0 D1 puts D0 among the monitored devices, so its value can be read.
            Type(editor, 1, 0, "LD M8000", "MOV D0 D1");
            editor.SetPort(EDITOR_PORT, 9600);
            start_plc("X0=1", "D0=1234");

            editor.StartMonitoring();

            Assert.True(editor.IsMonitoring);
            Assert.True(editor.CellMap.DeviceAt(new CellMapPosition(0, 0)).GetDeviceState());
            // Y0 was not preset, so the coil reads off.
            Assert.False(editor.CellMap.DeviceAt(new CellMapPosition(0, 9)).GetDeviceState());
            Assert.Equal(1234, editor.Monitor.GetValue("D0"));

            editor.StopMonitoring();
            Assert.False(editor.IsMonitoring);
            stop_plc();
            // A restart with new memory is read fresh, and D0 = -5 comes back as a signed value.
            start_plc("X0=0", "D0=-5");
            editor.StartMonitoring();
            Assert.False(editor.CellMap.DeviceAt(new CellMapPosition(0, 0)).GetDeviceState());
            Assert.Equal(-5, editor.Monitor.GetValue("D0"));

            editor.StopMonitoring();
            stop_plc();
            // With no process answering, StartMonitoring throws and monitoring stays off.
            Assert.Contains("No answer", Assert.Throws<IOException>(() => editor.StartMonitoring()).Message);
            Assert.False(editor.IsMonitoring);
        }

        /// <summary>
        /// The test answers in place of the PLC: with a bad CRC, then with an error frame, then
        /// not at all.
        /// </summary>
        [Fact]
        public async Task Bad_crc_error_answers_timeouts_and_unknown_devices_fail_the_read()
        {
            // The link is opened on the editor end directly, without an editor.
            var link = new QSSerialCommunicate(EDITOR_PORT, 9600);
            var devices = new List<DeviceDebugInfo> { new DeviceDebugInfo(IOType.X, "X0", true, false, 0) };
            try
            {
                // Two streams on the PLC end, one to read requests and one to write answers;
                // FileShare.ReadWrite lets both stay open at once.
                using (var input = new FileStream(PLC_PORT, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var output = new FileStream(PLC_PORT, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    // For each prepared answer, the task reads one whole request frame, then
                    // writes the answer and flushes it.
                    Task plc = Task.Run(() =>
                    {
                        foreach (byte[] answer in new[]
                        {
                            corrupt(QSSerialCommunicate.CreateFrame(QSSerialCommunicate.READ, new byte[] { 0, 1 })),
                            QSSerialCommunicate.CreateFrame(QSSerialCommunicate.ERROR, new byte[] { 3 })
                        })
                        {
                            byte command;
                            // ReadFrame pulls bytes one at a time through input.ReadByte until it
                            // has a frame, and the command it returns is not checked.
                            QSSerialCommunicate.ReadFrame(input.ReadByte, out command);
                            output.Write(answer, 0, answer.Length);
                            output.Flush();
                        }
                    });
                    // The first read meets the corrupted frame and the second meets the ERROR
                    // frame with payload 3, reported as refused.
                    Assert.Contains("CRC", Assert.ThrowsAny<IOException>(() => link.ReadDebugMonitoring(devices)).Message);
                    Assert.Contains("refused", Assert.ThrowsAny<IOException>(() => link.ReadDebugMonitoring(devices)).Message);
                    await plc;
                }
                // Neither failed read wrote a value into the device.
                Assert.Equal(0, devices[0].Value);
                // Once the streams are closed nothing answers, so the ping fails and a read times
                // out.
                Assert.False(link.PingConnection());
                Assert.ThrowsAny<TimeoutException>(() => link.ReadDebugMonitoring(devices));

                var monitor = new MonitorDebug();
                monitor.InitSerial(EDITOR_PORT, 9600);
                // An address for the unknown Q5 device makes Monitoring return false rather than
                // throw.
                monitor.GetAddress(new List<DeviceDebugInfo> { new DeviceDebugInfo(IOType.None, "Q5", true, false, 0) });
                Assert.False(monitor.Monitoring());
                // Closes the monitor's own link before the finally block closes the other one.
                monitor.serialCommunicate.Close();
            }
            finally
            {
                link.Close();
            }
        }

        private static byte[] corrupt(byte[] frame)
        {
            // Inverting every bit of the last byte changes the frame in place so it fails its CRC
            // check, as the first read expects.
            frame[frame.Length - 1] ^= 0xFF;
            return frame;
        }
    }
}
