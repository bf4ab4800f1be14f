/*
 * Drives the main window through start-up, choosing devices, reading parts and closing, and checks
 * both the controls and the settings file the window writes. Each test runs inside Ui.Run. Modal
 * dialogs are handled by the function set in Ui.Answer, and the texts of the dialogs shown are
 * searched afterwards in Ui.Dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MidiControl.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Reads the file fresh each time, so an assertion sees what the window last wrote.
        /// </summary>
        private static string SettingsFile { get { return File.ReadAllText(Path.Combine(MainWindow.Folder, "Integra7ControlSettings.config")); } }

        [Fact]
        public void StartShowsTheVersionHistoryAndASecondInstanceIsRefused()
        {
            Ui.Run(() =>
            {
                // The version history shows at start; clearing its box is remembered.
                MainWindow.WriteSettings("");
                // The settings written just above hold no showVersionHistoryOnStartup key, so the
                // history opens; this answer unticks the dialog's first checkbox and accepts it.
                Ui.Answer = f => { if (f is FormVersionHistory) ((CheckBox)f.Controls.Cast<Control>().First(c => c is CheckBox)).Checked = false; return DialogResult.OK; };
                Form1Integra7 form = new Form1Integra7();
                form.Show();
                Assert.True(Ui.Until(() => Ui.Dialogs.Any(d => d.Contains("Version History"))));
                // Checked before the form closes, so the unticked box is already saved once the
                // dialog is accepted.
                Assert.Contains("<add key=\"showVersionHistoryOnStartup\" value=\"false\" />", SettingsFile);
                form.Close();

                // Another instance holds the program's mutex: Main says so and returns.
                using (ManualResetEvent release = new ManualResetEvent(false))
                {
                    // The thread runs Program's static constructor and then blocks on release, so
                    // whatever that constructor takes stays held by a live thread while Main runs
                    // below.
                    Thread first = new Thread(() => { RuntimeHelpers.RunClassConstructor(typeof(Form1Integra7).Assembly.GetType("MidiControl.Program").TypeHandle); release.WaitOne(); });
                    first.Start();
                    // WaitSleepJoin means the constructor has finished and the thread is now
                    // parked on release.
                    Ui.Until(() => first.ThreadState == ThreadState.WaitSleepJoin);
                    // Main runs on this thread, must find the mutex already taken, and returns
                    // after its message instead of opening a second window.
                    Ui.Call(typeof(Form1Integra7).Assembly.GetType("MidiControl.Program"), "Main");
                    release.Set();
                }
                Assert.Contains(Ui.Dialogs, d => d.Contains("Integra7Control is already running!"));
            });
        }

        [Fact]
        public void MidiOutDeviceUnlocksThePanelsAndIsRemembered()
        {
            Ui.Run(() =>
            {
                // There is no lastMidiDevice key here, so no out device is opened at start and the
                // search panel starts disabled.
                MainWindow.WriteSettings("    <add key=\"showVersionHistoryOnStartup\" value=\"false\" />\n");
                Form1Integra7 form = new Form1Integra7();
                form.Show();
                Panel search = Ui.Get<Panel>(form, "panelSearchResults");
                ComboBox outs = Ui.Get<ComboBox>(form, "comboBox_midiOutDevice");
                Assert.False(search.Enabled);
                Ui.Click(form, "buttonRefreshMidiDeviceList_Click");
                Assert.Equal(new[] { "INTEGRA-7" }, outs.Items.Cast<string>());
                // Setting the index from code is enough to open the device and enable the panel.
                outs.SelectedIndex = 0;
                Assert.True(search.Enabled);
                Assert.Equal("Midi Device INTEGRA-7 opened. ", MainWindow.Message(form));
                form.Close();
                // Checked after Close, which writes the settings file.
                Assert.Contains("<add key=\"lastMidiDevice\" value=\"INTEGRA-7\" />", SettingsFile);
            });
        }

        [Fact]
        public void MidiInDeviceAndDeviceIdDecideWhetherThePartsAreReadAndAreKept()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                ComboBox ins = Ui.Get<ComboBox>(form, "comboBox_midiInDevice");
                NumericUpDown deviceId = Ui.Get<NumericUpDown>(form, "numericUpDownDeviceId");
                Label status = Ui.Get<Label>(form, "labelPartsStatus");
                // (none) comes first so the in device can be switched off; it is the index 0
                // chosen below.
                Assert.Equal(new[] { "(none)", "INTEGRA-7" }, ins.Items.Cast<string>());

                // Device ID 18 addresses another unit: the read goes unanswered.
                deviceId.Value = 18;
                // With ID 18 the request goes to another unit and gets no reply, so the status
                // reports the failure and the title falls back to not read.
                Ui.Click(form, "buttonReadParts_Click");
                Assert.True(Ui.Until(() => status.Text.StartsWith("Could not read the part names")));
                Assert.Equal("Studio Set: (not read)", Ui.Get<Label>(form, "labelPartsTitle").Text);
                // 17 is the ID an out-of-range setting falls back to, and this read is answered.
                deviceId.Value = 17;
                Ui.Click(form, "buttonReadParts_Click");
                Assert.True(Ui.Until(() => status.Text.StartsWith("Read ")));

                ins.SelectedIndex = 0;
                // WinForms raises SelectionChangeCommitted only for changes the user makes, so the
                // handler is called directly after the index is set.
                Ui.Click(form, "comboBox_midiInDevice_SelectionChangeCommitted");
                Assert.Equal("No Midi In device selected - the part names can't be read.", status.Text);
                // Dropping the in device also closes the SysEx input.
                Assert.False(Ui.Get<Integra7SysEx>(form, "sysEx").IsInputOpen);

                // Closing saves the choices the settings file didn't hold.
                deviceId.Value = 20;
                form.Close();
                // Open's settings held no integra7DeviceId and had INTEGRA-7 as the in device;
                // both lines must now carry the values chosen above.
                Assert.Contains("<add key=\"integra7DeviceId\" value=\"20\" />", SettingsFile);
                Assert.Contains("<add key=\"lastMidiInDevice\" value=\"(none)\" />", SettingsFile);
            });
        }

        [Fact]
        public void AllNotesOffHelpAndCloseClosesTheDevices()
        {
            Ui.Run(() =>
            {
                Form1Integra7 form = MainWindow.Open();
                Ui.Click(form, "buttonAllNotesOff_Click");
                Assert.Equal("All notes off sent on all 16 channels.", MainWindow.Message(form));
                // The PDF must sit in the base folder for the Help click below to open it without
                // the not-found dialog.
                Assert.True(File.Exists(Path.Combine(MainWindow.Folder, "Integra7ControlHelp.pdf")));
                Ui.Click(form, "toolStripButtonHelp_Click");
                Assert.DoesNotContain(Ui.Dialogs, d => d.Contains("wasn't found"));

                Integra7SysEx sysEx = Ui.Get<Integra7SysEx>(form, "sysEx");
                form.Close();
                // The reference is taken before Close, so the input can still be checked
                // afterwards.
                Assert.False(sysEx.IsInputOpen);
            });
        }
    }
}
