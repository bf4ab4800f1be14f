#pragma warning disable CS0168

using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Melanchall.DryWetMidi.Multimedia;

namespace MidiControl
{
    public partial class Form1Integra7 : Form
    {
        #region field
        private MidiOutDevice mod;
        /// <summary>
        /// Both device lists are created in Integra7_Load just before the enumeration calls, so
        /// they stay null until the form has loaded.
        /// </summary>
        private ArrayList midiInDevices;
        private ArrayList midiOutDevices;
        /// <summary>
        /// Read by midiDeviceSelect and copied into comboBox_midiOutDevice during load, so it must
        /// already hold its value when Integra7_Load reaches those lines.
        /// </summary>
        private string lastMidiDevice;
        private string ss;
        private IntPtr handle;
        private UInt32 deviceId;
        private String deviceName;
        /// <summary>
        /// Forced to false in Integra7_Load before any device is enumerated, so a new load never
        /// starts out marked as open.
        /// </summary>
        private Boolean isMidiOpen;
        private List<SavedIntegra7Patch> recentPatches = new List<SavedIntegra7Patch>();
        private List<SavedIntegra7Patch> gridSavedPatches = new List<SavedIntegra7Patch>();
        /// <summary>
        /// Starts at 1, the same 1-based channel that numericUpDownChannel is set to on load.
        /// </summary>
        private uint previewChannel = 1;
        /// <summary>
        /// These icons are built once per form and kept readonly, so every grid cell can share the
        /// same Image instances instead of each row creating its own.
        /// </summary>
        private readonly Image gridPlayIcon = ToolbarIcons.GridIcon(ToolbarIcons.GridPlayColor, ToolbarIcons.GridGlyph.Play);
        private readonly Image gridSendIcon = ToolbarIcons.GridIcon(ToolbarIcons.GridSendColor, ToolbarIcons.GridGlyph.Send);
        private readonly Image gridSaveIcon = ToolbarIcons.GridIcon(ToolbarIcons.GridSaveColor, ToolbarIcons.GridGlyph.Save);
        private readonly Image gridDisabledIcon = ToolbarIcons.GridIcon(ToolbarIcons.GridDisabledColor, ToolbarIcons.GridGlyph.None);
        /// <summary>
        /// Created in Integra7_Load and then filled by 79 Integra7ToneList calls, numbered 1 to 79
        /// in order.
        /// </summary>
        private List<string[]> toneList;
        private const int savedPatchesMax = 256;
        private FormSavedPatches formSavedPatches;
        private FormSinglePatch formSinglePatch;
        private FormSoundBanks formSoundBanks;
        private NumericUpDown nudMSB;
        private NumericUpDown nudLSB;
        private NumericUpDown nudPatch;
        private Button buttonPlayPatch;
        private Button buttonSave2;
        private Label labelPreviewName;
        private Button buttonSB;
        private Panel panelSoundBank;
        private ProgressBar progressBarPatch;
        private ComboBox comboBoxSavedPatches;
        private Button buttonPlaySavedPatch;
        private Button buttonDeleteSavedPatch;
        private Label labelPlaybackProgress;
        private Label labelProgressStatic;
        private Button buttonPDF;
        private Label labelMidiOutDevice;
        private Button buttonAllNotesOff;
        private Button buttonRefreshMidiDeviceList;
        private Label labelChannel;
        private NumericUpDown numericUpDownChannel;
        private DataGridView gvIntegra7;
        public ComboBox comboBox_midiOutDevice;
        /// <summary>
        /// Sized to four, matching the four slot labels A to D declared below.
        /// </summary>
        private int[] expansionSlotCodes = new int[4];
        private Label labelHeading1;
        private Label labelMessage;
        private DataGridViewTextBoxColumn Row;
        private DataGridViewTextBoxColumn Exp;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn Group;
        private Panel panel1;
        private Label label9;
        private Label label8;
        private Label labelOp2Title;
        private DataGridView dgvPreview;
        private Button buttonSearch;
        private Button buttonResetToStudioSets;
        private Panel panelOption2;
        private Panel panelSearchResults;
        private Label label5;
        private Label labelSoundBank;
        private ComboBox cbTone;
        private NumericUpDown numericUpDownOctave;
        private Label label13;
        private ToolStrip toolStripMain;
        private ToolStripButton toolStripButtonSinglePatch;
        private ToolStripButton toolStripButtonSoundBanks;
        private ToolStripButton toolStripButtonExpansionSlots;
        private ToolStripButton toolStripButtonUserStudioSets;
        private ToolStripButton toolStripButtonBackup;
        private ToolStripButton toolStripButtonSavedPatches;
        private ToolStripButton toolStripButtonMixer;
        private ToolStripButton toolStripButtonCoffee;
        private ToolStripButton toolStripButtonHelp;
        private Label labelMidiInDevice;
        private ComboBox comboBox_midiInDevice;
        /// <summary>
        /// Public, so other forms can read or replace entries in these four-element arrays
        /// directly.
        /// </summary>
        public int[] integra7ExpansionFrom = new int[4];
        public int[] integra7ExpansionTo = new int[4];

