/*
 * Previews and searches Integra-7 patches. Button handlers take a patch from the Recent Patches
 * list, the search grid or the single-patch dialog, send bank select and program change, then
 * start a scale or MIDI-file preview on a background thread. Both preview kinds share
 * isPatchPlaybackActive, patchPlaybackThread, the progress bar and the numeric controls; the
 * worker posts progress back with BeginInvoke and ends by posting a Finish method to the UI
 * thread. StopPatchPreview only raises scaleStopRequested and stops the DryWetMidi playback, so
 * cleanup stays with the worker. CreateDialogs must run before any handler, because it fills the
 * control fields from the dialog forms.
 */
using Melanchall.DryWetMidi.Common;
using Melanchall.DryWetMidi.Core;
using Melanchall.DryWetMidi.Interaction;
using Melanchall.DryWetMidi.Multimedia;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
namespace MidiControl
{
    public partial class Form1Integra7 : Form
    {
		private void buttonPlaySavedPatch_Click(object sender, EventArgs e)
		{
			// Play the patch currently picked in the Recent Patches combo box. Bank 85 patches are
			// selected directly on part 16; all others go through the shared Preview Options dialog
			// to pick a mode and the Midi Part to preview on.
			int idx = comboBoxSavedPatches.SelectedIndex;
			// Guards against no selection (-1) and against an index left over after the list
			// shrank.
			if (idx < 0 || idx >= recentPatches.Count) return;
			if (mod == null || !isMidiOpen)
			{
				MessageBox.Show("Please open a connection to Integra-7 to proceed.", "Midi Connection Error");
			}
			else if (workerThread != null && workerThread.IsAlive)
			{
				MessageBox.Show("Please stop \"Play Entire List\" before playing a recent tone.", "Preview In Progress");
			}
			else if (isPatchPlaybackActive)
			{
				// While a preview runs, the button acts as a toggle: it only stops, and no patch
				// is sent.
				StopPatchPreview();
				labelMessage.Text = "Preview stopped.";
			}
			else
			{
				SavedIntegra7Patch patch = recentPatches[idx];
				if (patch.Msb == 85u)
				{
					Utilities.sendIntegra7BankSelect(mod, 15u, patch.Msb, patch.Lsb);
					// The short pause keeps the bank select and program change apart as two
					// separate sends.
					Thread.Sleep(20);
					// Patch numbers are stored 1-based and the program change takes 0-based, so
					// patch 1 is sent as 0.
					sendIntegra7PatchChange(mod, 15u, patch.Patch - 1u);
					ReadPartNamesAsync(1000);
					labelMessage.Text = patch.Name + " selected on the Integra-7.";
				}
				else
				{
					// When the dialog opens modeless, this returns false and stores the lambda.
					// Clicking Play re-enters this handler with the same arguments; it then finds
					// the dialog visible and accepts the options directly.
					if (!ShowPreviewOptions(this, () => buttonPlaySavedPatch_Click(sender, e), patch.Name)) return;
					// SelectedPartChannel gives 1-16 and bank select takes 0-15, so a part
					// resolving to channel 3 sends on 2.
					uint chan = SelectedPartChannel() - 1u;
					Utilities.sendIntegra7BankSelect(mod, chan, patch.Msb, patch.Lsb);
					Thread.Sleep(20);
					sendIntegra7PatchChange(mod, chan, patch.Patch - 1u);
					// The message shows the Midi Part number from the control, not the channel
					// resolved from the part's tag.
					labelMessage.Text = "Playing " + patch.Name + " (Midi Part " + (int)numericUpDownChannel.Value + ").";
					if (radioButtonScale.Checked)
					{
						// The scale preview takes a zero-based channel, while the file preview
						// below takes the 1-based previewChannel because playDryWetMidiFile
						// subtracts one itself. Passing true makes the scale end through
						// FinishDgvPreviewPlayback.
						StartScalePreview(previewChannel - 1u, true);
					}
					else
					{
						string file = null;
						if (radioButtonSamplePiano.Checked) file = projectBasePath + "PianoTest.mid";
						else if (radioButtonSampleDrum.Checked) file = projectBasePath + "DrumTest.mid";
						else if (radioButtonUserPiano.Checked || radioButtonUserDrum.Checked) file = userMidi;
						// With a user mode and no file chosen, file stays empty and nothing plays.
						// The file path resends the program change itself after the file's own
						// program changes are stripped.
						if (!string.IsNullOrEmpty(file)) StartFilePreview(file, previewChannel, patch.Patch - 1u);
					}
				}
			}
		}

