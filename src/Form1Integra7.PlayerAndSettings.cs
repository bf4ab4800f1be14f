/*
 * Previews Integra-7 tones and stores the form's settings. threadOperation runs as the worker and
 * walks dgvPreviewList, sending bank select and program change for each row and then playing a
 * scale or a MIDI file. It reports progress only through shared status fields read by
 * updateThreadStatus via BeginInvoke, and it ends by posting stopThread. Grid clicks preview, send
 * or save one row, and preview is refused while the list worker is alive. midiDeviceSelect opens
 * the chosen output and enables panels by device name. Settings go to a mapped appSettings file;
 * Recent Patches stay in memory, while Saved Patches are written to that file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Configuration;
using System.Linq;

namespace MidiControl
{
    public partial class Form1Integra7 : Form
    {
        /// <summary>
        /// Plays every row of dgvPreviewList in order, pausing 500 ms between tones. It stops early
        /// when stopProcess turns true or when a MIDI file fails to play. The outer while runs a
        /// single pass, because the break after the for loop always leaves it. Whichever way the
        /// list ends, it posts the endOfList status and then stopThread to the UI thread.
        /// </summary>
        private void threadOperation()
        {
            // With no open output nothing is played, and no end status or stopThread is posted
            // from this run.
            if (!isMidiOpen)
            {
                String message = "No Midi Device is connected to Integra-7\n" + "Open a Midi Device connection to Integra-7 to proceed.";
                String title = "Midi Connection Error";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(message, title, buttons);
            }
            else
            {
                while (stopProcess == false)
                {
                    // The channel is chosen once per pass from the sound bank label. It is
                    // zero-based, so 0x0f is the 16th channel and part channel 1 becomes 0.
                    if (labelSoundBank.Text.Contains("Studio Set")) ccChnl = 0x0f;//"Studio Set" shown = Studio Set channel
                    else ccChnl = SelectedPartChannel() - 1;
                    for (int i = 0; i < dgvPreviewList.Count; i++)
                    {
                        // Each row holds "msb:lsb" at index 2, a 1-based program number at index 3
                        // and the tone name at index 4. For example, "87:64" with program "1"
                        // gives MSB 87, LSB 64 and MIDI program 0. A value that isn't a number
                        // makes uint.Parse throw on this thread.
                        String[] values = dgvPreviewList[i];
                        string msb = values[2].Split(':')[0];
                        string lsb = values[2].Split(':')[1];
                        string prg = values[3];
                        uint ccMsb = uint.Parse(msb);
                        uint ccLsb = uint.Parse(lsb);
                        uint ccPrg = uint.Parse(prg) - 1;
                        string toneName = values[4];

                        //Studio Sets are selected on channel 16
                        bool studioOut = ccMsb == 0x55;
                        // MSB 0x55 (85) marks a Studio Set, which always goes to channel 16
                        // whatever part is selected.
                        uint chnl = studioOut ? 0x0f : ccChnl;
                        Utilities.sendIntegra7BankSelect(mod, chnl, ccMsb, ccLsb);

                        // These fields are shared with the UI thread. They are written before the
                        // BeginInvoke below so that updateThreadStatus reads this row's values.
                        statusIndex = i;
                        statusPatch = ccPrg.ToString();
                        statusEvent = "patchUpdate";
                        statusDesc = ccMsb + "-" + ccLsb + ": " + toneName;
                        Thread.Sleep(20);
                        // The worker thread must not touch controls directly. The status fields
                        // are read on the UI thread by updateThreadStatus. BeginInvoke doesn't wait
                        // for it, so a UI thread waiting in stopThread can't block the worker.
                        this.BeginInvoke(updateThreadDelegate);
                        // Scale mode sends the program change itself. The file modes pass the
                        // program to playDryWetMidiFile instead.
                        Thread.Sleep(10);
                        if (radioButtonScale.Checked)
                        {
                            sendIntegra7PatchChange(mod, chnl, ccPrg);
                            int ccNotes = (int)numericUpDownNotes.Value;
                            // The scale is centred on note 60 and then shifted by whole octaves.
                            // For example, 13 notes give 60 - 6 = 54 to 60 + 6 = 66. With octave
                            // 1, scaleIndex is 12, so the notes sent run from 66 upward, one per
                            // valid step.
                            int scaleStart = 60 - (ccNotes / 2);
                            int scaleEnd = 60 + (ccNotes / 2);
                            int scaleOctave = (int)numericUpDownOctave.Value;
                            int scaleIndex = scaleOctave * 12;

                            int scaleDelayMs = Convert.ToInt32(Math.Round(numericUpDownDelay.Value, 0));
                            // The total is counted before the loop so that each progress update
                            // can show "step n of total".
                            int scaleTotalSteps = CountValidScaleSteps(scaleStart, scaleEnd);
                            int scaleCompleted = 0;

                            ccNote = (uint)(scaleStart + scaleIndex);
                            for (int scaleNote = scaleStart; scaleNote <= scaleEnd; scaleNote++)
                            {
                                // Only the loop counter is range-checked. The note actually sent
                                // is ccNote, which starts at scaleStart plus the octave offset and
                                // rises by one for each step that passes this check.
                                if (scaleNote >= 0 && scaleNote <= 127)
                                {
                                    statusNote = ccNote.ToString();
                                    this.BeginInvoke(updateThreadDelegate);
                                    scaleCompleted++;
                                    // The step index is copied into a local so the BeginInvoke
                                    // lambda sees this step's value rather than a later one.
                                    int capturedStepIndex = scaleCompleted;
                                    this.BeginInvoke(new Action(() => UpdateScaleProgress(capturedStepIndex, scaleTotalSteps, scaleDelayMs)));

                                    // This call blocks for twice the delay setting: it holds the
                                    // note for the delay, then waits again after the note off.
                                    sendIntegra7NoteOnOff(mod, ccChnl, ccNote, ccVel);

                                    // The last channel and note are kept so that stopThread can
                                    // send a velocity-0 note for them after the run.
                                    lastChannel = ccChnl;
                                    lastNote = ccNote;
                                    ccNote ++;
                                }
                                // stopProcess is checked after every note, so a stop request ends
                                // the scale within one note's timing.
                                if (stopProcess == true) break;
                            }
                        }
                        else {
                            if (radioButtonSamplePiano.Checked)
                            {
                                uint sampleChannel = previewChannel;
                                string midiFile = projectBasePath + "PianoTest.mid";
                                // The last argument is false for Studio Set rows, matching the
                                // flag used by the grid's Play path. A false return ends the whole
                                // list, not just this row.
                                if (!playDryWetMidiFile(midiFile, sampleChannel, ccPrg, !studioOut)) break;//Sample Music Piano
                            }
                            else if (radioButtonSampleDrum.Checked)
                            {
                                uint sampleChannel = previewChannel;
                                string midiFile = projectBasePath + "DrumTest.mid";
                                if (!playDryWetMidiFile(midiFile, sampleChannel, ccPrg, !studioOut)) break;//Sample Music Drum
                            }
                            else if (radioButtonUserPiano.Checked)
                            {
                                uint sampleChannel = previewChannel;
                                if (!playDryWetMidiFile(userMidi, sampleChannel, ccPrg, !studioOut)) break;//User Music Piano
                            }
                            else if (radioButtonUserDrum.Checked)
                            {
                                uint sampleChannel = previewChannel;
                                if (!playDryWetMidiFile(userMidi, sampleChannel, ccPrg, !studioOut)) break;//User Music Drum
                            }
                        }
                        // The pause comes before the stop check, so a stop request during playback
                        // still waits up to half a second here.
                        Thread.Sleep(500);//pause between tones
                        if (stopProcess == true) break;
                    }
                    break;
                }
                statusEvent = "endOfList";
                statusDesc = "";
                this.BeginInvoke(updateThreadDelegate);
                // stopThread sets the message label, so it runs on the UI thread. By then the
                // worker has ended or is ending, so its Join returns at once.
                this.BeginInvoke(new MethodInvoker(stopThread));
            }

        }//threadOperation

        /// <summary>
        /// Runs on the UI thread as the target of updateThreadDelegate. It acts on whatever
        /// statusEvent holds when it runs. An unknown event does nothing.
        /// </summary>
        private void updateThreadStatus()
        {
            if (statusEvent.Equals("endOfList"))
            {
                // endOfList resets the list button, the progress bar and the time label, and hides
                // the playback progress.
                buttonSB.Text = "Play Entire List";
                UpdatePlayEntireListButton();
                progressBarPatch.Value = 0;
                labelPlaybackProgress.Text = "0:00 / 0:00";
                SetPlaybackProgressVisible(false);
            }
            else if (statusEvent.Equals("buttonStop"))
            {
                buttonSB.Refresh();
            }
            else if (statusEvent.Equals("patchUpdate"))
            {
                // statusIndex is zero-based, so the label shows row 1 for index 0. statusNote
                // keeps the last scale note, so in file modes it shows a note from an earlier
                // scale run or its initial value.
                labelSoundBank.Text = "Playing " + (statusIndex + 1) + ": " + statusDesc + ", Patch=" + statusPatch + ", Note=" + statusNote;
                // The current row is shaded light gray, and the previous row's default colour is
                // restored. Only the row directly before is reset, which matches the list being
                // played in order.
                dgvPreview.Rows[statusIndex].Cells[pvRow].Style.BackColor = Color.LightGray;
                dgvPreview.Rows[statusIndex].DefaultCellStyle.BackColor = Color.LightGray;
                if (statusIndex > 0) dgvPreview.Rows[statusIndex - 1].DefaultCellStyle.BackColor = defaultGridBackColor;
            }
        }//updateThreadStatus

        /// <summary>
        /// Waits for the worker to end, then resets the shared playback state. It is posted by
        /// threadOperation when the list finishes and may also be called from the UI.
        /// </summary>
        private void stopThread()//Command to stop thread
        {
            if (workerThread != null)
            {
                // A thread cannot usefully Join itself, so the wait is skipped when stopThread
                // happens to run on the worker.
                bool isWorker = Thread.CurrentThread == workerThread;
                if (workerThread.IsAlive && !isWorker)
                {
                    // The worker gets 3 seconds to notice stopProcess and leave its loops before
                    // Abort is tried. Any exception from Abort is swallowed.
                    if (!workerThread.Join(3000))
                    {
                        Console.WriteLine("workerThread did not stop cooperatively in time; aborting.");
                        try { workerThread.Abort(); } catch (Exception) { }
                    }
                }
                workerThread = null;
            }
            // stopProcess goes back to false so the next run of threadOperation isn't stopped at
            // once.
            stopProcess = false;
            statusIndex = 0;
            labelMessage.Text = "Stopped playing Integra7, " + ss;

            if (mod != null)
            {
                // Sends a note on and off with velocity 0 for the last scale note. A velocity-0
                // note on counts as a note off in MIDI, so a note still sounding is released. This
                // call blocks the calling thread for twice the delay setting.
                sendIntegra7NoteOnOff(mod, lastChannel, lastNote, 0);
            }
        }//stopThread

        /// <summary>
        /// Acts on a click in one of the preview grid's button columns: Play previews the row, Send
        /// passes it to SendSearchResultPatch, and Save adds it to Saved Patches. Studio Set rows
        /// (MSB "85") get only a message for Play and Save.
        /// </summary>
        private void dgvPreview_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            int col = e.ColumnIndex;
            int row = e.RowIndex;
            if (labelSoundBank.Text.Contains("Studio Set")) ccChnl = 0x0f;//"Studio Set" shown = Studio Set channel
            else ccChnl = SelectedPartChannel() - 1;
            // A header click gives row -1 and is ignored below. The grid's empty new row has no
            // values to parse, so it is skipped.
            if (row > -1 && dgvPreview.Rows[row].IsNewRow) return;
            if (row > -1)
            {
                string finalRow = (string)dgvPreview.Rows[e.RowIndex].Cells[pvRow].Value;
                string patchNumber = tryParseString(dgvPreview.Rows[e.RowIndex].Cells[pvPatch].Value);
                string midi = (string)dgvPreview.Rows[e.RowIndex].Cells[pvBank].Value;
                // The bank cell must hold "msb:lsb". Without a colon, p[1] throws an
                // IndexOutOfRangeException.
                var p = midi.Split(':');
                string msb = p[0];
                string lsb = p[1];
                string toneName = (string)dgvPreview.Rows[e.RowIndex].Cells[pvName].Value;
                string pn = tryParseString(dgvPreview.Rows[e.RowIndex].Cells[pvList].Value);
                if ((col == pvPlay || col == pvSave) && msb.Trim() == "85")
                {
                    string verb = col == pvPlay ? "Play" : "Save";
                    labelMessage.Text = verb + " isn't used for Studio Sets - press Send to select the Studio Set (the Studio Set panel then shows its 16 parts).";
                }
                else if (col == pvPlay)//Play
                {
                    if (expansionSlotsDialogOpen) { ShowExpansionSlotsDialogActiveMessage(); return; }
                    // A true bool in the Play cell's Tag marks a row whose expansion isn't
                    // identified. Such a row is refused with a message instead of being played.
                    if (dgvPreview.Rows[e.RowIndex].Cells[pvPlay].Tag is bool && (bool)dgvPreview.Rows[e.RowIndex].Cells[pvPlay].Tag)
                    {
                        ShowExpansionNotIdentifiedMessage();
                        return;
                    }
                    if (!isMidiOpen)
                    {
                        String message = "No Midi Device is connected to Integra-7\n" + "Open a Midi Device connection to Integra-7 to proceed.";
                        String title = "Midi Connection Error";
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        DialogResult result = MessageBox.Show(message, title, buttons);
                    }
                    else
                    {
                        // A single preview and the list worker would both send to the device, so
                        // previewing is refused while the worker is alive.
                        if (workerThread != null && workerThread.IsAlive)
                        {
                            MessageBox.Show("Please stop \"Play Entire List\" before previewing a single patch.", "Preview In Progress");
                            return;
                        }
                        //While a preview is playing, the Play Patch button turns into "Stop Patch": stop the preview instead of starting another one.
                        if (isPatchPlaybackActive) { StopPatchPreview(); labelMessage.Text = "Preview stopped."; return; }
                        // ShowPreviewOptions gets a callback that repeats this same click. A false
                        // return ends this click without sending anything.
                        if (!ShowPreviewOptions(this, () => dgvPreview_CellClick(sender, e), "row " + finalRow + " - " + toneName)) return;
                        ccChnl = (msb.Trim() == "85") ? 0x0f : SelectedPartChannel() - 1;
                        // Patch numbers are 1-based in the grid. A value below 1 can't be turned
                        // into a program number, so it stops the preview with an error message.
                        uint patch = ParsePatchNumber(patchNumber);
                        if (patch < 1)
                        {
                            labelMessage.Text = "Error: row " + finalRow + " doesn't have a valid patch number.";
                            return;
                        }
                        string fullname = toneName;

                        labelSoundBank.Text = "Row " + finalRow + ": Patch " + fullname + " sent to Integra7.";
                        // Refresh paints the label now, because the MIDI calls that follow run on
                        // the UI thread before it can repaint.
                        labelSoundBank.Refresh();
                        Utilities.sendIntegra7BankSelect(mod, ccChnl, uint.Parse(msb.Trim()), uint.Parse(lsb.Trim()));
                        // The same 20 ms pause sits between bank select and program change on
                        // every path in this file.
                        Thread.Sleep(20);
                        uint ccPatch = patch - 1;
                        sendIntegra7PatchChange(mod, ccChnl, ccPatch);
                        // AddToRecentTones ignores the call while the list worker is alive; the
                        // check above already returns in that case.
                        AddToRecentTones(uint.Parse(msb.Trim()), uint.Parse(lsb.Trim()), patch, toneName);
                        if (radioButtonScale.Checked)
                        {
                            // The scale preview is given the zero-based form of previewChannel,
                            // while the file preview below takes previewChannel as it is.
                            StartScalePreview(previewChannel - 1, fromGrid: true);
                        }
                        else {
                            uint patchChannel = previewChannel;
                            string midiFile = null;
                            if (radioButtonSamplePiano.Checked) { patchChannel = previewChannel; midiFile = projectBasePath + "PianoTest.mid"; }
                            else if (radioButtonSampleDrum.Checked) { patchChannel = previewChannel; midiFile = projectBasePath + "DrumTest.mid"; }
                            else if (radioButtonUserPiano.Checked) { patchChannel = previewChannel; midiFile = userMidi; }
                            else if (radioButtonUserDrum.Checked) { patchChannel = previewChannel; midiFile = userMidi; }
                            // midiFile stays null when none of the file radio buttons is checked,
                            // and then nothing plays after the program change.
                            if (midiFile != null)
                            {
                                // The same start as the Recent Patches Play button; no program change
                                // re-send for Studio Sets.
                                StartFilePreview(midiFile, patchChannel, ccPatch, msb.Trim() != "85");
                            }
                        }
                    }
                }
                else if (col == pvSend)//Send
                {
                    SendSearchResultPatch(e.RowIndex, finalRow, msb, lsb, patchNumber, toneName);
                }
                else if (col == pvSave)//Save
                {
                    try
                    {
                        // Convert.ToUInt32 throws on text that isn't a number. The catch turns
                        // that into a message, and the grid style is restored either way.
                        uint ms = Convert.ToUInt32(msb);
                        uint ls = Convert.ToUInt32(lsb);
                        uint pg = Convert.ToUInt32(patchNumber);
                        saveGridPatch(ms, ls, pg, toneName);
                    }
                    catch (Exception ex)
                    {
                        labelMessage.Text = "Error saving patch: " + ex.Message;
                    }
                    //Restore the grid's style
                    restoreDgvPreviewStyle();
                }
            }
        }//dgvPreview_CellClick

        /// <summary>
        /// Sends a MIDI program change. Channel and patch are zero-based: channel 2 with patch 5
        /// gives (5 &lt;&lt; 8) + 0xC0 + 2 = 0x05C2. Values above their MIDI ranges aren't masked
        /// and would spill into the neighbouring bits.
        /// </summary>
        private void sendIntegra7PatchChange(MidiOutDevice mod, uint channel, uint patch)
        {
            uint secondDataByte = 0;
            // Packs a short MIDI message as the output call expects it: status byte in bits 0-7,
            // first data byte in bits 8-15, second data byte in bits 16-23. The second data byte
            // stays 0 because a program change carries only one data byte.
            uint msg = (secondDataByte << 16);
            msg = msg + (patch << 8);
            msg = msg + 0xC0 + channel;
            mod.SendCCMsg(msg);
        }

        /// <summary>
        /// Sends a note on, waits for the delay setting, sends the note off and waits again, so the
        /// caller is blocked for twice the delay. For example, a delay of 250 gives 500 ms per
        /// note. Nothing is sent when encoding the note on returns 0.
        /// </summary>
        private void sendIntegra7NoteOnOff(MidiOutDevice mod, uint channel, uint note, uint velocity)
        {
            uint noteOnMsg = MidiDeviceImpl.encodeMidiMessage("NT-ON", channel, note, velocity);
            uint noteOffMsg = MidiDeviceImpl.encodeMidiMessage("NT-OFF", channel, note, velocity);

            // The decimal delay value is rounded to whole milliseconds for Thread.Sleep.
            int ccDelay = Convert.ToInt32(Math.Round(numericUpDownDelay.Value, 0));

            if (noteOnMsg != 0)
            {
                mod.SendCCMsg(noteOnMsg);    // Send note on message using the mod object
                Thread.Sleep(ccDelay);      // Delay between note on and note off
                mod.SendCCMsg(noteOffMsg);    // Send note off message using the mod object
                Thread.Sleep(ccDelay);      // Delay
            }
        }//sendIntegra7NoteOnOff

        /// <summary>
        /// Returns true only when one particular user profile folder exists on this computer.
        /// midiDeviceSelect uses it to enable the panels without an open device.
        /// </summary>
        private bool IsDeveloperMachine()
        {


            string userDirectory = @"C:\Users\ObteZo";
            return Directory.Exists(userDirectory);
        }

        /// <summary>
        /// Closes any open output, refreshes the device lists and opens the first output whose name
        /// equals midiOutDevice, with the "Out: " prefix removed. The panels are disabled first and
        /// are enabled only when the opened device's name contains "integra" in any case, or on the
        /// machine IsDeveloperMachine accepts. isMidiOpen is false until an open succeeds. Any
        /// exception ends up as a message label instead of propagating.
        /// </summary>
        private void midiDeviceSelect(string midiOutDevice)
        {
            isMidiOpen = false;
            try
            {
                //CLOSE ALL PANELS TILL WE ARE SURE...
                panelOption2.Enabled = false;
                panelPreviewOptions.Enabled = false;
                panelSearchResults.Enabled = false;
                panelSoundBank.Enabled = false;
                //OUTPUT DEVICES
                MidiDeviceAbstract.ConfigMidiDevices(midiInDevices, midiOutDevices);
                //CONNECT TO MIDI DEVICES
                midiOutDevice = midiOutDevice.Replace("Out: ", "");
                if (mod != null)
                {
                    mod.MidiOutClose();
                    isMidiOpen = false;
                }
                mod = null;
                isMidiOpen = false;

                // Names must match exactly. If a matching device fails to open, the search goes
                // on, so a later device with the same name can still be opened.
                for (int mo = 0; mo < midiOutDevices.Count; mo++)
                {
                    mod = (MidiOutDevice)midiOutDevices[mo];
                    if (mod.deviceName.Equals(midiOutDevice))
                    {
                        deviceId = mod.deviceId;
                        deviceName = mod.deviceName;
                        if (mod.MidiOutOpen())
                        {
                            isMidiOpen = true;
                            handle = mod.handle;
                            if (deviceName.ToLower().Contains("integra")) 
                            {
                                panelOption2.Enabled = true;
                                panelPreviewOptions.Enabled = true;
                                panelSearchResults.Enabled = true;
                                panelSoundBank.Enabled = true;
                            }
                            break;
                        }//if midi connect good
                    }//if matches
                }//for
                // The loop leaves mod at the last device it looked at; one that didn't open is dropped.
                if (!isMidiOpen) mod = null;

                //IF YOU ARE CONNECTED
                if (isMidiOpen)
                {
                    labelMessage.Text = "Midi Device " + deviceName + " opened. ";
                    labelMessage.Refresh();

                    // The Windows GS wavetable synth can only play General MIDI tones, so every
                    // Integra-7 panel and grid is disabled for it. lastMidiDevice is cleared so
                    // SaveSettings doesn't store it as the device to reopen.
                    if (deviceName.Equals("Microsoft GS Wavetable Synth"))
                    {
                        lastMidiDevice = "";
                        //Show a list of 128 tones for this device.
                        string message = "You selected Microsoft WaveSynth MIDI device.\n\n" +
                            "You will only be able to preview General MIDI tones (1-128)\n\n" +
                            "Select YES to view a list of General Midi tones.";
                        string caption = "Microsoft GS Wavetable Synth";
                        string url = "https://global.oup.com/us/companion.websites/9780199742769/resources/pdf/12-1_general_MIDI_sounds.pdf";
                        if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            // Shell execute opens the reference document with the default handler,
                            // not as a child program of this form.
                            System.Diagnostics.Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                        }
                        panelOption2.Enabled = false;
                        panelPreviewOptions.Enabled = false;
                        panelSoundBank.Enabled = false;
                        panelSearchResults.Enabled = false;
                        gvIntegra7.Enabled = false;
                        dgvPreview.Enabled = false;
                        nudMSB.Enabled = false;
                        nudLSB.Enabled = false;
                    }
                    else
                    {
                        // Any other opened device is remembered for the next launch, but only a
                        // name containing "integra" re-enables the controls. Other devices are
                        // left with the panels disabled at the start of this method.
                        lastMidiDevice = deviceName;
                        if (deviceName.ToLower().Contains("integra"))
                        {
                            panelOption2.Enabled = true;
                            panelPreviewOptions.Enabled = true;
                            panelSoundBank.Enabled = true;
                            panelSearchResults.Enabled = true;
                            gvIntegra7.Enabled = true;
                            dgvPreview.Enabled = true;
                            nudMSB.Enabled = true;
                            nudLSB.Enabled = true;
                        }
                    }
                }
                //BUT YOU ARE NOT CONNECTED, FOR WHATEVER REASON, IF DEVELOPER...
                else
                {
                    if (IsDeveloperMachine())
                    {
                        labelMessage.Text = "ObteZo recognized as user and not required Integra-7 connection";
                        labelMessage.Refresh();
                        panelOption2.Enabled = true;
                        panelPreviewOptions.Enabled = true;
                        panelSearchResults.Enabled = true;
                        panelSoundBank.Enabled = true;
                        gvIntegra7.Enabled = true;
                        dgvPreview.Enabled = true;
                        nudMSB.Enabled = true;
                        nudLSB.Enabled = true;

                    }
                    else
                    {
                        labelMessage.Text = "Error: Midi output device " + midiOutDevice + " not found.  Connect to Integra-7 to enable all panels.";
                        labelMessage.Refresh();
                    }
                }
            }
            catch (Exception exc)
            {
                labelMessage.Text = "Error Opening Midi Device: " + exc.Message;
            }
        }

        /// <summary>
        /// Refills the output device combo from a fresh device scan. When lastMidiDevice is empty
        /// or not in the list, the combo text is cleared; otherwise the text is left as it is.
        /// </summary>
        private void getMidiDevicesToComboBox()
        {
            MidiDeviceAbstract.ConfigMidiDevices(midiInDevices, midiOutDevices);
            comboBox_midiOutDevice.Items.Clear();
            bool ok = false;
            for (int mo = 0; mo < midiOutDevices.Count; mo++)
            {
                MidiOutDevice midiOutDev = (MidiOutDevice)midiOutDevices[mo];
                comboBox_midiOutDevice.Items.Add(midiOutDev.deviceName);
                if (lastMidiDevice.Equals("") == false)
                {
                    if (lastMidiDevice.Equals(midiOutDev.deviceName)) ok = true;
                }
            }//for
            if (ok == false) comboBox_midiOutDevice.Text = "";
        }//getMidiDevicesToComboBox


        private void buttonRefreshMidiDeviceList_Click(object sender, EventArgs e)
        {
            getMidiDevicesToComboBox();
            // Both the output and the input lists are rebuilt, so a device plugged in after
            // startup shows up in each.
            getMidiInDevicesToComboBox();
        }//buttonRefreshMidiDevices_Click

        /// <summary>
        /// Opens the device named in the combo whenever its value changes. An empty name, including
        /// one left after removing the "Out: " prefix, keeps the current connection.
        /// </summary>
        private void comboBox_midiOutDevice_SelectedValueChanged(object sender, EventArgs e)
        {
            string midiDevice = comboBox_midiOutDevice.Text.Trim();
            midiDevice = midiDevice.Replace("Out: ", "");
            if (midiDevice.Length > 0)
            {
                if (mod != null)
                {
                    mod.MidiOutClose();
                    isMidiOpen = false;
                }
                //OPEN NEW DEVICE
                midiDeviceSelect(midiDevice);
            }

        }//comboBox_midiOutDevice_SelectedValueChanged

        private void checkBoxRemoveUserTones_CheckedChanged(object sender, EventArgs e)
        {
            // The grid is rebuilt on every change. The colour legend is shown only when user tones
            // are being displayed.
            loadGridview();
            
            if (checkBoxRemoveUserTones.Checked == false)
                labelMessage.Text = "USER tones are shown in BLUE. Roland PRESET tones are shown in BLACK.";
        }//checkBoxRemoveUserTones_CheckedChanged

        /// <summary>
        /// A missing key gives "" rather than null, so callers can test Length and parse without
        /// null checks.
        /// </summary>
        private string GetSetting(AppSettingsSection section, string key)
        {
            KeyValueConfigurationElement element = section.Settings[key];
            return element == null ? "" : element.Value;
        }//GetSetting

        /// <summary>
        /// Maps the settings file in projectBasePath, so settings live beside the project rather
        /// than in the usual application config. The file is created with an empty appSettings
        /// section on first use, so the mapped open always has a file to read.
        /// </summary>
        private System.Configuration.Configuration OpenSettingsConfiguration()
        {
            string configPath = Path.Combine(projectBasePath, configFileName);

            if (!File.Exists(configPath))
            {
                File.WriteAllText(configPath,
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                    "<configuration>\r\n" +
                    "  <appSettings>\r\n" +
                    "  </appSettings>\r\n" +
                    "</configuration>\r\n");
            }//if

            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }//OpenSettingsConfiguration

        /// <summary>
        /// Reads every stored setting into fields, falling back to defaults for missing or
        /// out-of-range values. This must run before the grids exist, which is why expansion slots
        /// are applied without refreshing them. Saved Patches are loaded here, while Recent Patches
        /// always start empty.
        /// </summary>
        private void LoadSettings()
        {
            System.Configuration.Configuration config = OpenSettingsConfiguration();
            AppSettingsSection appSection = config.AppSettings;

            lastMidiDevice = GetSetting(appSection, "lastMidiDevice");
            lastMidiInDevice = GetSetting(appSection, "lastMidiInDevice");
            backupFolder = GetSetting(appSection, "backupFolder");
            // Any value other than "false", in any case, means true, so a missing key shows the
            // version history.
            showVersionHistoryOnStartup = !string.Equals(
                GetSetting(appSection, "showVersionHistoryOnStartup"), "false", StringComparison.OrdinalIgnoreCase);

            // Device IDs outside 17-32, or text that isn't a number, fall back to 17.
            if (!int.TryParse(GetSetting(appSection, "integra7DeviceId"), out integra7DeviceId) ||
                integra7DeviceId < 17 || integra7DeviceId > 32)
                integra7DeviceId = 17;

            //User Studio Set slots (`|`-encoded, one per slot).
            {
                bool legacyUserSetData = false;
                // Only a value in 17-57 is kept. A missing key gives 17 with the slots kept. A
                // non-empty value that is out of range or not a number gives 17 and also clears
                // all eight slots below.
                if (!int.TryParse(GetSetting(appSection, "userStudioSetFirst"), out userStudioSetFirst) ||
                    userStudioSetFirst < 17 ||
                    userStudioSetFirst > 57)
                {
                    //An out-of-range stored value discards the saved slots.
                    legacyUserSetData = GetSetting(appSection, "userStudioSetFirst").Length > 0;
                    userStudioSetFirst = 17;
                }
                for (int sl = 0; sl < 8; sl++)
                {
                    string raw = GetSetting(appSection, "userStudioSet" + (sl + 1));
                    // Each slot is stored as "flag|name". "1|Live" gives a defined slot named
                    // Live, and "0|" or a missing key gives an undefined slot with an empty name.
                    // A value with nothing before the bar is never defined.
                    int bar = raw.IndexOf('|');
                    userStudioSets[sl] = new UserStudioSet
                    {
                        Defined = bar > 0 && raw.Substring(0, bar) == "1",
                        Name = bar >= 0 ? raw.Substring(bar + 1) : ""
                    };
                }
                if (legacyUserSetData)
                    for (int sl = 0; sl < 8; sl++) userStudioSets[sl] = new UserStudioSet();
                //If the first slot is at the top of the range while no slot is defined, start at the bottom instead.
                if (userStudioSetFirst == 57 &&
                    !userStudioSets.Any(u => u != null && u.Defined))
                    userStudioSetFirst = 17;

                //Studio Set names.
                for (int sl = 0; sl < 64; sl++)
                {
                    string raw = GetSetting(appSection, "studioSetName" + (sl + 1));
                    // An empty or missing name is held as null, which SaveSettings writes back as
                    // no key at all.
                    studioSetNames[sl] = raw.Length > 0 ? raw : null;
                }
            }

            for (int sl = 0; sl < 4; sl++) expansionSlotCodes[sl] = 0;
            for (int sl = 0; sl < 4; sl++)
            {
                string raw = GetSetting(appSection, "integra7Slot" + (sl + 1));
                // Code 0 stands for an empty slot. Any other code is kept only if
                // Integra7Expansions knows it; otherwise the older "from|to" key is tried.
                if (int.TryParse(raw, out int code) && (code == 0 || Integra7Expansions.ByCode(code) != null))
                {
                    expansionSlotCodes[sl] = code;
                }
                else
                {
                    string[] legacy = GetSetting(appSection, "integra7Expansion" + (sl + 1)).Split('|');
                    // The older format needs exactly two parts and a positive first number. That
                    // number is looked up as a tone row to find the expansion code. Anything else
                    // leaves the slot at 0.
                    if (legacy.Length == 2 && int.TryParse(legacy[0], out int toneFrom) && toneFrom > 0)
                    {
                        Integra7Expansion exp = Integra7Expansions.ByToneRow(toneFrom);
                        if (exp != null) expansionSlotCodes[sl] = exp.Code;
                    }
                }
            }
            // refreshGrids: false applies the slots without touching the grids, which don't exist
            // yet while the settings are being loaded.
            ApplyExpansionSlotCodes(refreshGrids: false);

            gridSavedPatches = new List<SavedIntegra7Patch>();
            // Keys savedPatch1 to savedPatchN are read in order. Gaps are skipped, and a value
            // that FromSettingValue can't read is dropped without a message.
            for (int i = 1; i <= savedPatchesMax; i++)
            {
                string stored = GetSetting(appSection, "savedPatch" + i);
                if (stored.Length == 0) continue;
                SavedIntegra7Patch sp = SavedIntegra7Patch.FromSettingValue(stored);
                if (sp != null) gridSavedPatches.Add(sp);
            }

            //Recent Tones history is memory-only and starts empty at each launch.
            recentPatches = new List<SavedIntegra7Patch>();
        }//LoadSettings

        /// <summary>
        /// Writes every setting back and saves the file, then rewrites the Saved Patches keys in a
        /// second open-and-save. Each key is removed before it is added, so it ends up holding only
        /// the new value.
        /// </summary>
        private void SaveSettings()
        {
            System.Configuration.Configuration config = OpenSettingsConfiguration();
            AppSettingsSection appSection = config.AppSettings;

            appSection.Settings.Remove("lastMidiDevice");
            appSection.Settings.Add("lastMidiDevice", lastMidiDevice ?? "");

            appSection.Settings.Remove("lastMidiInDevice");
            appSection.Settings.Add("lastMidiInDevice", lastMidiInDevice ?? "");

            appSection.Settings.Remove("integra7DeviceId");
            // The device ID is taken from the numeric control, not from integra7DeviceId, so an
            // edit not yet copied into the field is still saved.
            appSection.Settings.Add("integra7DeviceId", ((int)numericUpDownDeviceId.Value).ToString());

            appSection.Settings.Remove("backupFolder");
            appSection.Settings.Add("backupFolder", backupFolder ?? "");

            appSection.Settings.Remove("showVersionHistoryOnStartup");
            appSection.Settings.Add("showVersionHistoryOnStartup", showVersionHistoryOnStartup ? "true" : "false");

            appSection.Settings.Remove("userStudioSetFirst");
            appSection.Settings.Add("userStudioSetFirst", userStudioSetFirst.ToString());

            //User Studio Set slots.
            for (int sl = 0; sl < 8; sl++)
            {
                string key = "userStudioSet" + (sl + 1);
                // A null slot is saved as an undefined "0|". The name is written only for defined
                // slots, so undefined slots lose their names.
                UserStudioSet u = userStudioSets[sl] ?? new UserStudioSet();
                appSection.Settings.Remove(key);
                appSection.Settings.Add(key, (u.Defined ? "1|" : "0|") + (u.Defined ? u.Name : ""));
            }

            //Studio Set names 1-64.
            for (int sl = 0; sl < 64; sl++)
            {
                string key = "studioSetName" + (sl + 1);
                appSection.Settings.Remove(key);
                // A null name removes the key, so a cleared name disappears from the file.
                if (studioSetNames[sl] != null) appSection.Settings.Add(key, studioSetNames[sl]);
            }

            for (int sl = 0; sl < 4; sl++)
            {
                string key = "integra7Slot" + (sl + 1);
                appSection.Settings.Remove(key);
                appSection.Settings.Add(key, expansionSlotCodes[sl].ToString());

                //Keep the old key too.
                string legacyKey = "integra7Expansion" + (sl + 1);
                appSection.Settings.Remove(legacyKey);
                // The "from|to" form is still written, so LoadSettings can fall back to it when
                // the slot code key can't be read.
                appSection.Settings.Add(legacyKey, integra7ExpansionFrom[sl] + "|" + integra7ExpansionTo[sl]);
            }

            config.Save(ConfigurationSaveMode.Full);
            SaveGridSavedPatchesToConfig();
        }

        /// <summary>
        /// Removes all savedPatch keys up to savedPatchesMax, then writes the list compacted from
        /// 1. For example, after deleting the second of three patches, the third is stored under
        /// savedPatch2.
        /// </summary>
        private void SaveGridSavedPatchesToConfig()
        {
            System.Configuration.Configuration config = OpenSettingsConfiguration();
            AppSettingsSection appSection = config.AppSettings;

            for (int i = 1; i <= savedPatchesMax; i++)
                appSection.Settings.Remove("savedPatch" + i);

            for (int i = 0; i < gridSavedPatches.Count; i++)
                appSection.Settings.Add("savedPatch" + (i + 1), gridSavedPatches[i].ToSettingValue());

            config.Save(ConfigurationSaveMode.Full);
        }//SaveGridSavedPatchesToConfig

        /// <summary>
        /// Builds a modal name dialog with OK as its accept button, so Enter confirms the name. The
        /// dialog starts with the given name, trimmed.
        /// </summary>
        private string PromptForPatchName(uint msb, uint lsb, uint patch, string name)
        {
            Form prompt = new Form
            {
                Width = 500,
                Height = 180,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                Text = "Name the Patch",
                StartPosition = FormStartPosition.CenterParent
            };
            string promptText = "Specify the patch name.";
            Label textLabel = new Label { Left = 20, Top = 20, Width = 400, Text = promptText };
            TextBox textBox = new TextBox { Left = 20, Top = 50, Width = 460 };
            textBox.Text = (name ?? "").Trim();
            Button buttonOk = new Button { Text = "OK", Left = 100, Width = 100, Top = 90, DialogResult = DialogResult.OK };
            Button buttonCancel = new Button { Text = "Cancel", Left = 300, Width = 100, Top = 90, DialogResult = DialogResult.Cancel };
            prompt.Controls.Add(textBox);
            prompt.Controls.Add(buttonOk);
            prompt.Controls.Add(buttonCancel);
            prompt.Controls.Add(textLabel);
            prompt.AcceptButton = buttonOk;
            // Returns null on Cancel or close, which callers use to abandon the save. An empty
            // name after trimming is still returned as "". The prompt is disposed once answered.
            using (prompt)
                if (prompt.ShowDialog() == DialogResult.OK) return textBox.Text.Trim();
                else return null;
        }//PromptForPatchName

        /// <summary>
        /// Adds a named patch to the in-memory Recent Patches list, up to savedPatchesMax entries.
        /// When the list is full it refuses with a message rather than dropping an older entry.
        /// </summary>
        private void savePatch(uint msb, uint lsb, uint patch, string name)
        {
            if (recentPatches.Count >= savedPatchesMax)
            {
                MessageBox.Show(
                    "You've reached the " + savedPatchesMax + "-patch limit for Recent Patches.\n\n" +
                    "Delete one or more from the list below before saving another.",
                    "Recent Patches Full");
                return;
            }

            string patchName = PromptForPatchName(msb, lsb, patch, name);
            if (patchName == null) return;

            SavedIntegra7Patch sp = new SavedIntegra7Patch { Msb = msb, Lsb = lsb, Patch = patch, Name = patchName };
            recentPatches.Add(sp);
            RefreshSavedPatchesCombo();
            // The combo items are rebuilt in list order, so the last index selects the patch just
            // added.
            comboBoxSavedPatches.SelectedIndex = recentPatches.Count - 1;
            labelMessage.Text = sp.Name + " added to Recent Patches (" + recentPatches.Count + "/" + savedPatchesMax + ").";
        }//savePatch

        /// <summary>
        /// Records a tone sent from the grid, keeping one entry per msb, lsb and patch, with the
        /// newest at the end. A repeat moves that tone to the end under the new name.
        /// </summary>
        private void AddToRecentTones(uint msb, uint lsb, uint patch, string name)
        {
            // Tones are not recorded while the list worker is alive.
            if (workerThread != null && workerThread.IsAlive) return;
            recentPatches.RemoveAll(r => r.Msb == msb && r.Lsb == lsb && r.Patch == patch);
            // The oldest entries are removed from the front until there is room. For example, with
            // a limit of 10 and 10 entries, a new tone removes index 0 and is added as the 10th.
            while (recentPatches.Count >= savedPatchesMax && recentPatches.Count > 0)
                recentPatches.RemoveAt(0);
            recentPatches.Add(new SavedIntegra7Patch { Msb = msb, Lsb = lsb, Patch = patch, Name = (name ?? "").Trim() });
            RefreshSavedPatchesCombo();
            comboBoxSavedPatches.SelectedIndex = recentPatches.Count - 1;
        }//AddToRecentTones

        /// <summary>
        /// Adds a named patch to Saved Patches and writes the list to the settings file at once.
        /// When the list is full it refuses with a message. Cancelling the name prompt saves
        /// nothing.
        /// </summary>
        private void saveGridPatch(uint msb, uint lsb, uint patch, string name)
        {
            if (gridSavedPatches.Count >= savedPatchesMax)
            {
                MessageBox.Show(
                    "You've reached the " + savedPatchesMax + "-patch limit for Saved Patches.\n\n" +
                    "Delete one or more from the Saved Patches window before saving another.",
                    "Saved Patches Full");
                return;
            }

            string patchName = PromptForPatchName(msb, lsb, patch, name);
            if (patchName == null) return;

            SavedIntegra7Patch sp = new SavedIntegra7Patch { Msb = msb, Lsb = lsb, Patch = patch, Name = patchName };
            gridSavedPatches.Add(sp);
            SaveGridSavedPatchesToConfig();
            // An open Saved Patches window is refreshed so it shows the new entry; a closed or
            // disposed one is left alone.
            if (formSavedPatches != null && !formSavedPatches.IsDisposed) formSavedPatches.RefreshGrid();
            labelMessage.Text = sp.Name + " added to Saved Patches (" + gridSavedPatches.Count + "/" + savedPatchesMax + ").";
        }//saveGridPatch

        /// <summary>
        /// Keeps at most one Saved Patches window. A new window shares the gridSavedPatches list,
        /// saves it to the file through the callback, and selects entries through SelectSavedPatch.
        /// An existing window is refreshed and brought forward instead.
        /// </summary>
        private void buttonOpenSavedPatches_Click(object sender, EventArgs e)
        {
            if (formSavedPatches == null || formSavedPatches.IsDisposed)
            {
                formSavedPatches = new FormSavedPatches(gridSavedPatches, () =>
                {
                    SaveGridSavedPatchesToConfig();
                    labelMessage.Text = $"Saved Patches updated ({gridSavedPatches.Count}/{savedPatchesMax}).";
                }, savedPatchesMax, SelectSavedPatch);
                formSavedPatches.Show(this);
            }
            else
            {
                formSavedPatches.RefreshGrid();
                formSavedPatches.BringToFront();
                formSavedPatches.Focus();
            }
        }//buttonOpenSavedPatches_Click

        /// <summary>
        /// Sends a saved patch's bank select and program change to the Integra-7. Patch numbers are
        /// 1-based, so patch 1 goes out as program 0. Studio Sets (MSB 0x55) go to channel 16 and
        /// others to the selected part's channel. Part names are then read with the larger value,
        /// 1000, for Studio Sets.
        /// </summary>
        private void SelectSavedPatch(SavedIntegra7Patch sp)
        {
            if (mod == null)
            {
                MessageBox.Show(
                    "Please open a connection to Integra-7 to proceed.",
                    "Midi Connection Error");
                return;
            }

            uint ch = sp.Msb == 0x55 ? 0x0F : SelectedPartChannel() - 1;
            Utilities.sendIntegra7BankSelect(mod, ch, sp.Msb, sp.Lsb);
            Thread.Sleep(20);
            sendIntegra7PatchChange(mod, ch, sp.Patch - 1);
            ReadPartNamesAsync(sp.Msb == 0x55 ? 1000 : 300);
            labelMessage.Text = sp.Name + " selected on Integra-7.";
        }//SelectSavedPatch

        /// <summary>
        /// Rebuilds the combo from recentPatches only. Saved Patches are shown in their own window,
        /// not here.
        /// </summary>
        private void RefreshSavedPatchesCombo()
        {
            comboBoxSavedPatches.Items.Clear();
            foreach (SavedIntegra7Patch p in recentPatches)
                comboBoxSavedPatches.Items.Add(p.ToComboBoxText());
        }//RefreshSavedPatchesCombo
    }//Form1Integra7
}//MidiControl