        private CheckBox checkBoxRemoveUserTones;
        private FormPreviewOptions formPreviewOptions;
        private Panel panelPreviewOptions;
        private RadioButton radioButtonScale;
        private RadioButton radioButtonSamplePiano;
        private RadioButton radioButtonSampleDrum;
        private RadioButton radioButtonUserPiano;
        private RadioButton radioButtonUserDrum;
        private NumericUpDown numericUpDownNotes;
        private NumericUpDown numericUpDownDelay;

        // Parts grid column indices
        private const int ptPart = 0;
        /// <summary>
        /// Values 0 to 7 index dgvParts cells and match the order of the eight colPart columns
        /// declared below; if a column is moved or added, these constants must move with it.
        /// </summary>
        private const int ptPlay = 1;
        private const int ptSend = 2;
        private const int ptChannel = 3;
        private const int ptBank = 4;
        private const int ptPatch = 5;
        private const int ptTone = 6;
        private const int ptSoundBank = 7;

        // Preview grid column indices
        private const int pvRow = 0;
        /// <summary>
        /// Values 0 to 7 index dgvPreview cells and follow the order of the preview columns
        /// declared below, from previewRowColumn through previewListColumn; keep the two in step.
        /// </summary>
        private const int pvPlay = 1;
        private const int pvSend = 2;
        private const int pvSave = 3;
        private const int pvBank = 4;
        private const int pvPatch = 5;
        private const int pvName = 6;
        private const int pvList = 7;

        private string projectBasePath;
        private string statusNote;
        private string statusPatch;
        private int statusIndex;
        private string statusEvent;
        private string statusDesc;
        private string[] Integra7Sounds;
        private uint lastChannel;
        private uint lastNote;
        /// <summary>
        /// Captured in the constructor from gvIntegra7's style as InitializeComponent left it,
        /// which gives a baseline colour to return to.
        /// </summary>
        private Color defaultGridBackColor;
        private OutputDevice outputDevice;
        private Playback playback;
        private const string configFileName = "Integra7ControlSettings.config";
        private const string midiInNone = "(none)";
        private Font partsBoldFont;
        private const string HelpPdfName = "Integra7ControlHelp.pdf";
        private const string BuyMeACoffeeUrl = "https://www.buymeacoffee.com/exampleaudio";
        private FormMixer formMixer;
        private byte[][] lastPartsData;
        private byte[] lastStudioSetCommon;
        private byte[] lastSystemCommon;
        private Integra7Link integra7Link;
        private ToolTip toolTip1;