		private void StartFilePreview(string midiFile, uint channel, uint patch0, bool sendPatchChange = true)
		{
			// As StartScalePreview, but plays a MIDI file from a background thread so the UI thread
			// isn't blocked for the file's whole duration.
			numericUpDownNotes.Enabled = false;
			numericUpDownChannel.Enabled = false;
			numericUpDownDelay.Enabled = false;
			// playDryWetMidiFile reads the octave control from the worker thread, so it is
			// disabled to keep its value fixed for the whole file.
			numericUpDownOctave.Enabled = false;
			isPatchPlaybackActive = true;
			buttonPlayPatch.Text = "Stop Patch";
			progressBarPatch.Value = 0;
			labelPlaybackProgress.Text = "0:00 / 0:00";
			SetPlaybackProgressVisible(true);
			patchPlaybackThread = new Thread(() =>
			{
				try
				{
					playDryWetMidiFile(midiFile, channel, patch0, sendPatchChange);
				}
				finally
				{
					// The finally posts the UI reset even when playback throws. It is skipped once
					// the handle is gone, since BeginInvoke needs a created handle.
					if (IsHandleCreated && !IsDisposed) BeginInvoke(new System.Action(FinishDgvPreviewPlayback));
				}
			});
			// A background thread doesn't keep the process alive after the form closes.
			patchPlaybackThread.IsBackground = true;
			patchPlaybackThread.Start();
		}

	private void buttonDeleteSavedPatch_Click(object sender, EventArgs e)
		{
			// Remove the patch currently picked in the Recent Patches combo box.
			int idx = comboBoxSavedPatches.SelectedIndex;
			// Same guard as the play handler: nothing happens without a valid selection.
			if (idx < 0 || idx >= recentPatches.Count) return;
			SavedIntegra7Patch removed = recentPatches[idx];
			recentPatches.RemoveAt(idx);
			RefreshSavedPatchesCombo();
			// The message shows the count left after removal against the savedPatchesMax cap.
			labelMessage.Text = removed.Name + " removed from Recent Patches (" + recentPatches.Count + "/" + savedPatchesMax + ").";
		}
		private void buttonPDF_Click(object sender, EventArgs e)
		{
			string link = "https://soundlist.example/downloads/INTEGRA-7_SoundList.pdf";
			// Process.Start with a URL string hands it to the system's default handler.
			System.Diagnostics.Process.Start(link);

		}
		private void buttonSave2_Click(object sender, EventArgs e)
		{
			string patchName = labelPreviewName.Text;
			uint msb = Convert.ToUInt32(nudMSB.Value);
			uint lsb = Convert.ToUInt32(nudLSB.Value);
			uint pnum = Convert.ToUInt32(nudPatch.Value);
			// A zero MSB, LSB or patch number counts as unset, so the save is refused with a
			// message instead.
			if (msb > 0 && lsb > 0 && pnum != 0)
			{
				savePatch(msb, lsb, pnum, patchName);
			}
			else
			{
				labelMessage.Text = "Error: Please provide valid Bank (MSB-LSB) and Patch values.";
			}
		}

			private void buttonSearch_Click(object sender, EventArgs e)
		{
			buttonSearchInstrument(cbTone.Text.Trim());
		}

		private void buttonSearchInstrument(string searchText)
		{
			if (searchText != null && searchText.Trim().Length > 0)
			{
				// Only the exact words "drums" or "percussion" pick the drum sample file; any
				// other search picks scale mode. Setting Checked also runs radioOptionsChanged,
				// which updates userMidi and the scale controls.
				if (searchText.Equals("drums") || searchText.Equals("percussion")) radioButtonSampleDrum.Checked = true; else radioButtonScale.Checked = true;
					labelSoundBank.Text = "Results for " + searchText;
				// The grid and dgvPreviewList are cleared together so their rows stay
				// index-aligned.
				dgvPreview.Rows.Clear();
				dgvPreviewList.Clear();
                int numbered = 0;
				for (int counter = 0; counter < Integra7Sounds.Count(); counter++)
				{
					string tone = Integra7Sounds[counter];
					// Entries are split on '|'. Fields 1 and 2 form the "MSB:LSB" bank text, field
					// 3 is the patch, and field 4 joins SoundListName's result as the text
					// searched. Entries with no '|' are skipped.
					string[] toneArr = tone.Split('|');
					if (toneArr.Length > 1)
					{
						// The match is a case-insensitive substring test: both sides are
						// lower-cased, so "Piano" finds "grand piano".
						string toneNew = (toneArr[4] + " " + SoundListName(toneArr)).ToLower();
						if (toneNew.Contains(searchText.ToLower()))
						{
							string combined = toneArr[1].Trim() + ":" + toneArr[2].Trim();
							string patch = toneArr[3];
							if (exclusions(searchText, toneArr[1].Trim(), toneArr[2].Trim(), patch)) { continue; }
							// numbered counts only rows kept, so excluded tones leave no gaps in
							// the numbering.
							numbered = numbered + 1;
							int idx = dgvPreview.Rows.Add(new object[] { numbered.ToString(), null, null, null, combined, toneArr[3], SoundListName(toneArr), toneArr[0] });
							ApplyPreviewRowPlayability(idx, combined);
							string[] row = { numbered.ToString(), " ", combined, toneArr[3], SoundListName(toneArr), toneArr[0] };
							dgvPreviewList.Add(row);
						}
					}
				}
			}
			// Runs even for an empty search, so the Play Entire List button matches whatever the
			// grid holds.
			UpdatePlayEntireListButton();
		}

