using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Melanchall.DryWetMidi.Core;
using Melanchall.DryWetMidi.Interaction;
using Melanchall.DryWetMidi.Multimedia;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Linq;


namespace MidiControl
{
    public partial class Form1Integra7 : Form
    {
        /// <summary>
        /// Handles a click in the preview grid: starts background playback of the row's MIDI file
        /// and disables the controls until it ends.
        /// </summary>
        private void dgvPreview_CellClick(object sender, DataGridViewCellEventArgs e) 
        {

            if( InvokeRequired )
            {
                // Re-posts the click to the UI thread, so the grid and buttons below are only
                // touched from there.
                BeginInvoke(new Action(() => dgvPreview_CellClick(sender, e)));
                return;
            }

            // Only the play column counts; the header row has RowIndex -1 and is ignored.
            if( e.ColumnIndex == dgvPreview.Columns["colPlay"].Index && e.RowIndex >= 0 )
            {
                // Play the selected song here
                DataGridViewRow row = dgvPreview.Rows[e.RowIndex];

                // Retrieve Bank Select MSB, LSB, and Patch from the same row, adjusting based on value existence
                uint bankSelectMSB = row.Cells["colBankSelectMSB"].Value != null && uint.TryParse(row.Cells["colBankSelectMSB"].Value.ToString(), out var msb) ? msb : 0;
                // An empty or non-numeric cell gives 0 instead of throwing, e.g. "abc" or null
                // both yield 0.
                uint bankSelectLSB = row.Cells["colBankSelectLSB"].Value != null && uint.TryParse(row.Cells["colBankSelectLSB"].Value.ToString(), out var lsb) ? lsb : 0;
                uint patch = row.Cells["colPatch"].Value != null && uint.TryParse(row.Cells["colPatch"].Value.ToString(), out var p) ? p : 0;
                                        
                uint channel = row.Cells["colMidiChannel"].Value != null && uint.TryParse(row.Cells["colMidiChannel"].Value.ToString(), out var ch) ? ch : 0;

                // A null song cell becomes "" so the IsNullOrEmpty check below skips the row.
                string songName = row.Cells["colSong"].Value as string ?? "";
                string songPlayMode = row.Cells["colPlayMode"].Value as string;

                // Retrieve Song Full Path from a hidden cell
                string midiFile = row.Cells["colSongFullPath"].Value as string;

                if( !string.IsNullOrEmpty(songName) )
                {
                                       
                    // Check if a file exists and update master/backup
                    string masterBackupMsg = "";
                    // A missing file only logs; the controls stay enabled because nothing was
                    // started.
                    if( File.Exists(midiFile) )
                    {
                        masterBackupMsg = EnsureMasterAndBackup(midiFile);
                        // Rows named "not found" still play, but the button caption is left
                        // unchanged.
                        if( !string.Equals(songName, "not found", StringComparison.OrdinalIgnoreCase) )
                        {
                            Debug.WriteLine(masterBackupMsg);
                            btnSelectMidiFile.Text = $"{songName} [{songPlayMode}]     (Loaded with {masterBackupMsg})";
                        }

                        // The controls are disabled before the playback check, so the message-box
                        // branch returns with them still disabled.
                        dgvPreview.Enabled = false;
                        btnSelectMidiFile.Enabled = false;
                        cbPitchBendEvents.Enabled = false;
                        cbPitchBendEvents.ForeColor = SystemColors.ControlDark;

                        if ( playback != null ) 
                        {

                            Debug.WriteLine("dgvPreview_CellClick: Playback is not null; setting loadMasterOrBackup " + masterBackupMsg);
                            masterBackupMsg = "Test: Initializing or Playing!";
                            MessageBox.Show(masterBackupMsg);
                            return;

                        } 
                        else 
                        {

                            Debug.WriteLine("dgvPreview_CellClick: Playback is null; setting loadMasterOrBackup " + masterBackupMsg);
                            // Copies taken on the UI thread are handed to the background task;
                            // program change sending is always off here.
                            uint capturedChannel = channel;
                            uint capturedPatch = patch;
                            bool capturedSendPc = false;

                            // Play in the background; the controls are restored on the UI thread when playback ends
                            Task.Run(() =>
                            {
                                // The finally block restores the controls even if playback throws.
                                try
                                {
                                    playDryWetMidiFile(midiFile, capturedChannel, capturedPatch, capturedSendPc);
                                }
                                finally
                                {
                                    // BeginInvoke needs a live handle; once the form is closed or
                                    // disposed the restore is skipped.
                                    if( IsHandleCreated && !IsDisposed )
                                        BeginInvoke(new Action(FinishDgvPreviewPlayback));
                                }
                            });

                        }

                    } 
                    else
                    {
                        Debug.WriteLine("dgvPreview_CellClick: file does not exists " + midiFile);
                    }

                }

            }


        } // dgvPreview click event


        /// <summary>
        /// Runs on the UI thread after playback ends and undoes the disabling done in
        /// dgvPreview_CellClick.
        /// </summary>
        private void FinishDgvPreviewPlayback()
        {

            dgvPreview.Enabled = true;
            // The label is only rewritten when it already starts with "Click", so other status
            // text is kept.
            if( lblLoadMasterOrBackup.Text.Trim().StartsWith("Click", StringComparison.OrdinalIgnoreCase) )
            lblLoadMasterOrBackup.Text = "Click on the Integr-7 'Load Master', 'Load Backup' Buttons.";

            // On Stop or End of player, reset the TrackBar label and Trackbar
            trackBarProgress.Value = 0;
            currentTimeLabel.Text = "00:00"; // Assuming 0ms starts at "00:00"
            btnSelectMidiFile.Text = "Select: Song Filename & <- Play + -> Stop";
            btnSelectMidiFile.Enabled = true;
            cbPitchBendEvents.Enabled = true;
            cbPitchBendEvents.ForeColor = SystemColors.ControlText;

        }

    }
}