        private Panel panelExpansionSlots;
        private Label labelExpTitle;
        private Label labelSlotA;
        private Label labelSlotB;
        private Label labelSlotC;
        private Label labelSlotD;
        private Label labelSlotAValue;
        private Label labelSlotBValue;
        private Label labelSlotCValue;
        private Label labelSlotDValue;
        private Panel panelPartNames;
        private Label labelPartsTitle;
        private Label labelPartsStatus;
        private Label labelPartsNote1;
        private Label labelPartsNote2;
        private Button buttonReadParts;
        private Button buttonScanStudioSets;
        private Label labelDeviceId;
        private NumericUpDown numericUpDownDeviceId;
        private DataGridView dgvParts;
        private DataGridViewTextBoxColumn colPart;
        private DataGridViewImageColumn colPartPlay;
        private DataGridViewImageColumn colPartSend;
        private DataGridViewTextBoxColumn colPartChannel;
        private DataGridViewTextBoxColumn colPartBank;
        private DataGridViewTextBoxColumn colPartPatch;
        private DataGridViewTextBoxColumn colPartTone;
        private DataGridViewTextBoxColumn colPartSoundBank;
        private DataGridViewTextBoxColumn previewRowColumn;
        private DataGridViewImageColumn previewPlayColumn;
        private DataGridViewImageColumn previewSendColumn;
        private DataGridViewImageColumn previewSaveColumn;
        private DataGridViewTextBoxColumn Bank1;
        private DataGridViewTextBoxColumn previewPatchColumn;
        private DataGridViewTextBoxColumn previewNameColumn;
        private DataGridViewTextBoxColumn previewListColumn;
        private Panel panel2;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Created when the field is initialised, so it exists before Load runs; Load then
        /// overwrites its DeviceId with integra7DeviceId minus one.
        /// </summary>
        private Integra7SysEx sysEx = new Integra7SysEx();
        private string lastMidiInDevice = "";
        private int integra7DeviceId = 17;           // Integra-7 device ID (1-based, matches the unit's Device ID setting)
        private bool showVersionHistoryOnStartup = true;
        /// <summary>
        /// Starts empty; Load calls BuildSoundNameLookup only after the sound list file has been
        /// read into Integra7Sounds.
        /// </summary>
        private Dictionary<string, string> soundNameLookup = new Dictionary<string, string>();
        private string[] studioSetNames = new string[64];   // filled by the 64-studio-set scan
        private int userStudioSetFirst = 17;   // first user Studio Set to read (8 slots)
        /// <summary>
        /// Holds eight entries, matching the eight slots read from userStudioSetFirst: with the
        /// default of 17, that covers sets 17 through 24.
        /// </summary>
        private UserStudioSet[] userStudioSets = new UserStudioSet[8];
        private bool partsReadInProgress = false;
        private bool partsReadPending = false;
        #endregion    

        #region thread updating 
        Thread workerThread = null;
        private bool stopProcess = false;
        /// <summary>
        /// Built in Integra7_Load as a MethodInvoker over updateThreadStatus, so it is null if
        /// anything uses it before the form loads. A MethodInvoker can be passed directly to Invoke
        /// or BeginInvoke to run on the UI thread.
        /// </summary>
        private MethodInvoker updateThreadDelegate = null;
        #endregion

        /// <summary>
        /// Order matters here. InitializeComponent creates the controls that every later step
        /// touches. The grid back colour is read last, after styling and setup, so it records
        /// gvIntegra7's settled default.
        /// </summary>
        public Form1Integra7()
        {
            InitializeComponent();
            CreateDialogs();
            // Show the version history once per session — only when first opened.
            Shown += (s, e) => { if (showVersionHistoryOnStartup) BeginInvoke((Action)ShowVersionHistory); };
            SetupToolbar();
            ButtonStyler.ApplyToTextButtons(this);
            // Attached here rather than in the designer. Because of that, the
            // numericUpDownChannel.Value = 1 assignment in Integra7_Load raises this handler
            // whenever the stored value was different.
            numericUpDownChannel.ValueChanged += numericUpDownChannel_ValueChanged;
            SetupPatchDragDrop();
            defaultGridBackColor = gvIntegra7.DefaultCellStyle.BackColor;

        }
        /// <summary>
        /// The cc fields start at zero or empty at construction, except ccVel, which starts at 50.
        /// </summary>
        private uint ccChnl = 0;
        private uint ccNote = 0;
        private uint ccVel = 50;
        private int ccRow = 0;
        private string ccExp = "";
        private string ccGroup = "";
        private string ccName = "";
        private uint ccMSB = 0;
        private uint ccLSB = 0;
        private uint ccLower = 0;
        private uint ccUpper = 0;
        private uint ccListLower = 0;
        private uint ccListUpper = 0;
        private List<String[]> dgvPreviewList = new List<String[]>();
        private bool radioBusy = false;
        private string userMidi = "";
        /// <summary>
        /// These flags are volatile, so a write on one thread is seen by reads on another without
        /// being held in a cached register.
        /// </summary>
        private volatile bool dwInProgress = false;
        private volatile bool isPatchPlaybackActive = false;
        private Thread patchPlaybackThread = null;
        private TimeSpan playbackTotalDuration = TimeSpan.Zero;
        /// <summary>
        /// Volatile for the same reason: a stop request set on the UI thread must be visible to the
        /// thread running the scale.
        /// </summary>
        private volatile bool scaleStopRequested = false;
        private Action pendingPreview = null;
        private Rectangle patchDragBox = Rectangle.Empty;
        /// <summary>
        /// Both start at -1, which is outside any valid row index, so no drag row and no drop
        /// highlight exist until set.
        /// </summary>
        private int patchDragRow = -1;
        private int partsDropHighlight = -1;
        private string lastStudioSetTitle = "";
        private string backupFolder = "";
        private IContainer components = null;