		/// <summary>
		/// Returns true for two fixed bank/patch triples that a "drums" search drops. The fields go
		/// through int.Parse, so a non-numeric field throws.
		/// </summary>
		private bool exclusions(string searchText, string msb, string lsb, string patch)
		{
			searchText = searchText.ToLower().Trim();
			int msbValue = int.Parse(msb);
			int lsbValue = int.Parse(lsb);
			int patchValue = int.Parse(patch);
			if (searchText.Equals("drums") && msbValue == 89 && lsbValue == 65 && patchValue == 52) return true;
			else if (searchText.Equals("drums") && msbValue == 87 && lsbValue == 64 && patchValue == 99) return true;
			else return false;
		}

		private void buttonAllNotesOff_Click(object sender, EventArgs e)
		{
			// No Midi Out device open - nothing to send anywhere.
			if (mod == null || !isMidiOpen)
			{
				labelMessage.Text = "No Midi Out device is open.";
			}
			else
			{
				// The preview is stopped first so its worker doesn't go on sending notes after the
				// panic.
				if (isPatchPlaybackActive) StopPatchPreview();
				Utilities.sendIntegra7Panic(mod);
				// Play Entire List isn't stopped here; the message only tells the user how to stop
				// it.
				labelMessage.Text = workerThread != null && workerThread.IsAlive ? "All notes off sent - press Stop Preview to stop Play Entire List." : "All notes off sent on all 16 channels.";
			}
		}
		private void Form1Integra7_FormClosing(object sender, FormClosingEventArgs e)
		{
			// stopProcess is raised first so worker loops see it while the threads are being
			// stopped.
			stopProcess = true;
			// A file that Play Entire List is playing is stopped as its Stop button does, so the
			// worker ends on its own.
			if (dwInProgress && playback != null) playback.Stop();
			stopThread();
			StopPatchPreview();
			// The preview thread is waited for, so its last notes don't go to the closed device.
			if (patchPlaybackThread != null) patchPlaybackThread.Join(3000);
			// The device is closed only after the threads have been told to stop and waited for.
			if (mod != null) mod.MidiOutClose();
			isMidiOpen = false;
			sysEx.Dispose();
			SaveSettings();
		}
		private void radioOptionsChanged(object sender, EventArgs e)
		{
			// Shared handler wired to the Preview Options dialog's five radio buttons - only the
			// button that just became checked does any work.
			RadioButton btn = (RadioButton)sender;
			if (btn.Checked)
			{
				// Unchecking all radios and rechecking the chosen one raises CheckedChanged again
				// inside this handler; radioBusy makes those nested calls do nothing.
				if (!radioBusy)
				{
					radioBusy = true;
					radioOptionsAllOff();
					scaleControlsOff();
					btn.Checked = true;
					if (radioButtonScale.Checked)
					{
						scaleControlsOn();
					}
					else if (radioButtonSamplePiano.Checked)
					{
						// Clearing userMidi means a later switch to a user mode must pick a file
						// again, since AcceptPreviewOptions prompts when it is empty.
						userMidi = "";
					}
					else if (radioButtonSampleDrum.Checked)
					{
						userMidi = "";
					}
					else if (radioButtonUserPiano.Checked)
					{
						// A user mode opens the file picker at once; cancelling leaves userMidi as
						// it was.
						selectMidiFile();
					}
					else if (radioButtonUserDrum.Checked)
					{
						selectMidiFile();
					}
					radioBusy = false;
				}
			}
		}
		
		private bool selectMidiFile()
		{
			// Picks a user MIDI file and stores its path for later preview playback.
			// Returns false if cancelled.
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "MIDI files (*.mid;*.midi)|*.mid;*.midi|All files (*.*)|*.*";
			openFileDialog.Title = "Select a MIDI File";
			// The picker starts in the application's own folder.
			openFileDialog.InitialDirectory = Application.StartupPath;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				string filename = System.IO.Path.GetFileName(openFileDialog.FileName);
				labelMessage.Text = "Selected User MIDI file: " + filename;
				userMidi = openFileDialog.FileName;
				return true;
			}
			else return false;
		}
		
		
		private void radioOptionsAllOff()
		{
			// One of the Preview Options dialog's five mutually-exclusive mode radios - turn them all off,
			// then the caller turns the chosen one back on.
			radioButtonScale.Checked = false;
			radioButtonSamplePiano.Checked = false;
			radioButtonSampleDrum.Checked = false;
			radioButtonUserPiano.Checked = false;
			radioButtonUserDrum.Checked = false;
		}
		private void scaleControlsOn()
		{
			numericUpDownDelay.Enabled = true;
			numericUpDownNotes.Enabled = true;
		}

		private void scaleControlsOff()
		{
			numericUpDownDelay.Enabled = false;
			numericUpDownNotes.Enabled = false;
		}
		
