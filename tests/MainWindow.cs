/*
 * Prepares and opens the main window for the tests: a settings file is written into the program's
 * base folder, then the form is built and shown. By default the call returns only once the parts
 * grid has been read. The other helpers fetch the form's grids and message label by name, and
 * reset a part's tone through the form's module link.
 */
using System.IO;
using System.Windows.Forms;

namespace MidiControl.Tests
{
    /// <summary>Opens the main window as the program does, on the stand-in's INTEGRA-7 ports.</summary>
    public static class MainWindow
    {
        /// <summary>
        /// The settings file and the help PDF the tests check for are both looked for in this
        /// folder.
        /// </summary>
        public static string Folder { get { return System.AppDomain.CurrentDomain.BaseDirectory; } }

        public static void WriteSettings(string appSettings)
        {
            // Replaces the whole file each time, so keys from an earlier test never carry over;
            // callers pass ready-indented add lines.
            File.WriteAllText(Path.Combine(Folder, "Integra7ControlSettings.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <appSettings>\n" + appSettings + "  </appSettings>\n</configuration>\n");
        }

        public static Form1Integra7 Open(string extraSettings = "", bool waitForParts = true)
        {
            // Names INTEGRA-7 as both the last out and in device and turns the version history
            // off, so Open goes straight on to reading the parts.
            WriteSettings("    <add key=\"lastMidiDevice\" value=\"INTEGRA-7\" />\n    <add key=\"lastMidiInDevice\" value=\"INTEGRA-7\" />\n" +
                          "    <add key=\"showVersionHistoryOnStartup\" value=\"false\" />\n" + extraSettings);
            Form1Integra7 form = new Form1Integra7();
            form.Show();
            // Waits for row 0's Tag as well as the rows, because a finished parts read is what
            // fills the Tag; the result of Until is not checked here.
            if (waitForParts) Ui.Until(() => Parts(form).Rows.Count > 0 && Parts(form).Rows[0].Tag != null);
            return form;
        }

        public static DataGridView Parts(Form1Integra7 form) { return Ui.Get<DataGridView>(form, "dgvParts"); }
        public static DataGridView Results(Form1Integra7 form) { return Ui.Get<DataGridView>(form, "dgvPreview"); }
        public static string Message(Form1Integra7 form) { return Ui.Get<Label>(form, "labelMessage").Text; }

        /// <summary>Sets a part's tone to bank 0:0 patch 1 on the module, so a later check sees what a job wrote.</summary>
        public static void ClearTone(Form1Integra7 form, int part)
        {
            ((Integra7Link)Ui.Call(form, "GetIntegra7Link")).Write(Integra7Link.StudioSetPart(part), Integra7Link.PartBankMsb, 0, 0, 0);
        }
    }
}