        #region Methods

        /// <summary>
        /// Runs once when the form first loads, after the constructor. Each step prepares data that
        /// a later step reads, so the order should be kept.
        /// </summary>
        private void Integra7_Load(object sender, System.EventArgs e)
        {
            // The program's base folder; both the icon and the parsed sound list below are located
            // relative to it.
            projectBasePath = AppDomain.CurrentDomain.BaseDirectory;
            // File.Exists covers only an absent icon; the empty catch also absorbs an unreadable
            // or invalid icon file, so a bad icon never stops the form from loading.
            try
            {
                string iconPath = Path.Combine(projectBasePath, "Integra7Control.ico");
                if (File.Exists(iconPath)) this.Icon = new Icon(iconPath);
            }
            catch (Exception) { }

            // Runs before the device ID and device selection lines, so whatever values it puts
            // into fields such as integra7DeviceId, lastMidiDevice and lastMidiInDevice are the
            // ones used below.
            LoadSettings();
            RefreshSavedPatchesCombo();

            // The control shows the 1-based ID while the SysEx builder gets the 0-based byte. With
            // the default of 17, the control shows 17 and sysEx.DeviceId becomes 16.
            numericUpDownDeviceId.Value = integra7DeviceId;
            sysEx.DeviceId = (byte)(integra7DeviceId - 1);

            //set focus to Search button & setup
            this.ActiveControl = buttonSearch;
            //setup cbTone & type piano
            cbTone.Text = "piano";
            // Text is set to piano before the items exist, so the box opens showing that word as
            // its search term without any selected index.
            cbTone.Items.Add("piano");
            cbTone.Items.Add("drums");
            cbTone.Items.Add("percussion");
            cbTone.Items.Add("bass");
            cbTone.Items.Add("organ");
            cbTone.Items.Add("keyboard");
            cbTone.Items.Add("strings");
            cbTone.Items.Add("choir");
            cbTone.Items.Add("synth");
            cbTone.Items.Add("guitar");
            cbTone.Items.Add("brass");
            cbTone.Items.Add("wind");
            cbTone.Items.Add("flute");
            cbTone.Items.Add("sax");
            cbTone.Items.Add("mallet");
            cbTone.Items.Add("plucked");
            cbTone.Items.Add("stroke");
            cbTone.Items.Add("pulsating");
            cbTone.Items.Add("accordion");
            cbTone.Items.Add("harmonica");

            // Set after LoadSettings, so this box is on at every start regardless of anything
            // loaded before it.
            checkBoxRemoveUserTones.Checked = true;

            //run begin MIDI device functions ================================ 
            //setup MIDI device 
            isMidiOpen = false;
            // Both lists are created here, before the calls that fill the combo boxes, so the
            // enumeration never meets a null list.
            midiInDevices = new ArrayList();
            midiOutDevices = new ArrayList();
            getMidiDevicesToComboBox();
            // Picks the output device named by lastMidiDevice from the freshly filled combo box;
            // the input side is handled the same way two lines below with lastMidiInDevice.
            midiDeviceSelect(lastMidiDevice);
            //copy the selected MIDI device to the second combo box
            comboBox_midiOutDevice.Text = lastMidiDevice;
            getMidiInDevicesToComboBox();
            midiInDeviceSelect(lastMidiInDevice);
            
            //run end MIDI device functions 
            //set numericUpDownNotes, numericUpDownChannel and the patch selectors to their default values
            numericUpDownNotes.Value = 36;
            // Because ValueChanged was attached in the constructor, this assignment runs
            // numericUpDownChannel_ValueChanged whenever the value changes from what it was.
            numericUpDownChannel.Value = 1;
            // Bank select MSB and LSB start at 0 while the patch selector starts at 1, since
            // patches here are counted from 1.
            nudMSB.Value = 0;
            nudLSB.Value = 0;
            nudPatch.Value = 1;

            // From this point updateThreadDelegate is non-null, so background work can marshal
            // status updates back to the UI thread.
            updateThreadDelegate = new MethodInvoker(this.updateThreadStatus);

            // A range of 0 to 1000 gives the bar a thousand steps; for example, a value of 250
            // fills a quarter of it.
            progressBarPatch.Minimum = 0;
            progressBarPatch.Maximum = 1000;
            progressBarPatch.Value = 0;
            // The label and bar are reset to an empty 0:00 state and hidden until a playback makes
            // them relevant.
            labelPlaybackProgress.Text = "0:00 / 0:00";
            SetPlaybackProgressVisible(false);


            numericUpDownDelay.Enabled = true;
            numericUpDownNotes.Enabled = true;
            numericUpDownChannel.Enabled = true;
            numericUpDownOctave.Enabled = true;

            // Each line of the parsed sound list becomes one array entry. Unlike the icon above,
            // nothing catches a failure here, so the file must exist in the base folder or the
            // exception leaves the Load handler.
            Integra7Sounds = File.ReadAllLines(projectBasePath + "\\INTEGRA-7_SoundList_Parsed.txt");
            // Must come after Integra7Sounds is read, since that array is the data the lookup is
            // built from.
            BuildSoundNameLookup();
            // A fresh list is made on each load, so the 79 calls below always start from zero
            // entries.
            toneList = new List<string[]>();

            // Each call adds one entry, passing its sequence number, the expansionTest result for
            // that same number, a category, a list title, and three range strings exactly as
            // written. The second part of some bank strings has two digits and some has three, so
            // code that parses them must accept both.
            Integra7ToneList(toneList,  1, expansionTest( 1), "Studio Set1 (channel 16)", "Studio Set", "85-00", "001-064", "0001-0024");
            Integra7ToneList(toneList,  2, expansionTest( 2), "SuperNATURAL Acoustic Tones", "User SN Acoustic Tone", "89-00", "001-128", "0001-0128");
            Integra7ToneList(toneList,  3, expansionTest( 3), "SuperNATURAL Acoustic Tones", "User SN Acoustic Tone", "89-01", "001-128", "0129-0256");
            Integra7ToneList(toneList,  4, expansionTest( 4), "SuperNATURAL Acoustic Tones", "Preset SN Acoustic Tone", "89-64", "001-128", "0001-0128");
            Integra7ToneList(toneList,  5, expansionTest( 5), "SuperNATURAL Acoustic Tones", "Preset SN Acoustic Tone", "89-65", "001-128", "0129-0256");
            Integra7ToneList(toneList,  6, expansionTest( 6), "SuperNATURAL Synth Tones", "User SN Synth Tone 1", "95-00", "001-128", "0001-0512");
            Integra7ToneList(toneList,  7, expansionTest( 7), "SuperNATURAL Synth Tones", "User SN Synth Tone 2", "95-01", "001-128", "0001-0512");
            Integra7ToneList(toneList,  8, expansionTest( 8), "SuperNATURAL Synth Tones", "User SN Synth Tone 3", "95-02", "001-128", "0001-0512");
            Integra7ToneList(toneList,  9, expansionTest( 9), "SuperNATURAL Synth Tones", "User SN Synth Tone 4", "95-03", "001-128", "0001-0512");
            Integra7ToneList(toneList, 10, expansionTest(10), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 1", "95-64", "001-128", "0001-0128");
            Integra7ToneList(toneList, 11, expansionTest(11), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 2", "95-65", "001-128", "0129-0256");
            Integra7ToneList(toneList, 12, expansionTest(12), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 3", "95-66", "001-128", "0257-0384");
            Integra7ToneList(toneList, 13, expansionTest(13), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 4", "95-67", "001-128", "0385-0512");
            Integra7ToneList(toneList, 14, expansionTest(14), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 5", "95-68", "001-128", "0513-0640");
            Integra7ToneList(toneList, 15, expansionTest(15), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 6", "95-69", "001-128", "0641-0768");
            Integra7ToneList(toneList, 16, expansionTest(16), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 7", "95-70", "001-128", "0769-0896");
            Integra7ToneList(toneList, 17, expansionTest(17), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 8", "95-71", "001-128", "0897-1024");
            Integra7ToneList(toneList, 18, expansionTest(18), "SuperNATURAL Synth Tones", "Preset SN Synth Tone 9", "95-72", "001-128", "1025-1109");
            Integra7ToneList(toneList, 19, expansionTest(19), "SuperNATURAL Drum Kits" , "User SN Drum Kit", "88-00", "001-064", "0001-0064");
            Integra7ToneList(toneList, 20, expansionTest(20), "SuperNATURAL Drum Kits" , "Preset SN Drum Kit", "88-64", "001-026", "0001-0026");
            Integra7ToneList(toneList, 21, expansionTest(21), "PCM Synth Tones ", "User PCM Synth Tone 1", "87-00", "001-128", "0001-0256");
            Integra7ToneList(toneList, 22, expansionTest(22), "PCM Synth Tones ", "User PCM Synth Tone 2", "87-01", "001-128", "0001-0256");
            Integra7ToneList(toneList, 23, expansionTest(23), "PCM Synth Tones ", "Preset PCM Synth Tone 1", "87-64", "001-128", "0001-0128");
            Integra7ToneList(toneList, 24, expansionTest(24), "PCM Synth Tones ", "Preset PCM Synth Tone 2", "87-65", "001-128", "0129-0256");
            Integra7ToneList(toneList, 25, expansionTest(25), "PCM Synth Tones ", "Preset PCM Synth Tone 3", "87-66", "001-128", "0257-0384");
            Integra7ToneList(toneList, 26, expansionTest(26), "PCM Synth Tones ", "Preset PCM Synth Tone 4", "87-67", "001-128", "0385-0512");
            Integra7ToneList(toneList, 27, expansionTest(27), "PCM Synth Tones ", "Preset PCM Synth Tone 5", "87-68", "001-128", "0513-0640");
            Integra7ToneList(toneList, 28, expansionTest(28), "PCM Synth Tones ", "Preset PCM Synth Tone 6", "87-69", "001-128", "0641-0768");
            Integra7ToneList(toneList, 29, expansionTest(29), "PCM Synth Tones ", "Preset PCM Synth Tone 7", "87-70", "001-128", "0769-0896");
            Integra7ToneList(toneList, 30, expansionTest(30), "PCM Synth Tones ", "GM2 Tones 1", "121-00", "001-128", "0001-0128");
            Integra7ToneList(toneList, 31, expansionTest(31), "PCM Synth Tones ", "GM2 Tones 2", "121-01", "001-128", "0001-0128");
            Integra7ToneList(toneList, 32, expansionTest(32), "PCM Synth Tones ", "GM2 Tones 3", "121-02", "001-128", "0001-0128");
            Integra7ToneList(toneList, 33, expansionTest(33), "PCM Drum Kits", "User PCM Drum Kit", "86-00", "001-032", "0001-0032");
            Integra7ToneList(toneList, 34, expansionTest(34), "PCM Drum Kits", "Preset PCM Drum Kit", "86-64", "001-014", "0001-0014");
            Integra7ToneList(toneList, 35, expansionTest(35), "PCM Drum Kits", "GM2 Drum Kit", "120-00", "001-057", "0001-0009");
            Integra7ToneList(toneList, 36, expansionTest(36), "Expansion Sounds", " Tone (SRX01) Dynamic Drum Kits" , "93-00", "001-041", "0001-0041");
            Integra7ToneList(toneList, 37, expansionTest(37), "Expansion Sounds", " Drum (SRX01) Dynamic Drum Kits" , "92-00", "001-041", "0001-0079");
            Integra7ToneList(toneList, 38, expansionTest(38), "Expansion Sounds", " Tone (SRX02) Concert Piano" , "93-01", "001-050", "0001-0050");
            Integra7ToneList(toneList, 39, expansionTest(39), "Expansion Sounds", " Tone (SRX03) Studio SRX" , "93-02", "001-128", "0001-0128");
            Integra7ToneList(toneList, 40, expansionTest(40), "Expansion Sounds", " Drum (SRX03) Studio SRX" , "92-02", "001-012", "0001-0012");
            Integra7ToneList(toneList, 41, expansionTest(41), "Expansion Sounds", " Tone (SRX04) Symphonique Strings" , "93-03", "001-128", "0001-0128");
            Integra7ToneList(toneList, 42, expansionTest(42), "Expansion Sounds", " Tone 1 (SRX05) Supreme Dance" , "93-04", "001-128", "0001-0128");
            Integra7ToneList(toneList, 43, expansionTest(43), "Expansion Sounds", " Tone 2 (SRX05) Supreme Dance" , "93-05", "001-128", "0129-0256");
            Integra7ToneList(toneList, 44, expansionTest(44), "Expansion Sounds", " Tone 3 (SRX05) Supreme Dance" , "93-06", "001-056", "0257-0312");
            Integra7ToneList(toneList, 45, expansionTest(45), "Expansion Sounds", " Drum   (SRX05) Supreme Dance" , "92-04", "001-034", "0001-0034");
            Integra7ToneList(toneList, 46, expansionTest(46), "Expansion Sounds", " Tone 1 (SRX06) Complete Orchestra" , "93-07", "001-128", "0001-0128");
            Integra7ToneList(toneList, 47, expansionTest(47), "Expansion Sounds", " Tone 2 (SRX06) Complete Orchestra" , "93-08", "001-128", "0129-0256");
            Integra7ToneList(toneList, 48, expansionTest(48), "Expansion Sounds", " Tone 3 (SRX06) Complete Orchestra" , "93-09", "001-128", "0257-0384");
            Integra7ToneList(toneList, 49, expansionTest(49), "Expansion Sounds", " Tone 4 (SRX06) Complete Orchestra" , "93-10", "001-065", "0385-0449");
            Integra7ToneList(toneList, 50, expansionTest(50), "Expansion Sounds", " Drum   (SRX06) Complete Orchestra" , "92-07", "001-005", "0001-0005");
            Integra7ToneList(toneList, 51, expansionTest(51), "Expansion Sounds", " Tone 1 (SRX07) Ultimate Keys" , "93-11", "001-128", "0001-0128");
            Integra7ToneList(toneList, 52, expansionTest(52), "Expansion Sounds", " Tone 2 (SRX07) Ultimate Keys" , "93-12", "001-128", "0129-0256");
            Integra7ToneList(toneList, 53, expansionTest(53), "Expansion Sounds", " Tone 3 (SRX07) Ultimate Keys" , "93-13", "001-128", "0257-0384");
            Integra7ToneList(toneList, 54, expansionTest(54), "Expansion Sounds", " Tone 4 (SRX07) Ultimate Keys" , "93-14", "001-091", "0385-0475");
            Integra7ToneList(toneList, 55, expansionTest(55), "Expansion Sounds", " Drum   (SRX07) Ultimate Keys" , "92-11", "001-011", "0001-0011");
            Integra7ToneList(toneList, 56, expansionTest(56), "Expansion Sounds", " Tone 1 (SRX08)  Platinum Trax" , "93-15", "001-128", "0001-0128");
            Integra7ToneList(toneList, 57, expansionTest(57), "Expansion Sounds", " Tone 2 (SRX08)  Platinum Trax" , "93-16", "001-128", "0129-0256");
            Integra7ToneList(toneList, 58, expansionTest(58), "Expansion Sounds", " Tone 3 (SRX08)  Platinum Trax" , "93-17", "001-128", "0257-0384");
            Integra7ToneList(toneList, 59, expansionTest(59), "Expansion Sounds", " Tone 4 (SRX08)  Platinum Trax" , "93-18", "001-064", "0385-0448");
            Integra7ToneList(toneList, 60, expansionTest(60), "Expansion Sounds", " Drum   (SRX08)  Platinum Trax" , "92-15", "001-021", "0001-0012");
            Integra7ToneList(toneList, 61, expansionTest(61), "Expansion Sounds", " Tone 1 (SRX09) World Collection" , "93-019", "001-128", "0001-0128");
            Integra7ToneList(toneList, 62, expansionTest(62), "Expansion Sounds", " Tone 2 (SRX09) World Collection" , "93-020", "001-128", "0129-0256");
            Integra7ToneList(toneList, 63, expansionTest(63), "Expansion Sounds", " Tone 3 (SRX09) World Collection" , "93-021", "001-128", "0257-0384");
            Integra7ToneList(toneList, 64, expansionTest(64), "Expansion Sounds", " Tone 4 (SRX09) World Collection" , "93-022", "001-030", "0385-0414");
            Integra7ToneList(toneList, 65, expansionTest(65), "Expansion Sounds", " Drum   (SRX09) World Collection" , "92-019", "001-021", "0001-0012");
            Integra7ToneList(toneList, 66, expansionTest(66), "Expansion Sounds", " Tone (SRX10) Big Brass Ensemble" , "93-023", "001-100", "0001-0100");
            Integra7ToneList(toneList, 67, expansionTest(67), "Expansion Sounds", " Tone (SRX11) Complete Piano" , "93-024", "001-042", "0001-0042");
            Integra7ToneList(toneList, 68, expansionTest(68), "Expansion Sounds", " Tone (SRX12) Classic EPs" , "93-026", "001-050", "0001-0050");
            Integra7ToneList(toneList, 69, expansionTest(69), "Expansion Sounds", " Tone (ExSN1) Ethnic " , "89-096", "001-017", "0001-0017");
            Integra7ToneList(toneList, 70, expansionTest(70), "Expansion Sounds", " Tone (ExSN2) WoodWinds" , "89-097", "001-017", "0001-0017");
            Integra7ToneList(toneList, 71, expansionTest(71), "Expansion Sounds", " Tone (ExSN3) Session" , "89-098", "001-050", "0001-0050");
            Integra7ToneList(toneList, 72, expansionTest(72), "Expansion Sounds", " Tone (ExSN4) Acc Guitar" , "89-099", "001-012", "0001-0012");
            Integra7ToneList(toneList, 73, expansionTest(73), "Expansion Sounds", " Tone (ExSN5) Brass " , "89-100", "001-012", "0001-0012");
            Integra7ToneList(toneList, 74, expansionTest(74), "Expansion Sounds", " Tone (ExSN6) SFX" , "88-101", "001-007", "0001-0007");
            Integra7ToneList(toneList, 75, expansionTest(75), "Expansion Sounds", " Tone 1 (ExPCM) HQ GM2 + HQ PCM " , "97-000", "001-128", "0001-0128");
            Integra7ToneList(toneList, 76, expansionTest(76), "Expansion Sounds", " Tone 2 (ExPCM) HQ GM2 + HQ PCM " , "97-001", "001-128", "0129-0256");
            Integra7ToneList(toneList, 77, expansionTest(77), "Expansion Sounds", " Tone 3 (ExPCM) HQ GM2 + HQ PCM " , "97-002", "001-128", "0257-0384");
            Integra7ToneList(toneList, 78, expansionTest(78), "Expansion Sounds", " Tone 4 (ExPCM) HQ GM2 + HQ PCM " , "97-003", "001-128", "0385-0512");
            Integra7ToneList(toneList, 79, expansionTest(79), "Expansion Sounds", " Drum   (ExPCM) HQ GM2 + HQ PCM " , "96-000", "001-019", "0001-0019");

            //Run loadGridview
            loadGridview();
            // Runs after loadGridview and once toneList is complete, so the grid setup sees the
            // full list built above.
            initGridview();
            initGridviewPreview();
            // Loaded after the grids are initialised.
            LoadStudioSetList();
            // Cleared so that no preview name shows before any patch is chosen.
            labelPreviewName.Text = "";

            //setup option 2 controls
            radioButtonScale.Checked = true;
            // Matches the Scale radio button checked just above, so the visible controls agree
            // with the selected option.
            scaleControlsOn();
            UpdateExpansionSlotLabels();
            // The parts grid is set up first, so it already exists when the asynchronous read that
            // fills it with part names is started.
            InitPartsGrid();
            ReadPartNamesAsync(500);   // populate the part names on startup
        }


        #endregion

    }
}