		/// <summary>
		/// A boxed int fails the string cast and is formatted in the catch. A null casts to null,
		/// and any other type throws again when it is unboxed.
		/// </summary>
		private string tryParseString(Object o)
		{
			try
			{
				string str = (string)o;
				return str;
			}
			catch (Exception)
			{
				return ((int)o).ToString();
			}
		}

		private bool playDryWetMidiFile(string midFile, uint channel, uint patch, bool sendPatchChange = true)
		{
			// Worker-thread entry point: plays a MIDI file (PianoTest / DrumTest / user-picked) using
			// DryWetMidi on the given channel, with program changes stripped and notes shifted by the
			// octave setting.
			dwInProgress = true;
			try
			{
					var midiFile = MidiFile.Read(midFile);
					int octave = (int)numericUpDownOctave.Value;
					// Each octave step is 12 semitones, so an octave setting of -1 shifts every
					// note by -12.
					int adjust = octave * 12;
					foreach (TrackChunk trackChunk in midiFile.GetTrackChunks())
					{
						// The file's own program changes are removed so they can't replace the
						// patch being previewed.
						trackChunk.Events.RemoveAll(@event => @event is ProgramChangeEvent);
					}
					// DryWetMidi opens its own output by deviceName, separate from mod;
					// dryWetDispose releases it afterwards.
					outputDevice = OutputDevice.GetByName(deviceName);
				playback = midiFile.GetPlayback(outputDevice);
				// The total length is kept in a field for UpdatePlaybackProgress's fraction.
				playbackTotalDuration = midiFile.GetDuration<MetricTimeSpan>();
				playback.EventCallback = (midiEvent, rawTime, playbackTime) =>
					{
						if (midiEvent is ChannelEvent channelEvent)
						{
							// Every channel event is moved to one zero-based channel, so with
							// channel 10 all the file's parts play on FourBitNumber 9.
							channelEvent.Channel = (FourBitNumber)(byte)(channel - 1);
						}
						return midiEvent;
					};
				// Note numbers are shifted, then clamped to 0-127: note 120 with +1 octave gives
				// 132 and is sent as 127.
				playback.NoteCallback = (rawNoteData, rawTime, rawLength, playbackTime) =>
					new NotePlaybackData(
						(SevenBitNumber)(byte)validateNoteNumber((byte)rawNoteData.NoteNumber + adjust),
						rawNoteData.Velocity,
						rawNoteData.OffVelocity,
						rawNoteData.Channel);
				if (sendPatchChange)
				{
						// The program change goes out after the bank select sent by the caller,
						// followed by the same 20 ms pause.
						sendIntegra7PatchChange(mod, channel - 1u, patch);
						Thread.Sleep(20);
				}
				playback.Start();
				// Polls every 150 ms. elapsed is a new local on each pass, so each posted lambda
				// shows its own time.
				while (playback.IsRunning)
					{
						MetricTimeSpan elapsed = playback.GetCurrentTime<MetricTimeSpan>();
						if (IsHandleCreated && !IsDisposed) BeginInvoke(new System.Action(() => UpdatePlaybackProgress(elapsed)));
						Thread.Sleep(150);
					}
					if (IsHandleCreated && !IsDisposed) BeginInvoke(new System.Action(ResetPlaybackProgressDisplay));
				// After playback ends, the DryWetMidi objects are released and all notes off
				// clears any note still sounding.
				dryWetDispose();
				Utilities.sendIntegra7AllNotesOff(mod);
				dwInProgress = false;
				return true;
			}
			catch (Exception err)
			{
					// On failure the method shows the error and returns false; the caller's
					// finally still restores the UI.
					MessageBox.Show("Error: " + err.Message, "Midi Play Error");
				dwInProgress = false;
				return false;
				}
		}

		private string FormatPlaybackTime(TimeSpan t)
		{
			// Seconds are truncated, so 125.9 s shows as "2:05".
			int totalSeconds = (int)t.TotalSeconds;
			return string.Format("{0}:{1:D2}", totalSeconds / 60, totalSeconds % 60);
		}

		private void UpdateScaleProgress(int stepIndex, int totalSteps, int delayMs)
		{
			if (progressBarPatch.IsDisposed) return;
			// The clamp to 1 avoids a division by zero when no steps are in range.
			if (totalSteps < 1) totalSteps = 1;
			double fraction = (double)stepIndex / totalSteps;
			if (fraction > 1) fraction = 1;
			if (fraction < 0) fraction = 0;
			progressBarPatch.Value = (int)(fraction * progressBarPatch.Maximum);
			// Each step is a note on and a note off, each followed by delayMs, so step 5 of 13 at
			// 100 ms shows "0:01 / 0:02".
			TimeSpan elapsed = TimeSpan.FromMilliseconds((double)stepIndex * delayMs * 2);
			TimeSpan total = TimeSpan.FromMilliseconds((double)totalSteps * delayMs * 2);
			labelPlaybackProgress.Text = FormatPlaybackTime(elapsed) + " / " + FormatPlaybackTime(total);
		}

