/*
 * Tests that a ladder editor's project survives being saved and reopened. JSON project files go
 * through the editor's file actions, and a bare cell map goes through the binary saver and loader.
 * Every test writes to fixed names in the system temp folder, so each run reuses the same paths. A
 * second editor instance checks that the recent-file list outlives the first one, and failed loads
 * are checked to leave the ladder and file path unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PRIDERIO.Connectors;
using PRIDERIO.Connectors.Modules;
using PRIDERIO.DeviceMap;
using PRIDERIO.Others;
using Xunit;
using static GarriRo.Tests.EditorTests;

namespace GarriRo.Tests
{
    public class ProjectFileTests
    {
        /// <summary>
        /// The same name always gives the same path, which lets the recent-files test compare paths
        /// built at different times.
        /// </summary>
        private static string temp(string name)
        {
            return Path.Combine(Path.GetTempPath(), name);
        }

        [Fact]
        public void Save_new_and_open_round_trip_the_project()
        {
            var editor = CompileTests.SampleLadder();
            // Adding a row, a row comment and a device comment means the round trip covers more
            // than the sample ladder alone.
            editor.MoveCursor(6, 0);
            editor.InsertRows(1);
            editor.SetRowComment("subroutines follow");
            editor.EditDeviceComments(new EditDeviceCommentArgs(new Dictionary<string, Comment> { { "Y0", new Comment("Motor", "main motor") } }));
            string[] before = snapshot(editor);
            string path = temp("garriro_a.json");

            editor.OnFileAction(new FileActionInfo(FileAction.SAVE, path));
            // NEW must drop device comments and reset the map to two rows, so the later load
            // provably restores from the file and not from memory.
            editor.OnFileAction(new FileActionInfo(FileAction.NEW));
            Assert.Equal("", editor.Devices.GetDeviceComment("Y0"));
            Assert.Equal(2, editor.CellMap.NumberOfRows);
            editor.OnFileAction(new FileActionInfo(FileAction.LOAD, path));

            Assert.Equal(before, snapshot(editor));
            Assert.Equal("Motor", editor.Devices.GetDeviceComment("Y0"));
            Assert.Equal("main motor", editor.Devices.GetDeviceDescription("Y0"));
            Assert.Equal(path, editor.FilePath);
            // The path that was just saved or loaded heads the recent-file list.
            Assert.Equal(path, editor.RecentFiles[0].FilePath);
        }

        [Fact]
        public void Recent_files_survive_a_restart_newest_first()
        {
            var editor = NewEditor();
            editor.OnFileAction(new FileActionInfo(FileAction.SAVE, temp("garriro_r1.json")));
            editor.OnFileAction(new FileActionInfo(FileAction.SAVE, temp("garriro_r2.json")));
            // Reloading r1 after saving r2 should move r1 back to the front.
            editor.OnFileAction(new FileActionInfo(FileAction.LOAD, temp("garriro_r1.json")));

            // A fresh editor can only see these entries if the first one stored them outside
            // itself.
            var restarted = NewEditor();

            Assert.Equal(temp("garriro_r1.json"), restarted.RecentFiles[0].FilePath);
            Assert.Equal(temp("garriro_r2.json"), restarted.RecentFiles[1].FilePath);
            // The reload must move the existing entry rather than add a duplicate.
            Assert.Equal(1, restarted.RecentFiles.Count(f => f.FilePath == temp("garriro_r1.json")));
        }

        [Fact]
        public void A_file_that_cannot_be_read_keeps_the_current_ladder()
        {
            var editor = NewEditor();
            Type(editor, 0, 0, "LD X0", "OUT Y0");
            string[] before = snapshot(editor);
            string broken = temp("garriro_broken.json");
            File.WriteAllText(broken, "{ broken");

            // Unreadable content gives an exception whose message contains this text, while a
            // missing file gives FileNotFoundException instead.
            Assert.Contains("Cannot open file", Assert.ThrowsAny<Exception>(() => editor.OnFileAction(new FileActionInfo(FileAction.LOAD, broken))).Message);
            Assert.ThrowsAny<FileNotFoundException>(() => editor.OnFileAction(new FileActionInfo(FileAction.LOAD, temp("garriro_missing.json"))));
            Assert.Equal(before, snapshot(editor));
            // The path stays empty because this editor never saved or successfully loaded a file.
            Assert.Equal("", editor.FilePath);
        }

        [Fact]
        public void A_cell_map_round_trips_through_the_binary_project_file()
        {
            var editor = CompileTests.SampleLadder();
            string path = temp("garriro_map.bin");

            // The binary format stores only the cell map, bypassing the editor's file actions.
            new ProjectFileSaver(path).Save(editor.CellMap);
            CellMap loaded = new ProjectFileLoader(path).Read();

            Assert.Equal(editor.CellMap.NumberOfRows, loaded.NumberOfRows);
            Assert.Equal("P0", loaded.RowAt(7).LeftLabel);
            Assert.True(loaded.VerticalLinkAt(new CellMapPosition(0, 0)));
            Assert.Equal("MOV\tK1\tD1", loaded.DeviceAt(new CellMapPosition(4, 9)).Instruction);

            // A file that holds anything but a cell map is refused before it is built.
            string other = temp("garriro_other.bin");
            using (var stream = File.Create(other))
            {
                // This is a well-formed stream whose root is a list, so only a type check can make
                // the load fail.
                new BinaryFormatter().Serialize(stream, new List<string> { "LD X0" });
            }
            Assert.Throws<SerializationException>(() => new ProjectFileLoader(other).Read());
        }
    }
}
