/*
 * Starts the ladder diagram editor, passing it the first command-line argument or an empty string.
 * Once no editor window remains open, it deletes the shared clipboard file.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PRIDERIO.Connectors {
    class Program {
        private const string CLIPBOARD_TMP_FILENAME = "TCB.tmp";

        /// <summary>
        /// Temp file in the application's startup folder, which Main deletes on exit.
        /// </summary>
        internal static string clipboardPath = Application.StartupPath + "\\" + CLIPBOARD_TMP_FILENAME;

        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main(string[] args) {

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            LadderDiagramEditor ladderDiagramEditor;
            if (args.Length == 0) {
                ladderDiagramEditor = new LadderDiagramEditor("");
            } else {
                ladderDiagramEditor = new LadderDiagramEditor(args[0]);
            }
            Application.Run(ladderDiagramEditor);

            // Application.Run returns when the editor closes. Any editor form still listed in
            // OpenForms keeps the clipboard file in place.
            Int32 openForms = 0;
            foreach (Form openForm in Application.OpenForms) {
                if (openForm is LadderDiagramEditor) {
                    openForms++;
                }
            }
            if (openForms == 0) {
                File.Delete(clipboardPath);
            }
        }
    }
}