		/// <summary>
		/// Uses the same rule as the scale loop: a step counts only when the unshifted note is
		/// within 0-127. So a range of 54-66 gives 13.
		/// </summary>
		private int CountValidScaleSteps(int noteRangeLower, int noteRangeUpper)
		{
			int count = 0;
			for (int i = noteRangeLower; i <= noteRangeUpper; i++)
			{
				if (i >= 0 && i <= 127) count++;
			}
			return count;
		}

		private void UpdatePlaybackProgress(TimeSpan elapsed)
		{
			if (progressBarPatch.IsDisposed) return;
			// With zero total length the bar is left as is, but the label still updates.
			if (playbackTotalDuration.TotalMilliseconds > 0)
			{
				double fraction = elapsed.TotalMilliseconds / playbackTotalDuration.TotalMilliseconds;
				if (fraction > 1) fraction = 1;
				if (fraction < 0) fraction = 0;
				progressBarPatch.Value = (int)(fraction * progressBarPatch.Maximum);
			}
			labelPlaybackProgress.Text = FormatPlaybackTime(elapsed) + " / " + FormatPlaybackTime(playbackTotalDuration);
		}

		private void ResetPlaybackProgressDisplay()
		{
			if (progressBarPatch.IsDisposed) return;
			progressBarPatch.Value = 0;
			labelPlaybackProgress.Text = "0:00 / 0:00";
		}

		private void ResetPatchPlaybackState()
		{
			isPatchPlaybackActive = false;
			// Clearing patchPlaybackThread means FormClosing has nothing to join once a preview
			// has finished.
			patchPlaybackThread = null;
			numericUpDownNotes.Enabled = true;
			numericUpDownChannel.Enabled = true;
			numericUpDownDelay.Enabled = true;
			numericUpDownOctave.Enabled = true;
			SetPlaybackProgressVisible(false);
		}

		// Common ending for a patch preview (scale or MIDI file) - resets the play button and
		// this form's shared progress bar/enabled state.
		private void FinishPatchPreview()
		{
			ResetPatchPlaybackState();
			buttonPlayPatch.Text = "Play Patch";
		}

		private void FinishDgvPreviewPlayback()
		{
			ResetPatchPlaybackState();
			buttonPlayPatch.Text = "Play Patch";
			// Grid previews also reset the row colours that marked the playing row.
			restoreDgvPreviewStyle();
		}

		private void StopPatchPreview()
		{
			// Does nothing when no preview is running.
			if (!isPatchPlaybackActive) return;
			// The scale loop checks this flag before each step.
			scaleStopRequested = true;
			try
			{
				// For a file preview, stopping the playback ends the polling loop in
				// playDryWetMidiFile, which then cleans up.
				if (playback != null) playback.Stop();
			}
			catch (Exception)
			{
				// No active DryWetMidi playback (i.e. a plain scale preview) - the scale loop's own
				// stop flag handles those on its next pass.
			}
		}

		private void StartScalePreview(uint channel, bool fromGrid)
		{
			// Plays a scale of Note ON/OFF pairs around middle C (shifted by the octave setting) from a
			// background thread so the UI stays responsive, updating the progress bar as it goes.
			// fromGrid picks which ending is used once it finishes.
			int notes = (int)numericUpDownNotes.Value;
			// Both ends are inclusive, so 12 notes give 54-66, which is 13 steps.
			int noteRangeLower = 60 - notes / 2;
			int noteRangeUpper = 60 + notes / 2;
			int adjust = (int)numericUpDownOctave.Value * 12;
			// Only the sent note is shifted; counting and the loop use the unshifted range.
			int firstNote = noteRangeLower + adjust;
			int delayMs = Convert.ToInt32(Math.Round(numericUpDownDelay.Value, 0));
			int totalSteps = CountValidScaleSteps(noteRangeLower, noteRangeUpper);
			// Velocity and the device are read on the UI thread before the worker starts.
			uint velocity = ccVel;
			MidiOutDevice device = mod;
			numericUpDownNotes.Enabled = false;
			numericUpDownChannel.Enabled = false;
			numericUpDownDelay.Enabled = false;
			numericUpDownOctave.Enabled = false;
			isPatchPlaybackActive = true;
			scaleStopRequested = false;
			buttonPlayPatch.Text = "Stop Patch";
			progressBarPatch.Value = 0;
			labelPlaybackProgress.Text = "0:00 / 0:00";
			SetPlaybackProgressVisible(true);
			patchPlaybackThread = new Thread(() =>
			{
				try
				{
					// The shifted note advances on every in-range step, but a note is only
					// sent while it is also within 0-127.
					int shiftedNote = firstNote;
					int stepsDone = 0;
					for (int counter = noteRangeLower; counter <= noteRangeUpper; counter++)
					{
						if (scaleStopRequested) break;
						// A shifted note outside 0-127 still counts as a step but sends nothing
						// and doesn't sleep. With 12 notes and octave +6, the notes run from 126,
						// so only 126 and 127 sound.
						if (counter < 0 || counter > 127) continue;
						stepsDone++;
						// A per-step copy, so each posted progress update keeps its own step
						// number.
						int stepNow = stepsDone;
						if (IsHandleCreated && !IsDisposed) BeginInvoke(new System.Action(() => UpdateScaleProgress(stepNow, totalSteps, delayMs)));
						if (shiftedNote >= 0 && shiftedNote <= 127)
						{
							uint noteOnMsg = MidiDeviceImpl.encodeMidiMessage("NT-ON", channel, (uint)shiftedNote, velocity);
							uint noteOffMsg = MidiDeviceImpl.encodeMidiMessage("NT-OFF", channel, (uint)shiftedNote, velocity);
							// A zero encoding is treated as no message, and the note is skipped
							// without delay.
							if (noteOnMsg != 0)
							{
								device.SendCCMsg(noteOnMsg);
								Thread.Sleep(delayMs);
								device.SendCCMsg(noteOffMsg);
								Thread.Sleep(delayMs);
							}
							// Records the channel and note of the last note handled.
							lastChannel = channel;
							lastNote = (uint)shiftedNote;
						}
						shiftedNote++;
					}
				}
				catch (Exception err) { MessageBox.Show("Error: " + err.Message, "Midi Play Error"); }
				finally
				{
					// Cleanup is posted to the UI thread; fromGrid decides whether the grid
					// colours are also restored.
					if (IsHandleCreated && !IsDisposed) BeginInvoke(new System.Action(() =>
					{
						ResetPlaybackProgressDisplay();
						if (fromGrid) FinishDgvPreviewPlayback(); else FinishPatchPreview();
					}));
				}
			});
			patchPlaybackThread.IsBackground = true;
			patchPlaybackThread.Start();
		}

		/// <summary>
		/// Clamps to the MIDI note range 0-127.
		/// </summary>
		private int validateNoteNumber(int note)
		{
			if (note > 127)
			{
				return 127;
			}
			else if (note < 0)
			{
				return 0;
			}
			return note;
		}

		private void dryWetDispose()
		{
			// Stops the playback, waits 50 ms, then disposes the output device and the playback.
			playback.Stop();
			Thread.Sleep(50);
			outputDevice.Dispose();
			playback.Dispose();
		}
		
		private void restoreDgvPreviewStyle()
		{
			// Every row goes back to the default back colour, with the pvRow cell in light gray.
			for (int i = 0; i < dgvPreview.Rows.Count; i++)
			{
				dgvPreview.Rows[i].DefaultCellStyle.BackColor = defaultGridBackColor;
				dgvPreview.Rows[i].Cells[pvRow].Style.BackColor = Color.LightGray;
			}
		}

		public Control GetControlByName(Control ParentCntl, string NameToSearch)
		{
			// Depth-first search: the parent itself is checked first, then each child in order.
			// The first match is returned, or null if none.
			if (ParentCntl.Name == NameToSearch) return ParentCntl;
			foreach (Control ChildCntl in ParentCntl.Controls)
			{
				// Recursively search this child control and all
				// its child controls             
				Control FoundCntl = GetControlByName(ChildCntl, NameToSearch);

				if (FoundCntl != null) return FoundCntl;
			}
			return null;
		}

		private void CreateDialogs()
		{
			// Instantiates each dialog form, takes references to its controls into this form's fields
			// and wires this form's event handlers to those controls.
			formSinglePatch = new FormSinglePatch();
			nudMSB = formSinglePatch.nudMSB;
			nudLSB = formSinglePatch.nudLSB;
			nudPatch = formSinglePatch.nudPatch;
			buttonPlayPatch = formSinglePatch.buttonPlayPatch;
			buttonSave2 = formSinglePatch.buttonSave2;
			labelPreviewName = formSinglePatch.labelPreviewName;
			// Handlers are attached to this dialog instance's controls, so each call builds new
			// dialogs with fresh wiring.
			buttonPlayPatch.Click += new System.EventHandler(this.buttonPlayPatch_Click);
			buttonSave2.Click += new System.EventHandler(this.buttonSave2_Click);

			formSoundBanks = new FormSoundBanks();
			panelSoundBank = formSoundBanks.panelSoundBank;
			gvIntegra7 = formSoundBanks.gvIntegra7;
			checkBoxRemoveUserTones = formSoundBanks.checkBoxRemoveUserTones;
			gvIntegra7.CellContentClick += new DataGridViewCellEventHandler(this.gvIntegra7_CellClick);
			checkBoxRemoveUserTones.CheckedChanged += new System.EventHandler(this.checkBoxRemoveUserTones_CheckedChanged);

			formPreviewOptions = new FormPreviewOptions();
			panelPreviewOptions = formPreviewOptions.panelPreviewOptions;
			radioButtonScale = formPreviewOptions.radioButtonScale;
			radioButtonSamplePiano = formPreviewOptions.radioButtonSamplePiano;
			radioButtonSampleDrum = formPreviewOptions.radioButtonSampleDrum;
			radioButtonUserPiano = formPreviewOptions.radioButtonUserPiano;
			radioButtonUserDrum = formPreviewOptions.radioButtonUserDrum;
			numericUpDownNotes = formPreviewOptions.numericUpDownNotes;
			numericUpDownDelay = formPreviewOptions.numericUpDownDelay;
			// All five mode radios share radioOptionsChanged.
			foreach (RadioButton rb in new RadioButton[] { radioButtonScale, radioButtonSamplePiano, radioButtonSampleDrum, radioButtonUserPiano, radioButtonUserDrum })
				rb.CheckedChanged += new System.EventHandler(this.radioOptionsChanged);
			formPreviewOptions.PlayClicked += new System.EventHandler(this.formPreviewOptions_PlayClicked);
		}

		private uint SelectedPartChannel()
		{
			// The MIDI channel selected in the Midi Part combo (1-16).
			int c = (int)numericUpDownChannel.Value;
			int tag;
			// The row's int Tag holds the part's real channel. Without one, the part number is
			// clamped into 1-16, so 20 gives 16 and 0 gives 1.
			if (c >= 1 && c <= dgvParts.Rows.Count && dgvParts.Rows[c - 1].Tag is int)
				tag = (int)dgvParts.Rows[c - 1].Tag;
			else
				return (uint)Math.Max(1, Math.Min(16, c));
			return (uint)tag;
		}

		private bool SelectedPartReceiveOff()
		{
			// True if the selected part's row has no channel tag but shows text in its fourth column.
			int c = (int)numericUpDownChannel.Value;
			if (c < 1 || c > dgvParts.Rows.Count) return false;
			DataGridViewRow row = dgvParts.Rows[c - 1];
			// ptChannel text with no tag marks a part whose receive switch is off.
			return row.Tag == null && !string.IsNullOrEmpty(row.Cells[ptChannel].Value as string);
		}

		// Shows the Preview Options dialog modally, or - when a retry is given and the owner isn't
		// modal - shows it modeless and runs the retry once Play is clicked (returning false meanwhile).
		private bool ShowPreviewOptions(IWin32Window owner, System.Action retry = null, string what = null)
		{
			// When the dialog is already open modeless, a Play re-entry accepts the current
			// options without showing it again.
			if (formPreviewOptions.Visible) return AcceptPreviewOptions();
			Form ownerForm = owner as Form;
			if ((ownerForm != null && ownerForm.Modal) || retry == null)
			{
				// The mode, delay, note count and user file are saved before showing, so Cancel
				// can restore them.
				RadioButton[] radios = { radioButtonScale, radioButtonSamplePiano, radioButtonSampleDrum, radioButtonUserPiano, radioButtonUserDrum };
				RadioButton orig = radios.FirstOrDefault(r => r.Checked) ?? radioButtonScale;
				var origDelay = numericUpDownDelay.Value;
				var origNotes = numericUpDownNotes.Value;
				var origUserMidi = userMidi;
				formPreviewOptions.StartPosition = FormStartPosition.CenterParent;
				formPreviewOptions.SetWaiting(null);
				if (formPreviewOptions.ShowDialog(owner ?? this) == DialogResult.OK) return AcceptPreviewOptions();
				// Cancelled - put the previous state back, not just the radios.
				radioBusy = true;
				orig.Checked = true;
				radioBusy = false;
				numericUpDownDelay.Value = origDelay;
				numericUpDownNotes.Value = origNotes;
				userMidi = origUserMidi;
				// Brings the scale controls' enabled state back in line with the restored mode.
				if (radioButtonScale.Checked) scaleControlsOn(); else scaleControlsOff();
				return false;
			}
			// pendingPreview holds the retry until formPreviewOptions_PlayClicked runs it.
			pendingPreview = retry;
			formPreviewOptions.SetWaiting(what ?? "the selected patch");
			formPreviewOptions.ShowModeless(this);
			return false;
		}

		private void formPreviewOptions_PlayClicked(object sender, EventArgs e)
		{
			// The retry is taken and cleared before it runs. So it runs at most once, and a new
			// retry stored during it isn't wiped out.
			System.Action retry = pendingPreview;
			pendingPreview = null;
			formPreviewOptions.SetWaiting(null);
			retry?.Invoke();
		}

		private bool AcceptPreviewOptions()
		{
			if (SelectedPartReceiveOff())
			{
				MessageBox.Show("Midi Part " + (int)numericUpDownChannel.Value + "'s receive switch is off, so it won't play.\n\nChoose another Midi Part (or click a part in the Studio Set panel).", "Preview Options");
				return false;
			}
			// previewChannel is set only when the options are accepted.
			previewChannel = SelectedPartChannel();
			// A user mode with no file yet prompts now, and cancelling the picker cancels the
			// preview.
			if ((radioButtonUserPiano.Checked || radioButtonUserDrum.Checked) && string.IsNullOrEmpty(userMidi))
			{
				if (!selectMidiFile())
				{
					labelMessage.Text = "No MIDI file selected - preview cancelled.";
					return false;
				}
			}
			return true;
		}

		private void SetPlaybackProgressVisible(bool visible)
		{
			labelProgressStatic.Visible = visible;
			progressBarPatch.Visible = visible;
			labelPlaybackProgress.Visible = false;
		}

		private void SetupToolbar()
		{
			toolStripButtonSinglePatch.Image = ToolbarIcons.SinglePatch();
			toolStripButtonSoundBanks.Image = ToolbarIcons.SoundBanks();
			toolStripButtonExpansionSlots.Image = ToolbarIcons.ExpansionSlots();
			toolStripButtonUserStudioSets.Image = ToolbarIcons.UserStudioSets();
			toolStripButtonSavedPatches.Image = ToolbarIcons.SavedPatches();
			toolStripButtonMixer.Image = ToolbarIcons.Mixer();
			toolStripButtonBackup.Image = ToolbarIcons.Backup();
			toolStripButtonCoffee.Image = ToolbarIcons.Coffee();
			toolStripButtonHelp.Image = ToolbarIcons.Help();
		}

		private void toolStripButtonSinglePatch_Click(object sender, EventArgs e)
		{
			// ShowDialog blocks until the dialog closes, so the stop and refresh follow its
			// closing.
			formSinglePatch.ShowDialog(this);
			// Stop any patch preview started from the dialog, then ask the synth for the part names.
			StopPatchPreview();
			ReadPartNamesAsync(200);
		}

		private void toolStripButtonSoundBanks_Click(object sender, EventArgs e)
		{
			if (formSoundBanks.ShowDialog(this) == DialogResult.OK)
				labelMessage.Text = "Sound bank " + ccMSB + "-" + ccLSB + " loaded into the Search Results List.";
		}
		private void toolStripButtonExpansionSlots_Click(object sender, EventArgs e)
		{
			using (var dialog = new FormExpansionSlots(expansionSlotCodes, LoadExpansionsIntoIntegra7))
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// The slot codes are cloned so this form doesn't share the dialog's array.
					expansionSlotCodes = (int[])dialog.SlotCodes.Clone();
					ApplyExpansionSlotCodes(true);
					SaveSettings();
					labelMessage.Text = "Expansion slots updated.";
				}
			}
		}

		private string LoadExpansionsIntoIntegra7(int slotA, int slotB, int slotC, int slotD)
		{
			// Returns an error text without a device; otherwise it returns SendLong's result text.
			if (mod == null || !isMidiOpen) return "No Midi Out device is open to the Integra-7.";
			return Integra7SysEx.SendLong(mod.handle, sysEx.BuildLoadExpansions(slotA, slotB, slotC, slotD));
		}

		private void ApplyExpansionSlotCodes(bool refreshGrids)
		{
			// Recompute each expansion's tone-row range from the current slot codes (no expansion =
			// range 0 to 0), re-stamp already-loaded expansion tone rows' availability, and - when
			// refreshGrids - refresh the grids, slot labels and part names.
			for (int i = 0; i < 4; i++)
			{
				Integra7Expansion exp = Integra7Expansions.ByCode(expansionSlotCodes[i]);
				// An unknown code or an empty slot gives a null expansion and a range of 0 to 0.
				integra7ExpansionFrom[i] = exp == null ? 0 : exp.FirstToneRow;
				integra7ExpansionTo[i] = exp == null ? 0 : exp.LastToneRow;
			}
			if (toneList != null)
				foreach (string[] row in toneList)
				{
					int index;
					// Only rows whose third field contains "Expansion" and whose first field is
					// numeric get field 1 re-stamped.
					if (row[2].Contains("Expansion") && int.TryParse(row[0], out index))
						row[1] = expansionTest(index);
				}
			// With false, only the ranges and tone rows change; the grids and labels are left as
			// they are.
			if (!refreshGrids) return;
			loadGridview();
			for (int r = 0; r < dgvPreview.Rows.Count; r++)
			{
				string combined = dgvPreview.Rows[r].Cells[pvBank].Value as string;
				if (!string.IsNullOrEmpty(combined)) ApplyPreviewRowPlayability(r, combined);
			}
			UpdateExpansionSlotLabels();
			ReadPartNamesAsync(0);
		}

		private void UpdateExpansionSlotLabels()
		{
			Label[] labels = { labelSlotAValue, labelSlotBValue, labelSlotCValue, labelSlotDValue };
			for (int i = 0; i < 4; i++)
			{
				labels[i].Text = Integra7Expansions.SlotText(expansionSlotCodes[i]);
				// A slot code of 0 is shown in gray.
				labels[i].ForeColor = expansionSlotCodes[i] == 0 ? Color.Gray : SystemColors.ControlText;
			}
		}

		private void ShowExpansionNotIdentifiedMessage()
		{
			MessageBox.Show(
				"This bank needs an Integra-7 expansion that isn't currently identified in one of your 4 expansion slots.\n\nUse the Expansion Slots button at the top of the window to identify it (or to load it into the Integra-7).",
				"Expansion Not Identified");
		}
	}
}
