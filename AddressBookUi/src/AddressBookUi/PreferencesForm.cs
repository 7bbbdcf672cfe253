/*
 * A tabbed preferences dialog for account, application behavior, audio devices, audio buffering
 * and appearance, filled from the values DpiHelper returns. LoadSettings copies those values into
 * the controls and then clears the change flags. After that, each control's change handler sets
 * settingsChanged or accountChanged and enables Apply, and OK or Apply call SaveSettings. The
 * color picker and the transparency slider preview straight onto the active main form obtained
 * from Launcher, and Cancel puts the saved light color back. The notification icon is set, cleared
 * and requested through iconUpdater by user name and domain, and a Ctrl+Alt drag of the OK button
 * on the About tab into the warning label opens RosterForm.
 */
using System;
using System.Drawing;
using System.Web;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Resources;
using Sorting;
using AutoUpdate;
using B;
namespace AddressBookUi
{
    [Author("Jordan Lee")]
    public partial class PreferencesForm : Form
    {
        /// <summary>
        /// Public so the owner can read or prefill the account fields; LoadSettings fills only the
        /// user name box and leaves the password box empty.
        /// </summary>
        public TextBox UserNameBox;
        public TextBox PasswordBox;
        private Label audioBufferingLabel;
        private Button okButton;
        private Button cancelButton;
        private Button applyButton;
        private Label playPanicShortenLabel;
        private Label playIncreasePanicLabel;
        private Label playFillLabel;
        private Label playIdealBufferLabel;
        private Label silenceSettingsLabel;
        private CheckBox transmitSilenceCheck;
        private Label microphoneSilenceLabel;
        private Label speakerSilenceLabel;
        private Label keepTransmittingLabel;
        private Label agcSettingsLabel;
        private CheckBox useSpeakerAgcCheck;
        private CheckBox useMicrophoneAgcCheck;
        private Label speakerAgcLevelLabel;
        private Label microphoneAgcLevelLabel;
        private NumericUpDown speakerSilenceUpDown;
        private NumericUpDown microphoneSilenceUpDown;
        private NumericUpDown microphoneAgcLevelUpDown;
        private NumericUpDown speakerAgcLevelUpDown;
        private NumericUpDown playIdealBufferUpDown;
        private NumericUpDown playFillUpDown;
        private NumericUpDown playIncreasePanicUpDown;
        private NumericUpDown playPanicShortenUpDown;
        private NumericUpDown keepTransmittingUpDown;
        private Label audioSettingsLabel;
        private Label holdInJitterLabel;
        private NumericUpDown holdInJitterUpDown;
        private System.ComponentModel.Container components;
        private Label appBehaviorLabel;
        private Label authUserLabel;
        private Label passwordLabel;
        private Label userAccountLabel;
        private Label passwordWarningLabel;
        private TabPage personalPage;
        private TabPage applicationPage;
        private TabPage audioPage;
        private TabPage aboutPage;
        private Label audioDevicesLabel;
        private Label microphoneDeviceLabel;
        private Label speakerDeviceLabel;
        private ComboBox microphoneDeviceCombo;
        private ComboBox speakerDeviceCombo;
        private ComboBox ringingDeviceCombo;
        private PictureBox microphonePicture;
        private PictureBox speakerPicture;
        private PictureBox telephonePicture;
        private Label ringingDeviceLabel;
        private PictureBox aboutPicture;
        private Label warningLawLabel;
        private Label copyrightLabel;
        private Label productNameLabel;
        private SeparatorLine line1;
        private SeparatorLine line2;
        private SeparatorLine line3;
        private SeparatorLine line4;
        private SeparatorLine line5;
        private SeparatorLine line6;
        private SeparatorLine line7;
        private SeparatorLine line8;
        private Label transparencyLabel;
        private TrackBar transparencyTrackBar;
        /// <summary>
        /// Position the OK button is put back to when a drag ends and whenever the selected tab
        /// changes.
        /// </summary>
        private Point okButtonHome;
        private Label alphaColorLabel;
        private SeparatorLine line9;
        private PictureBox alphaPicture;
        private PictureBox colorsPicture;
        /// <summary>
        /// Start of the current 100 ms sampling window for ColorsPicture_MouseMove; it begins at
        /// construction, so moves within the first 100 ms skip sampling, though MouseDown still
        /// samples.
        /// </summary>
        private DateTime lastColorPick = DateTime.Now;
        public CheckBox LaunchAtStartupCheck;
        public CheckBox StartHiddenCheck;
        public CheckBox AlwaysOnTopCheck;
        public TabControl SettingsTabControl;
        /// <summary>
        /// Mirror the Ctrl and Alt state from the form's KeyDown and KeyUp; OkButton_MouseDown
        /// reads them and clears them when it starts a drag.
        /// </summary>
        private bool controlDown = false;
        private bool altDown = false;
        /// <summary>
        /// Last cursor position in screen coordinates, used to turn each MouseMove into a delta for
        /// the OK button drag.
        /// </summary>
        private Point lastCursor;
        /// <summary>
        /// Popup tied to the user name box; it is hidden when the dialog moves and dropped when the
        /// box loses focus, and it is null when none is held.
        /// </summary>
        private AuthSession authSession;
        /// <summary>
        /// While true, the three device combo handlers do nothing, so filling the lists neither
        /// marks settings as changed nor overwrites the device ids below.
        /// </summary>
        private bool loadingDevices = false;
        /// <summary>
        /// True only between a qualifying OkButton_MouseDown and the next MouseUp.
        /// </summary>
        private bool draggingOk = false;
        /// <summary>
        /// Set when a drag actually shifted the button, so the Click that follows the release does
        /// not save and close; OkButton_Click resets it.
        /// </summary>
        private bool okMoved = false;
        /// <summary>
        /// Set by any check box, spin box or device change; accountChanged tracks the user name and
        /// password boxes separately, and LoadSettings clears both.
        /// </summary>
        private bool settingsChanged = false;
        /// <summary>
        /// Device ids taken from the selected DeviceItem of each combo and seeded by LoadSettings
        /// from the stored values.
        /// </summary>
        private int speakerDevice;
        private int microphoneDevice;
        private int ringingDevice;
        /// <summary>
        /// Full ring tone path; the box itself shows only the file name without extension, and
        /// emptying the box clears this field.
        /// </summary>
        private string ringTonePath = "";
        private bool accountChanged = false;
        private SeparatorLine line10;
        private Label notificationIconLabel;
        private OpenFileDialog iconFileDialog;
        private Button browseIconButton;
        private PictureBox iconPicture;
        /// <summary>
        /// Used to set, clear and request the current user's notification icon, keyed by user name
        /// and domain.
        /// </summary>
        private IconUpdater iconUpdater;
        private Button sipCaptureButton;
        private TextBox ringToneBox;
        private Button browseRingToneButton;
        private Label ringToneLabel;
        private Button playButton;
        private Button clearIconButton;
        private global::A.CodecInfo[] codecs;

        /// <summary>
        /// The index follows the order in which the pages are added to SettingsTabControl, not
        /// their TabIndex values: 0 is Personal, 1 Application, 2 About and 3 Audio. Setting it
        /// fires SelectedIndexChanged, which returns the OK button home and stops audio preview
        /// unless About is chosen.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return this.SettingsTabControl.SelectedIndex; }
            set { this.SettingsTabControl.SelectedIndex = value; }
        }

        /// <summary>
        /// Builds every control with its designer defaults, wrapped in SuspendLayout and BeginInit
        /// pairs so layout and range checks run once at the end. Captions ending in an asterisk are
        /// placeholders: each control's Name is its localization key for TranslateControls, and its
        /// prefix decides font scaling in ScaleFonts, so renaming a control changes both. In each
        /// decimal array, the fourth word's value 65536 sets one decimal place, so {8,0,0,65536} is
        /// 0.8 and {1,0,0,65536} is 0.1. The transparency track bar runs from 0 to 70.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager resources = new ResourceManager(typeof(PreferencesForm));
            this.line10 = new SeparatorLine();
            this.line9 = new SeparatorLine();
            this.line8 = new SeparatorLine();
            this.line7 = new SeparatorLine();
            this.line6 = new SeparatorLine();
            this.line5 = new SeparatorLine();
            this.line4 = new SeparatorLine();
            this.line3 = new SeparatorLine();
            this.line2 = new SeparatorLine();
            this.line1 = new SeparatorLine();
            this.UserNameBox = new TextBox();
            this.PasswordBox = new TextBox();
            this.authUserLabel = new Label();
            this.passwordLabel = new Label();
            this.SettingsTabControl = new TabControl();
            this.personalPage = new TabPage();
            this.clearIconButton = new Button();
            this.iconPicture = new PictureBox();
            this.notificationIconLabel = new Label();
            this.browseIconButton = new Button();
            this.passwordWarningLabel = new Label();
            this.userAccountLabel = new Label();
            this.applicationPage = new TabPage();
            this.playButton = new Button();
            this.ringingDeviceCombo = new ComboBox();
            this.browseRingToneButton = new Button();
            this.ringToneBox = new TextBox();
            this.transparencyTrackBar = new TrackBar();
            this.alphaPicture = new PictureBox();
            this.colorsPicture = new PictureBox();
            this.speakerDeviceCombo = new ComboBox();
            this.microphoneDeviceCombo = new ComboBox();
            this.alphaColorLabel = new Label();
            this.transparencyLabel = new Label();
            this.ringingDeviceLabel = new Label();
            this.speakerPicture = new PictureBox();
            this.microphonePicture = new PictureBox();
            this.telephonePicture = new PictureBox();
            this.speakerDeviceLabel = new Label();
            this.microphoneDeviceLabel = new Label();
            this.audioDevicesLabel = new Label();
            this.AlwaysOnTopCheck = new CheckBox();
            this.StartHiddenCheck = new CheckBox();
            this.LaunchAtStartupCheck = new CheckBox();
            this.appBehaviorLabel = new Label();
            this.ringToneLabel = new Label();
            this.aboutPage = new TabPage();
            this.sipCaptureButton = new Button();
            this.warningLawLabel = new Label();
            this.copyrightLabel = new Label();
            this.productNameLabel = new Label();
            this.aboutPicture = new PictureBox();
            this.audioPage = new TabPage();
            this.holdInJitterUpDown = new NumericUpDown();
            this.holdInJitterLabel = new Label();
            this.audioSettingsLabel = new Label();
            this.keepTransmittingUpDown = new NumericUpDown();
            this.speakerSilenceUpDown = new NumericUpDown();
            this.microphoneSilenceUpDown = new NumericUpDown();
            this.microphoneAgcLevelUpDown = new NumericUpDown();
            this.speakerAgcLevelUpDown = new NumericUpDown();
            this.playIdealBufferUpDown = new NumericUpDown();
            this.playFillUpDown = new NumericUpDown();
            this.playIncreasePanicUpDown = new NumericUpDown();
            this.playPanicShortenUpDown = new NumericUpDown();
            this.microphoneAgcLevelLabel = new Label();
            this.speakerAgcLevelLabel = new Label();
            this.useMicrophoneAgcCheck = new CheckBox();
            this.useSpeakerAgcCheck = new CheckBox();
            this.agcSettingsLabel = new Label();
            this.keepTransmittingLabel = new Label();
            this.speakerSilenceLabel = new Label();
            this.microphoneSilenceLabel = new Label();
            this.transmitSilenceCheck = new CheckBox();
            this.silenceSettingsLabel = new Label();
            this.playIdealBufferLabel = new Label();
            this.playFillLabel = new Label();
            this.playIncreasePanicLabel = new Label();
            this.playPanicShortenLabel = new Label();
            this.audioBufferingLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.applyButton = new Button();
            this.iconFileDialog = new OpenFileDialog();
            this.SettingsTabControl.SuspendLayout();
            this.personalPage.SuspendLayout();
            this.applicationPage.SuspendLayout();
            this.transparencyTrackBar.BeginInit();
            this.aboutPage.SuspendLayout();
            this.audioPage.SuspendLayout();
            this.holdInJitterUpDown.BeginInit();
            this.keepTransmittingUpDown.BeginInit();
            this.speakerSilenceUpDown.BeginInit();
            this.microphoneSilenceUpDown.BeginInit();
            this.microphoneAgcLevelUpDown.BeginInit();
            this.speakerAgcLevelUpDown.BeginInit();
            this.playIdealBufferUpDown.BeginInit();
            this.playFillUpDown.BeginInit();
            this.playIncreasePanicUpDown.BeginInit();
            this.playPanicShortenUpDown.BeginInit();
            this.SuspendLayout();
            this.line10.Location = new Point(8, 112);
            this.line10.Name = "lineControl10";
            this.line10.SetLineSize(new Size(288, 2));
            this.line10.TabIndex = 87;
            this.line10.Text = "lineControl";
            this.line9.Location = new Point(4, 328);
            this.line9.Name = "lineControl9";
            this.line9.SetLineSize(new Size(288, 2));
            this.line9.TabIndex = 67;
            this.line9.Text = "lineControl";
            this.line9.Visible = false;
            this.line8.Location = new Point(8, 288);
            this.line8.Name = "lineControl8";
            this.line8.SetLineSize(new Size(288, 2));
            this.line8.TabIndex = 64;
            this.line8.Text = "lineControl";
            this.line7.Location = new Point(8, 260);
            this.line7.Name = "lineControl7";
            this.line7.SetLineSize(new Size(288, 2));
            this.line7.TabIndex = 56;
            this.line7.Text = "lineControl";
            this.line6.Location = new Point(8, 168);
            this.line6.Name = "lineControl6";
            this.line6.SetLineSize(new Size(288, 2));
            this.line6.TabIndex = 55;
            this.line6.Text = "lineControl";
            this.line5.Location = new Point(8, 72);
            this.line5.Name = "lineControl5";
            this.line5.SetLineSize(new Size(288, 2));
            this.line5.TabIndex = 54;
            this.line5.Text = "lineControl";
            this.line4.Location = new Point(8, 24);
            this.line4.Name = "lineControl4";
            this.line4.SetLineSize(new Size(288, 2));
            this.line4.TabIndex = 53;
            this.line4.Text = "lineControl";
            this.line3.Location = new Point(8, 115);
            this.line3.Name = "lineControl3";
            this.line3.SetLineSize(new Size(288, 2));
            this.line3.TabIndex = 62;
            this.line3.Text = "lineControl";
            this.line2.Location = new Point(8, 24);
            this.line2.Name = "lineControl2";
            this.line2.SetLineSize(new Size(288, 2));
            this.line2.TabIndex = 61;
            this.line2.Text = "lineControl";
            this.line1.Location = new Point(8, 24);
            this.line1.Name = "lineControl1";
            this.line1.SetLineSize(new Size(288, 2));
            this.line1.TabIndex = 84;
            this.line1.Text = "lineControl";
            this.UserNameBox.Location = new Point(108, 32);
            this.UserNameBox.MaxLength = 30;
            this.UserNameBox.Name = "tbAuthorizationUserName";
            this.UserNameBox.Size = new Size(188, 20);
            this.UserNameBox.TabIndex = 2;
            this.UserNameBox.Text = "";
            this.UserNameBox.LostFocus += new EventHandler(this.UserNameBox_LostFocus);
            this.UserNameBox.KeyPress += new KeyPressEventHandler(this.UserNameBox_KeyPress);
            this.UserNameBox.TextChanged += new EventHandler(this.AccountBox_TextChanged);
            this.PasswordBox.Location = new Point(108, 56);
            this.PasswordBox.MaxLength = 20;
            this.PasswordBox.Name = "tbPassword";
            this.PasswordBox.PasswordChar = '*';
            this.PasswordBox.Size = new Size(188, 20);
            this.PasswordBox.TabIndex = 4;
            this.PasswordBox.Text = "";
            this.PasswordBox.TextChanged += new EventHandler(this.AccountBox_TextChanged);
            this.authUserLabel.Location = new Point(8, 36);
            this.authUserLabel.Name = "LAuthUser";
            this.authUserLabel.Size = new Size(100, 16);
            this.authUserLabel.TabIndex = 82;
            this.authUserLabel.Text = "User Name:*";
            this.passwordLabel.Location = new Point(8, 60);
            this.passwordLabel.Name = "LPassword";
            this.passwordLabel.Size = new Size(100, 16);
            this.passwordLabel.TabIndex = 81;
            this.passwordLabel.Text = "Password:*";
            this.SettingsTabControl.Controls.Add(this.personalPage);
            this.SettingsTabControl.Controls.Add(this.applicationPage);
            this.SettingsTabControl.Controls.Add(this.aboutPage);
            this.SettingsTabControl.Controls.Add(this.audioPage);
            this.SettingsTabControl.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.SettingsTabControl.Location = new Point(8, 8);
            this.SettingsTabControl.Name = "tabControlSettings";
            this.SettingsTabControl.SelectedIndex = 0;
            this.SettingsTabControl.Size = new Size(316, 364);
            this.SettingsTabControl.TabIndex = 100;
            this.SettingsTabControl.SelectedIndexChanged += new EventHandler(this.SettingsTabControl_SelectedIndexChanged);
            this.personalPage.Controls.Add(this.clearIconButton);
            this.personalPage.Controls.Add(this.iconPicture);
            this.personalPage.Controls.Add(this.notificationIconLabel);
            this.personalPage.Controls.Add(this.line10);
            this.personalPage.Controls.Add(this.browseIconButton);
            this.personalPage.Controls.Add(this.PasswordBox);
            this.personalPage.Controls.Add(this.line1);
            this.personalPage.Controls.Add(this.passwordWarningLabel);
            this.personalPage.Controls.Add(this.userAccountLabel);
            this.personalPage.Controls.Add(this.authUserLabel);
            this.personalPage.Controls.Add(this.passwordLabel);
            this.personalPage.Controls.Add(this.UserNameBox);
            this.personalPage.Location = new Point(4, 22);
            this.personalPage.Name = "tabPagePersonal";
            this.personalPage.Size = new Size(308, 338);
            this.personalPage.TabIndex = 0;
            this.personalPage.Text = "Personal Settings*";
            this.clearIconButton.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.clearIconButton.Location = new Point(68, 120);
            this.clearIconButton.Name = "btnClearIcon";
            this.clearIconButton.Size = new Size(72, 20);
            this.clearIconButton.TabIndex = 90;
            this.clearIconButton.Text = "Clear Icon*";
            this.clearIconButton.Click += new EventHandler(this.ClearIconButton_Click);
            this.iconPicture.BackColor = Color.White;
            this.iconPicture.BorderStyle = BorderStyle.FixedSingle;
            this.iconPicture.Location = new Point(8, 120);
            this.iconPicture.Name = "pBoxSoftphoneIcon";
            this.iconPicture.Size = new Size(50, 50);
            this.iconPicture.SizeMode = PictureBoxSizeMode.StretchImage;
            this.iconPicture.TabIndex = 89;
            this.iconPicture.TabStop = false;
            this.notificationIconLabel.AutoSize = true;
            this.notificationIconLabel.Location = new Point(8, 96);
            this.notificationIconLabel.Name = "LNotificationIcon";
            this.notificationIconLabel.Size = new Size(89, 16);
            this.notificationIconLabel.TabIndex = 88;
            this.notificationIconLabel.Text = "Notification Icon*";
            this.browseIconButton.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.browseIconButton.Location = new Point(68, 150);
            this.browseIconButton.Name = "btnBrowse";
            this.browseIconButton.Size = new Size(72, 20);
            this.browseIconButton.TabIndex = 86;
            this.browseIconButton.Text = "Browse*";
            this.browseIconButton.Click += new EventHandler(this.BrowseIconButton_Click);
            this.passwordWarningLabel.Location = new Point(108, 76);
            this.passwordWarningLabel.Name = "LPasswordWarning";
            this.passwordWarningLabel.Size = new Size(180, 16);
            this.passwordWarningLabel.TabIndex = 83;
            this.passwordWarningLabel.Text = "* Leave it blank to keep password*";
            this.userAccountLabel.AutoSize = true;
            this.userAccountLabel.Location = new Point(8, 8);
            this.userAccountLabel.Name = "LUserAccount";
            this.userAccountLabel.Size = new Size(77, 16);
            this.userAccountLabel.TabIndex = 45;
            this.userAccountLabel.Text = "User Account*";
            this.applicationPage.Controls.Add(this.playButton);
            this.applicationPage.Controls.Add(this.ringingDeviceCombo);
            this.applicationPage.Controls.Add(this.browseRingToneButton);
            this.applicationPage.Controls.Add(this.ringToneBox);
            this.applicationPage.Controls.Add(this.transparencyTrackBar);
            this.applicationPage.Controls.Add(this.alphaPicture);
            this.applicationPage.Controls.Add(this.colorsPicture);
            this.applicationPage.Controls.Add(this.speakerDeviceCombo);
            this.applicationPage.Controls.Add(this.microphoneDeviceCombo);
            this.applicationPage.Controls.Add(this.line9);
            this.applicationPage.Controls.Add(this.alphaColorLabel);
            this.applicationPage.Controls.Add(this.transparencyLabel);
            this.applicationPage.Controls.Add(this.line3);
            this.applicationPage.Controls.Add(this.line2);
            this.applicationPage.Controls.Add(this.line8);
            this.applicationPage.Controls.Add(this.ringingDeviceLabel);
            this.applicationPage.Controls.Add(this.speakerPicture);
            this.applicationPage.Controls.Add(this.microphonePicture);
            this.applicationPage.Controls.Add(this.telephonePicture);
            this.applicationPage.Controls.Add(this.speakerDeviceLabel);
            this.applicationPage.Controls.Add(this.microphoneDeviceLabel);
            this.applicationPage.Controls.Add(this.audioDevicesLabel);
            this.applicationPage.Controls.Add(this.AlwaysOnTopCheck);
            this.applicationPage.Controls.Add(this.StartHiddenCheck);
            this.applicationPage.Controls.Add(this.LaunchAtStartupCheck);
            this.applicationPage.Controls.Add(this.appBehaviorLabel);
            this.applicationPage.Controls.Add(this.ringToneLabel);
            this.applicationPage.Location = new Point(4, 22);
            this.applicationPage.Name = "tabPageApplication";
            this.applicationPage.Size = new Size(308, 338);
            this.applicationPage.TabIndex = 2;
            this.applicationPage.Text = "Application Settings*";
            this.playButton.Location = new Point(240, 240);
            this.playButton.Name = "btnPlay";
            this.playButton.Size = new Size(56, 20);
            this.playButton.TabIndex = 73;
            this.playButton.Text = "Play*";
            this.playButton.Click += new EventHandler(this.PlayButton_Click);
            this.ringingDeviceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ringingDeviceCombo.Location = new Point(44, 204);
            this.ringingDeviceCombo.Name = "MRingingDevice";
            this.ringingDeviceCombo.Size = new Size(252, 21);
            this.ringingDeviceCombo.TabIndex = 59;
            this.ringingDeviceCombo.SelectedIndexChanged += new EventHandler(this.RingingDeviceCombo_SelectedIndexChanged);
            this.browseRingToneButton.Location = new Point(180, 240);
            this.browseRingToneButton.Name = "btnBrowseRingTone";
            this.browseRingToneButton.Size = new Size(56, 20);
            this.browseRingToneButton.TabIndex = 71;
            this.browseRingToneButton.Text = "Browse*";
            this.browseRingToneButton.Click += new EventHandler(this.BrowseRingToneButton_Click);
            this.ringToneBox.Location = new Point(44, 240);
            this.ringToneBox.Name = "txtPathRingTone";
            this.ringToneBox.ReadOnly = true;
            this.ringToneBox.Size = new Size(132, 20);
            this.ringToneBox.TabIndex = 70;
            this.ringToneBox.Text = "";
            this.ringToneBox.KeyDown += new KeyEventHandler(this.RingToneBox_KeyDown);
            this.ringToneBox.TextChanged += new EventHandler(this.RingToneBox_TextChanged);
            this.transparencyTrackBar.AutoSize = false;
            this.transparencyTrackBar.Location = new Point(8, 296);
            this.transparencyTrackBar.Maximum = 70;
            this.transparencyTrackBar.Name = "tbTransparency";
            this.transparencyTrackBar.Size = new Size(288, 36);
            this.transparencyTrackBar.TabIndex = 65;
            this.transparencyTrackBar.TickStyle = TickStyle.TopLeft;
            this.transparencyTrackBar.Scroll += new EventHandler(this.TransparencyTrackBar_Scroll);
            this.alphaPicture.BorderStyle = BorderStyle.FixedSingle;
            this.alphaPicture.Location = new Point(8, 304);
            this.alphaPicture.Name = "pBoxAlpha";
            this.alphaPicture.Size = new Size(44, 27);
            this.alphaPicture.TabIndex = 69;
            this.alphaPicture.TabStop = false;
            this.alphaPicture.Visible = false;
            this.alphaPicture.DoubleClick += new EventHandler(this.AlphaPicture_DoubleClick);
            this.colorsPicture.BorderStyle = BorderStyle.FixedSingle;
            this.colorsPicture.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorsPicture.Image = (Image)resources.GetObject("pBoxColors.Image");
            this.colorsPicture.Location = new Point(56, 304);
            this.colorsPicture.Name = "pBoxColors";
            this.colorsPicture.Size = new Size(242, 27);
            this.colorsPicture.TabIndex = 68;
            this.colorsPicture.TabStop = false;
            this.colorsPicture.Visible = false;
            this.colorsPicture.MouseUp += new MouseEventHandler(this.ColorsPicture_MouseUp);
            this.colorsPicture.MouseMove += new MouseEventHandler(this.ColorsPicture_MouseMove);
            this.colorsPicture.MouseDown += new MouseEventHandler(this.ColorsPicture_MouseDown);
            this.speakerDeviceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.speakerDeviceCombo.Location = new Point(44, 132);
            this.speakerDeviceCombo.Name = "MSpeakerDevice";
            this.speakerDeviceCombo.Size = new Size(252, 21);
            this.speakerDeviceCombo.TabIndex = 55;
            this.speakerDeviceCombo.SelectedIndexChanged += new EventHandler(this.SpeakerDeviceCombo_SelectedIndexChanged);
            this.microphoneDeviceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.microphoneDeviceCombo.Location = new Point(44, 168);
            this.microphoneDeviceCombo.Name = "MMicrophoneDevice";
            this.microphoneDeviceCombo.Size = new Size(252, 21);
            this.microphoneDeviceCombo.TabIndex = 54;
            this.microphoneDeviceCombo.SelectedIndexChanged += new EventHandler(this.MicrophoneDeviceCombo_SelectedIndexChanged);
            this.alphaColorLabel.AutoSize = true;
            this.alphaColorLabel.Location = new Point(4, 300);
            this.alphaColorLabel.Name = "lAplhaColor";
            this.alphaColorLabel.Size = new Size(63, 16);
            this.alphaColorLabel.TabIndex = 66;
            this.alphaColorLabel.Text = "Light Color*";
            this.alphaColorLabel.Visible = false;
            this.transparencyLabel.AutoSize = true;
            this.transparencyLabel.Location = new Point(8, 272);
            this.transparencyLabel.Name = "LWindowsTransparency";
            this.transparencyLabel.Size = new Size(121, 16);
            this.transparencyLabel.TabIndex = 63;
            this.transparencyLabel.Text = "Window Transparency*";
            this.ringingDeviceLabel.AutoSize = true;
            this.ringingDeviceLabel.Location = new Point(44, 192);
            this.ringingDeviceLabel.Name = "LRingingDevice";
            this.ringingDeviceLabel.Size = new Size(85, 16);
            this.ringingDeviceLabel.TabIndex = 60;
            this.ringingDeviceLabel.Text = "Ringing Device*";
            this.speakerPicture.Location = new Point(8, 124);
            this.speakerPicture.Name = "PSpeaker";
            this.speakerPicture.Size = new Size(32, 32);
            this.speakerPicture.TabIndex = 57;
            this.speakerPicture.TabStop = false;
            this.microphonePicture.Location = new Point(8, 160);
            this.microphonePicture.Name = "PMicrophone";
            this.microphonePicture.Size = new Size(32, 32);
            this.microphonePicture.TabIndex = 56;
            this.microphonePicture.TabStop = false;
            this.telephonePicture.Location = new Point(8, 196);
            this.telephonePicture.Name = "PTelephone";
            this.telephonePicture.Size = new Size(32, 36);
            this.telephonePicture.TabIndex = 58;
            this.telephonePicture.TabStop = false;
            this.speakerDeviceLabel.AutoSize = true;
            this.speakerDeviceLabel.Location = new Point(44, 120);
            this.speakerDeviceLabel.Name = "LSpeakerDevice";
            this.speakerDeviceLabel.Size = new Size(121, 16);
            this.speakerDeviceLabel.TabIndex = 53;
            this.speakerDeviceLabel.Text = "Speaker Audio Device*";
            this.microphoneDeviceLabel.AutoSize = true;
            this.microphoneDeviceLabel.Location = new Point(44, 156);
            this.microphoneDeviceLabel.Name = "LMicrophoneDevice";
            this.microphoneDeviceLabel.Size = new Size(138, 16);
            this.microphoneDeviceLabel.TabIndex = 52;
            this.microphoneDeviceLabel.Text = "Microphone Audio Device*";
            this.audioDevicesLabel.AutoSize = true;
            this.audioDevicesLabel.Location = new Point(8, 100);
            this.audioDevicesLabel.Name = "LAudioDevices";
            this.audioDevicesLabel.Size = new Size(81, 16);
            this.audioDevicesLabel.TabIndex = 50;
            this.audioDevicesLabel.Text = "Audio Devices*";
            this.AlwaysOnTopCheck.FlatStyle = FlatStyle.Flat;
            this.AlwaysOnTopCheck.Location = new Point(8, 72);
            this.AlwaysOnTopCheck.Name = "CMainWindowOnTop";
            this.AlwaysOnTopCheck.Size = new Size(288, 16);
            this.AlwaysOnTopCheck.TabIndex = 49;
            this.AlwaysOnTopCheck.Text = "Main Windows Always On Top*";
            this.AlwaysOnTopCheck.CheckedChanged += new EventHandler(this.Setting_CheckedChanged);
            this.StartHiddenCheck.FlatStyle = FlatStyle.Flat;
            this.StartHiddenCheck.Location = new Point(8, 52);
            this.StartHiddenCheck.Name = "CStartHiddenMode";
            this.StartHiddenCheck.Size = new Size(288, 16);
            this.StartHiddenCheck.TabIndex = 48;
            this.StartHiddenCheck.Text = "Start the Application in Hidden Mode*";
            this.StartHiddenCheck.CheckedChanged += new EventHandler(this.Setting_CheckedChanged);
            this.LaunchAtStartupCheck.FlatStyle = FlatStyle.Flat;
            this.LaunchAtStartupCheck.Location = new Point(8, 32);
            this.LaunchAtStartupCheck.Name = "CLaunchWindowsStart";
            this.LaunchAtStartupCheck.Size = new Size(288, 16);
            this.LaunchAtStartupCheck.TabIndex = 47;
            this.LaunchAtStartupCheck.Text = "Launch Application when Windows Starts*";
            this.LaunchAtStartupCheck.CheckedChanged += new EventHandler(this.Setting_CheckedChanged);
            this.appBehaviorLabel.AutoSize = true;
            this.appBehaviorLabel.Location = new Point(8, 8);
            this.appBehaviorLabel.Name = "LAppBehavior";
            this.appBehaviorLabel.Size = new Size(112, 16);
            this.appBehaviorLabel.TabIndex = 45;
            this.appBehaviorLabel.Text = "Application Behavior*";
            this.ringToneLabel.Location = new Point(44, 228);
            this.ringToneLabel.Name = "LRingTone";
            this.ringToneLabel.Size = new Size(132, 16);
            this.ringToneLabel.TabIndex = 72;
            this.ringToneLabel.Text = "Ring Tone file*";
            this.aboutPage.BackColor = Color.White;
            this.aboutPage.BorderStyle = BorderStyle.FixedSingle;
            this.aboutPage.Controls.Add(this.sipCaptureButton);
            this.aboutPage.Controls.Add(this.warningLawLabel);
            this.aboutPage.Controls.Add(this.copyrightLabel);
            this.aboutPage.Controls.Add(this.productNameLabel);
            this.aboutPage.Controls.Add(this.aboutPicture);
            this.aboutPage.Location = new Point(4, 22);
            this.aboutPage.Name = "tabPageAbout";
            this.aboutPage.Size = new Size(308, 338);
            this.aboutPage.TabIndex = 3;
            this.aboutPage.Text = "About*";
            this.sipCaptureButton.BackColor = SystemColors.Control;
            this.sipCaptureButton.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.sipCaptureButton.Location = new Point(188, 308);
            this.sipCaptureButton.Name = "btnSIPCapture";
            this.sipCaptureButton.Size = new Size(112, 23);
            this.sipCaptureButton.TabIndex = 8;
            this.sipCaptureButton.Text = "Start SIP Capture*";
            this.sipCaptureButton.Visible = false;
            this.sipCaptureButton.Click += new EventHandler(this.SipCaptureButton_Click);
            this.warningLawLabel.BorderStyle = BorderStyle.FixedSingle;
            this.warningLawLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.warningLawLabel.Location = new Point(52, 176);
            this.warningLawLabel.Name = "lblWarningLaw";
            this.warningLawLabel.Size = new Size(232, 100);
            this.warningLawLabel.TabIndex = 6;
            this.warningLawLabel.Text = "Warning: This computer program is protected by copyright law and international treaties. Unauthorized reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.*";
            this.copyrightLabel.AutoSize = true;
            this.copyrightLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.copyrightLabel.Location = new Point(52, 152);
            this.copyrightLabel.Name = "lblCopyright";
            this.copyrightLabel.Size = new Size(197, 17);
            this.copyrightLabel.TabIndex = 5;
            this.copyrightLabel.Text = "Copyright © 2002-2004 Dalsabex Inc.*";
            this.productNameLabel.AutoSize = true;
            this.productNameLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.productNameLabel.Location = new Point(52, 128);
            this.productNameLabel.Name = "lblProductNameVersion";
            this.productNameLabel.Size = new Size(124, 17);
            this.productNameLabel.TabIndex = 4;
            this.productNameLabel.Text = "Quavazo Softphone 1.0.0*";
            this.aboutPicture.Location = new Point(56, 20);
            this.aboutPicture.Name = "pboxAbout";
            this.aboutPicture.Size = new Size(184, 88);
            this.aboutPicture.TabIndex = 0;
            this.aboutPicture.TabStop = false;
            this.audioPage.Controls.Add(this.line7);
            this.audioPage.Controls.Add(this.line6);
            this.audioPage.Controls.Add(this.line5);
            this.audioPage.Controls.Add(this.line4);
            this.audioPage.Controls.Add(this.holdInJitterUpDown);
            this.audioPage.Controls.Add(this.holdInJitterLabel);
            this.audioPage.Controls.Add(this.audioSettingsLabel);
            this.audioPage.Controls.Add(this.keepTransmittingUpDown);
            this.audioPage.Controls.Add(this.speakerSilenceUpDown);
            this.audioPage.Controls.Add(this.microphoneSilenceUpDown);
            this.audioPage.Controls.Add(this.microphoneAgcLevelUpDown);
            this.audioPage.Controls.Add(this.speakerAgcLevelUpDown);
            this.audioPage.Controls.Add(this.playIdealBufferUpDown);
            this.audioPage.Controls.Add(this.playFillUpDown);
            this.audioPage.Controls.Add(this.playIncreasePanicUpDown);
            this.audioPage.Controls.Add(this.playPanicShortenUpDown);
            this.audioPage.Controls.Add(this.microphoneAgcLevelLabel);
            this.audioPage.Controls.Add(this.speakerAgcLevelLabel);
            this.audioPage.Controls.Add(this.useMicrophoneAgcCheck);
            this.audioPage.Controls.Add(this.useSpeakerAgcCheck);
            this.audioPage.Controls.Add(this.agcSettingsLabel);
            this.audioPage.Controls.Add(this.keepTransmittingLabel);
            this.audioPage.Controls.Add(this.speakerSilenceLabel);
            this.audioPage.Controls.Add(this.microphoneSilenceLabel);
            this.audioPage.Controls.Add(this.transmitSilenceCheck);
            this.audioPage.Controls.Add(this.silenceSettingsLabel);
            this.audioPage.Controls.Add(this.playIdealBufferLabel);
            this.audioPage.Controls.Add(this.playFillLabel);
            this.audioPage.Controls.Add(this.playIncreasePanicLabel);
            this.audioPage.Controls.Add(this.playPanicShortenLabel);
            this.audioPage.Controls.Add(this.audioBufferingLabel);
            this.audioPage.Location = new Point(4, 22);
            this.audioPage.Name = "tabPageAudio";
            this.audioPage.Size = new Size(308, 338);
            this.audioPage.TabIndex = 1;
            this.audioPage.Text = "Audio Settings*";
            this.holdInJitterUpDown.BorderStyle = BorderStyle.None;
            this.holdInJitterUpDown.Location = new Point(136, 32);
            this.holdInJitterUpDown.Maximum = new Decimal(new int[] {
                    99999,
                    0,
                    0,
                    0});
            this.holdInJitterUpDown.Name = "NHoldInJitter";
            this.holdInJitterUpDown.ReadOnly = true;
            this.holdInJitterUpDown.Size = new Size(44, 13);
            this.holdInJitterUpDown.TabIndex = 40;
            this.holdInJitterUpDown.Value = new Decimal(new int[] {
                    100,
                    0,
                    0,
                    0});
            this.holdInJitterUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.holdInJitterLabel.AutoSize = true;
            this.holdInJitterLabel.Location = new Point(8, 32);
            this.holdInJitterLabel.Name = "LHoldInJitter";
            this.holdInJitterLabel.Size = new Size(130, 16);
            this.holdInJitterLabel.TabIndex = 45;
            this.holdInJitterLabel.Text = "Hold In Jitter Buffer (ms):";
            this.audioSettingsLabel.AutoSize = true;
            this.audioSettingsLabel.Location = new Point(8, 8);
            this.audioSettingsLabel.Name = "LAudioSettings";
            this.audioSettingsLabel.Size = new Size(82, 16);
            this.audioSettingsLabel.TabIndex = 43;
            this.audioSettingsLabel.Text = "Audio Settings*";
            this.keepTransmittingUpDown.BorderStyle = BorderStyle.None;
            this.keepTransmittingUpDown.Location = new Point(184, 220);
            this.keepTransmittingUpDown.Maximum = new Decimal(new int[] {
                    9999,
                    0,
                    0,
                    0});
            this.keepTransmittingUpDown.Name = "NKeepTransmiting";
            this.keepTransmittingUpDown.ReadOnly = true;
            this.keepTransmittingUpDown.Size = new Size(44, 13);
            this.keepTransmittingUpDown.TabIndex = 48;
            this.keepTransmittingUpDown.Value = new Decimal(new int[] {
                    750,
                    0,
                    0,
                    0});
            this.keepTransmittingUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.speakerSilenceUpDown.BorderStyle = BorderStyle.None;
            this.speakerSilenceUpDown.Location = new Point(176, 204);
            this.speakerSilenceUpDown.Maximum = new Decimal(new int[] {
                    9999,
                    0,
                    0,
                    0});
            this.speakerSilenceUpDown.Name = "NSpeakerSilence";
            this.speakerSilenceUpDown.ReadOnly = true;
            this.speakerSilenceUpDown.Size = new Size(44, 13);
            this.speakerSilenceUpDown.TabIndex = 47;
            this.speakerSilenceUpDown.Value = new Decimal(new int[] {
                    75,
                    0,
                    0,
                    0});
            this.speakerSilenceUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.microphoneSilenceUpDown.BorderStyle = BorderStyle.None;
            this.microphoneSilenceUpDown.Location = new Point(192, 188);
            this.microphoneSilenceUpDown.Maximum = new Decimal(new int[] {
                    9999,
                    0,
                    0,
                    0});
            this.microphoneSilenceUpDown.Name = "NMicrophoneSilence";
            this.microphoneSilenceUpDown.ReadOnly = true;
            this.microphoneSilenceUpDown.Size = new Size(44, 13);
            this.microphoneSilenceUpDown.TabIndex = 46;
            this.microphoneSilenceUpDown.Value = new Decimal(new int[] {
                    75,
                    0,
                    0,
                    0});
            this.microphoneSilenceUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.microphoneAgcLevelUpDown.BorderStyle = BorderStyle.None;
            this.microphoneAgcLevelUpDown.DecimalPlaces = 1;
            this.microphoneAgcLevelUpDown.Increment = new Decimal(new int[] {
                    1,
                    0,
                    0,
                    65536});
            this.microphoneAgcLevelUpDown.Location = new Point(128, 312);
            this.microphoneAgcLevelUpDown.Maximum = new Decimal(new int[] {
                    3,
                    0,
                    0,
                    0});
            this.microphoneAgcLevelUpDown.Name = "NMicrophoneAGCLevel";
            this.microphoneAgcLevelUpDown.ReadOnly = true;
            this.microphoneAgcLevelUpDown.Size = new Size(36, 13);
            this.microphoneAgcLevelUpDown.TabIndex = 52;
            this.microphoneAgcLevelUpDown.Value = new Decimal(new int[] {
                    8,
                    0,
                    0,
                    65536});
            this.microphoneAgcLevelUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.speakerAgcLevelUpDown.BorderStyle = BorderStyle.None;
            this.speakerAgcLevelUpDown.DecimalPlaces = 1;
            this.speakerAgcLevelUpDown.Increment = new Decimal(new int[] {
                    1,
                    0,
                    0,
                    65536});
            this.speakerAgcLevelUpDown.Location = new Point(112, 296);
            this.speakerAgcLevelUpDown.Maximum = new Decimal(new int[] {
                    3,
                    0,
                    0,
                    0});
            this.speakerAgcLevelUpDown.Name = "NSpeakerAGCLevel";
            this.speakerAgcLevelUpDown.ReadOnly = true;
            this.speakerAgcLevelUpDown.Size = new Size(36, 13);
            this.speakerAgcLevelUpDown.TabIndex = 51;
            this.speakerAgcLevelUpDown.Value = new Decimal(new int[] {
                    8,
                    0,
                    0,
                    65536});
            this.speakerAgcLevelUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.playIdealBufferUpDown.BorderStyle = BorderStyle.None;
            this.playIdealBufferUpDown.Location = new Point(184, 128);
            this.playIdealBufferUpDown.Maximum = new Decimal(new int[] {
                    9999,
                    0,
                    0,
                    0});
            this.playIdealBufferUpDown.Name = "NPlayIdealBuffer";
            this.playIdealBufferUpDown.ReadOnly = true;
            this.playIdealBufferUpDown.Size = new Size(44, 13);
            this.playIdealBufferUpDown.TabIndex = 44;
            this.playIdealBufferUpDown.Value = new Decimal(new int[] {
                    400,
                    0,
                    0,
                    0});
            this.playIdealBufferUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.playFillUpDown.BorderStyle = BorderStyle.None;
            this.playFillUpDown.Location = new Point(220, 112);
            this.playFillUpDown.Maximum = new Decimal(new int[] {
                    9999,
                    0,
                    0,
                    0});
            this.playFillUpDown.Name = "NPlayFill";
            this.playFillUpDown.ReadOnly = true;
            this.playFillUpDown.Size = new Size(44, 13);
            this.playFillUpDown.TabIndex = 43;
            this.playFillUpDown.Value = new Decimal(new int[] {
                    250,
                    0,
                    0,
                    0});
            this.playFillUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.playIncreasePanicUpDown.BorderStyle = BorderStyle.None;
            this.playIncreasePanicUpDown.Location = new Point(248, 96);
            this.playIncreasePanicUpDown.Maximum = new Decimal(new int[] {
                    9999,
                    0,
                    0,
                    0});
            this.playIncreasePanicUpDown.Name = "NPlayIncreasePanic";
            this.playIncreasePanicUpDown.ReadOnly = true;
            this.playIncreasePanicUpDown.Size = new Size(44, 13);
            this.playIncreasePanicUpDown.TabIndex = 42;
            this.playIncreasePanicUpDown.Value = new Decimal(new int[] {
                    90,
                    0,
                    0,
                    0});
            this.playIncreasePanicUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.playPanicShortenUpDown.BorderStyle = BorderStyle.None;
            this.playPanicShortenUpDown.Location = new Point(228, 80);
            this.playPanicShortenUpDown.Maximum = new Decimal(new int[] {
                    99999,
                    0,
                    0,
                    0});
            this.playPanicShortenUpDown.Name = "NPlayPanicShorten";
            this.playPanicShortenUpDown.ReadOnly = true;
            this.playPanicShortenUpDown.Size = new Size(52, 13);
            this.playPanicShortenUpDown.TabIndex = 41;
            this.playPanicShortenUpDown.Value = new Decimal(new int[] {
                    15000,
                    0,
                    0,
                    0});
            this.playPanicShortenUpDown.ValueChanged += new EventHandler(this.Setting_ValueChanged);
            this.microphoneAgcLevelLabel.AutoSize = true;
            this.microphoneAgcLevelLabel.Location = new Point(8, 312);
            this.microphoneAgcLevelLabel.Name = "LMicrophoneAGCLevel";
            this.microphoneAgcLevelLabel.Size = new Size(124, 16);
            this.microphoneAgcLevelLabel.TabIndex = 32;
            this.microphoneAgcLevelLabel.Text = "Microphone AGC Level:";
            this.speakerAgcLevelLabel.AutoSize = true;
            this.speakerAgcLevelLabel.Location = new Point(8, 296);
            this.speakerAgcLevelLabel.Name = "LSpeakerAGCLevel";
            this.speakerAgcLevelLabel.Size = new Size(107, 16);
            this.speakerAgcLevelLabel.TabIndex = 30;
            this.speakerAgcLevelLabel.Text = "Speaker AGC Level:";
            this.useMicrophoneAgcCheck.FlatStyle = FlatStyle.Flat;
            this.useMicrophoneAgcCheck.Location = new Point(8, 280);
            this.useMicrophoneAgcCheck.Name = "CUseMicrophoneAGC";
            this.useMicrophoneAgcCheck.Size = new Size(288, 16);
            this.useMicrophoneAgcCheck.TabIndex = 50;
            this.useMicrophoneAgcCheck.Text = "Use Microphone AGC";
            this.useMicrophoneAgcCheck.CheckedChanged += new EventHandler(this.Setting_CheckedChanged);
            this.useSpeakerAgcCheck.FlatStyle = FlatStyle.Flat;
            this.useSpeakerAgcCheck.Location = new Point(8, 264);
            this.useSpeakerAgcCheck.Name = "CUseSpeakerAGC";
            this.useSpeakerAgcCheck.Size = new Size(288, 16);
            this.useSpeakerAgcCheck.TabIndex = 49;
            this.useSpeakerAgcCheck.Text = "Use Speaker AGC";
            this.useSpeakerAgcCheck.CheckedChanged += new EventHandler(this.Setting_CheckedChanged);
            this.agcSettingsLabel.AutoSize = true;
            this.agcSettingsLabel.Location = new Point(8, 244);
            this.agcSettingsLabel.Name = "LAutoGainControlSettings";
            this.agcSettingsLabel.Size = new Size(143, 16);
            this.agcSettingsLabel.TabIndex = 26;
            this.agcSettingsLabel.Text = "Auto Gain Control Settings*";
            this.keepTransmittingLabel.AutoSize = true;
            this.keepTransmittingLabel.Location = new Point(8, 220);
            this.keepTransmittingLabel.Name = "LKeepTransmiting";
            this.keepTransmittingLabel.Size = new Size(186, 16);
            this.keepTransmittingLabel.TabIndex = 24;
            this.keepTransmittingLabel.Text = "Keep Transmiting After Silence(ms):";
            this.speakerSilenceLabel.AutoSize = true;
            this.speakerSilenceLabel.Location = new Point(8, 204);
            this.speakerSilenceLabel.Name = "LSpeakerSilence";
            this.speakerSilenceLabel.Size = new Size(171, 16);
            this.speakerSilenceLabel.TabIndex = 22;
            this.speakerSilenceLabel.Text = "Speaker Silence Detection Level:";
            this.microphoneSilenceLabel.AutoSize = true;
            this.microphoneSilenceLabel.Location = new Point(8, 188);
            this.microphoneSilenceLabel.Name = "LMicrophoneSilence";
            this.microphoneSilenceLabel.Size = new Size(188, 16);
            this.microphoneSilenceLabel.TabIndex = 20;
            this.microphoneSilenceLabel.Text = "Microphone Silence Detection Level:";
            this.transmitSilenceCheck.FlatStyle = FlatStyle.Flat;
            this.transmitSilenceCheck.Location = new Point(8, 172);
            this.transmitSilenceCheck.Name = "CTransmitSilence";
            this.transmitSilenceCheck.Size = new Size(288, 16);
            this.transmitSilenceCheck.TabIndex = 45;
            this.transmitSilenceCheck.Text = "Transmit Silence";
            this.transmitSilenceCheck.CheckedChanged += new EventHandler(this.Setting_CheckedChanged);
            this.silenceSettingsLabel.AutoSize = true;
            this.silenceSettingsLabel.Location = new Point(8, 152);
            this.silenceSettingsLabel.Name = "LSilenceSettings";
            this.silenceSettingsLabel.Size = new Size(90, 16);
            this.silenceSettingsLabel.TabIndex = 17;
            this.silenceSettingsLabel.Text = "Silence Settings*";
            this.playIdealBufferLabel.AutoSize = true;
            this.playIdealBufferLabel.Location = new Point(8, 128);
            this.playIdealBufferLabel.Name = "LPlayIdealBuffer";
            this.playIdealBufferLabel.Size = new Size(181, 16);
            this.playIdealBufferLabel.TabIndex = 13;
            this.playIdealBufferLabel.Text = "Play Ideal Buffer Samples Fill (ms):";
            this.playFillLabel.AutoSize = true;
            this.playFillLabel.Location = new Point(8, 112);
            this.playFillLabel.Name = "LPlayFill";
            this.playFillLabel.Size = new Size(218, 16);
            this.playFillLabel.TabIndex = 11;
            this.playFillLabel.Text = "Play Panic Fill When Samples Below (ms):";
            this.playIncreasePanicLabel.AutoSize = true;
            this.playIncreasePanicLabel.Location = new Point(8, 96);
            this.playIncreasePanicLabel.Name = "LPlayIncreasePanic";
            this.playIncreasePanicLabel.Size = new Size(247, 16);
            this.playIncreasePanicLabel.TabIndex = 9;
            this.playIncreasePanicLabel.Text = "Play Increase Panic When Samples Below (ms):";
            this.playPanicShortenLabel.AutoSize = true;
            this.playPanicShortenLabel.Location = new Point(8, 80);
            this.playPanicShortenLabel.Name = "LPlayPanicShorten";
            this.playPanicShortenLabel.Size = new Size(230, 16);
            this.playPanicShortenLabel.TabIndex = 7;
            this.playPanicShortenLabel.Text = "Play Panic Shorten When Audio OK for (ms):";
            this.audioBufferingLabel.AutoSize = true;
            this.audioBufferingLabel.Location = new Point(8, 56);
            this.audioBufferingLabel.Name = "LAudioBuffSett";
            this.audioBufferingLabel.Size = new Size(130, 16);
            this.audioBufferingLabel.TabIndex = 0;
            this.audioBufferingLabel.Text = "Audio Buffering Settings*";
            this.okButton.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.okButton.Location = new Point(88, 376);
            this.okButton.Name = "BOK";
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK*";
            this.okButton.Click += new EventHandler(this.OkButton_Click);
            this.okButton.MouseUp += new MouseEventHandler(this.OkButton_MouseUp);
            this.okButton.MouseMove += new MouseEventHandler(this.OkButton_MouseMove);
            this.okButton.MouseDown += new MouseEventHandler(this.OkButton_MouseDown);
            this.cancelButton.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.cancelButton.Location = new Point(168, 376);
            this.cancelButton.Name = "BCancel";
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel*";
            this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
            this.applyButton.Enabled = false;
            this.applyButton.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.applyButton.Location = new Point(248, 376);
            this.applyButton.Name = "BApply";
            this.applyButton.TabIndex = 9;
            this.applyButton.Text = "Apply*";
            this.applyButton.Click += new EventHandler(this.ApplyButton_Click);
            this.iconFileDialog.DefaultExt = "*.gif";
            this.iconFileDialog.Filter = "Graphic Files|*.gif,*.jpg,*.bmp";
            this.iconFileDialog.RestoreDirectory = true;
            this.iconFileDialog.Title = "Softphone Icon*";
            this.AcceptButton = this.okButton;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(330, 403);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.SettingsTabControl);
            this.Font = new Font("Microsoft Sans Serif", 8.26F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPreferences";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "FormPreferences";
            this.KeyDown += new KeyEventHandler(this.Preferences_KeyDown);
            this.Closing += new CancelEventHandler(this.Preferences_Closing);
            this.Load += new EventHandler(this.Preferences_Load);
            this.Move += new EventHandler(this.Preferences_Move);
            this.KeyUp += new KeyEventHandler(this.Preferences_KeyUp);
            this.SettingsTabControl.ResumeLayout(false);
            this.personalPage.ResumeLayout(false);
            this.applicationPage.ResumeLayout(false);
            this.transparencyTrackBar.EndInit();
            this.aboutPage.ResumeLayout(false);
            this.audioPage.ResumeLayout(false);
            this.holdInJitterUpDown.EndInit();
            this.keepTransmittingUpDown.EndInit();
            this.speakerSilenceUpDown.EndInit();
            this.microphoneSilenceUpDown.EndInit();
            this.microphoneAgcLevelUpDown.EndInit();
            this.speakerAgcLevelUpDown.EndInit();
            this.playIdealBufferUpDown.EndInit();
            this.playFillUpDown.EndInit();
            this.playIncreasePanicUpDown.EndInit();
            this.playPanicShortenUpDown.EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// The box is read-only, so Delete or Backspace is the only way to clear the ring tone. Any
        /// key press enables Apply.
        /// </summary>
        private void RingToneBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Delete) || (e.KeyCode == Keys.Back))
            {
                this.ringToneBox.Text = "";
            }
            // Apply is enabled even for keys that leave the text unchanged.
            this.applyButton.Enabled = true;
        }
        /// <summary>
        /// Resets the Play button caption using btnPlay, the key that matches its Name, so it shows
        /// the same text TranslateControls gave it.
        /// </summary>
        private void PlaybackStopped(object sender, EventArgs e)
        {
            this.playButton.Text = Localizer.Translate("btnPlay");
        }
        private void RingToneBox_TextChanged(object sender, EventArgs e)
        {
            // Only the file name without its extension is shown. Reassigning Text fires this
            // handler again, which then finds nothing to strip. An empty box also clears the
            // stored path.
            if (Path.GetFileNameWithoutExtension(this.ringToneBox.Text) != this.ringToneBox.Text)
            {
                // For example, Tones\ring.wav becomes ring; the reentrant call then finds ring
                // equal to itself and leaves it alone.
                this.ringToneBox.Text = Path.GetFileNameWithoutExtension(this.ringToneBox.Text);
                this.applyButton.Enabled = true;
            }
            if (this.ringToneBox.Text.Length == 0)
            {
                this.ringTonePath = "";
            }
        }
        private void SipCaptureButton_Click(object sender, EventArgs e)
        {
            // The button's localized caption doubles as the on/off state. Settings are saved only
            // when capture is being stopped.
            if (this.sipCaptureButton.Text == Localizer.Translate("startsipcapture"))
            {
                this.sipCaptureButton.Text = Localizer.Translate("stopsipcapture");
                DpiHelper.SetSipCapture(true);
            }
            else
            {
                this.sipCaptureButton.Text = Localizer.Translate("startsipcapture");
                DpiHelper.SetSipCapture(false);
                // Save receives the whole settings snapshot from DpiHelper.Settings(), not just
                // the capture flag.
                global::Sip.SettingsSaver.Save(DpiHelper.Settings());
            }
        }
        private void Preferences_Load(object sender, EventArgs e)
        {
            // FlatStyle.System applies only on Windows XP (5.1) and later. Top-level buttons are
            // set here, and SetSystemFlatStyle walks each control's children.
            if (Environment.OSVersion.Version >= new Version(5, 1))
            {
                for (int i = 0; i < this.Controls.Count; ++i)
                {
                    // Matches only types that derive directly from ButtonBase, such as Button and
                    // CheckBox. Deeper subclasses are not changed.
                    if (this.Controls[i].GetType().BaseType == typeof(ButtonBase))
                    {
                        ((ButtonBase)this.Controls[i]).FlatStyle = FlatStyle.System;
                    }
                    // Recursion reaches the buttons and check boxes inside the tab control's
                    // pages, which are not direct children of the form.
                    this.SetSystemFlatStyle(this.Controls[i]);
                }
            }
        }
        private void ClearIconButton_Click(object sender, EventArgs e)
        {
            // The icon is cleared for the user name, and also for the authorization name when
            // ErrorLogger lists the user, so both identities stay in step.
            this.iconUpdater.SetIcon(DpiHelper.UserName(), DpiHelper.Domain(), null);
            if (ErrorLogger.Contains(DpiHelper.UserName()))
            {
                this.iconUpdater.SetIcon(DpiHelper.AuthorizationUserName(), DpiHelper.Domain(), null);
            }
        }
        private void BrowseIconButton_Click(object sender, EventArgs e)
        {
            // Without a server address no icon can be uploaded, so the dialog is not even opened.
            if ((DpiHelper.ServerAddress() == null) || (DpiHelper.ServerAddress().Length == 0))
            {
                // The return is silent; no message tells the user that a server address is needed.
                return;
            }
            // Browsing starts in the BuddyIcons folder beside the executable.
            this.iconFileDialog.InitialDirectory = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "BuddyIcons");
            this.iconFileDialog.Title = Localizer.Translate("SoftphoneIcon");
            // Replaces the designer filter, which uses commas and would match no files. Semicolons
            // separate patterns in a filter.
            this.iconFileDialog.Filter = Localizer.Translate("GraphicFiles") + " (*.gif,*.jpg,*.bmp)|*.gif;*.jpg;*.bmp";
            // A cancelled dialog and a file that disappeared after it was chosen both end here
            // with no message.
            if ((this.iconFileDialog.ShowDialog(this) != DialogResult.OK) || !File.Exists(this.iconFileDialog.FileName))
            {
                return;
            }
            FileInfo fi = new FileInfo(this.iconFileDialog.FileName);
            // Files over 50,000 bytes are rejected before any Bitmap is created.
            if (fi.Length > 50000)
            {
                // For example, a 60,000-byte file stops here, while one of exactly 50,000 bytes
                // passes.
                MessageBox.Show(Localizer.Translate("FileToBig"), Localizer.Translate("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            else
            {
                Bitmap bmp = new Bitmap(this.iconFileDialog.FileName);
                // The same Bitmap is passed for both identities.
                this.iconUpdater.SetIcon(DpiHelper.UserName(), DpiHelper.Domain(), bmp);
                if (ErrorLogger.Contains(DpiHelper.UserName()))
                {
                    this.iconUpdater.SetIcon(DpiHelper.AuthorizationUserName(), DpiHelper.Domain(), bmp);
                }
            }
        }
        /// <summary>
        /// Icons arrive for any contact. Only the current user's icon is shown here.
        /// </summary>
        private void IconReceived(Bitmap bmp, string userName, string domain)
        {
            // The match uses the user name only; the domain argument is not compared.
            if (userName == DpiHelper.UserName())
            {
                this.iconPicture.Image = bmp;
            }
        }
        private void IconChanged(Bitmap bmp, string userName, string domain)
        {
            // Same check as IconReceived, so a changed icon for another contact leaves the preview
            // alone.
            if (userName == DpiHelper.UserName())
            {
                this.iconPicture.Image = bmp;
            }
        }
        /// <summary>
        /// Double-clicking resets the light color to a fixed opaque default and previews it at
        /// once.
        /// </summary>
        private void AlphaPicture_DoubleClick(object sender, EventArgs e)
        {
            // Color.FromArgb(int) reads the value as ARGB, and with no alpha byte this value would
            // be fully transparent, so the outer call forces alpha to 255. Unlike the picker, this
            // reset does not enable Apply.
            this.alphaPicture.BackColor = Color.FromArgb(0xFF, Color.FromArgb(0x2A7A41));
            ((BasePanelForm)Launcher.GetActiveForm()).SetLightColor(this.alphaPicture.BackColor);
        }
        private void ColorsPicture_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // GetPixel throws outside the bitmap, and the mouse can leave the picture while
                // the button is held. Out-of-range points keep the previous color, but that color
                // is still pushed to the main form.
                if ((e.X >= 0) && (e.Y >= 0) && (e.X < this.colorsPicture.Image.Width) && (e.Y < this.colorsPicture.Image.Height))
                {
                    this.alphaPicture.BackColor = ((Bitmap)this.colorsPicture.Image).GetPixel(e.X, e.Y);
                }
                ((BasePanelForm)Launcher.GetActiveForm()).SetLightColor(this.alphaPicture.BackColor);
            }
            // Any mouse button enables Apply, including a right click that picks no color.
            this.applyButton.Enabled = true;
        }
        private void ColorsPicture_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if ((e.X >= 0) && (e.Y >= 0) && (e.X < this.colorsPicture.Image.Width) && (e.Y < this.colorsPicture.Image.Height))
                {
                    // The release point is sampled once more so the final color matches where the
                    // button was let go; MouseUp leaves Apply as MouseDown set it.
                    this.alphaPicture.BackColor = ((Bitmap)this.colorsPicture.Image).GetPixel(e.X, e.Y);
                }
                ((BasePanelForm)Launcher.GetActiveForm()).SetLightColor(this.alphaPicture.BackColor);
            }
        }
        private void ColorsPicture_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Throttles color picking while dragging to one sample every 100 ms, so GetPixel
                // and SetLightColor do not run on every mouse move.
                if (DateTime.Now.Subtract(this.lastColorPick).TotalMilliseconds > 100.0)
                {
                    // The window restarts here even when the point falls outside the image.
                    this.lastColorPick = DateTime.Now;
                    if ((e.X >= 0) && (e.Y >= 0) && (e.X < this.colorsPicture.Image.Width) && (e.Y < this.colorsPicture.Image.Height))
                    {
                        this.alphaPicture.BackColor = ((Bitmap)this.colorsPicture.Image).GetPixel(e.X, e.Y);
                    }
                    ((BasePanelForm)Launcher.GetActiveForm()).SetLightColor(this.alphaPicture.BackColor);
                }
            }
        }
        private void TransparencyTrackBar_Scroll(object sender, EventArgs e)
        {
            // Maps the track bar's 0..70 onto opacity 1.0..0.3. For example, a value of 25 gives 1
            // - 25/100 = 0.75. This is a live preview only; it is stored by SaveSettings.
            Launcher.GetActiveForm().SetOpacity((double)(1.0F - (((float)this.transparencyTrackBar.Value) / 100.0F)));
            this.applyButton.Enabled = true;
        }
        /// <summary>
        /// A drag of the OK button starts only on the tab at index 2 (the About page, by the order
        /// the pages are added) while Ctrl and Alt are both held. The flags are cleared at once, so
        /// each drag needs the keys pressed again.
        /// </summary>
        private void OkButton_MouseDown(object sender, MouseEventArgs e)
        {
            if ((this.SettingsTabControl.SelectedIndex == 2) && this.controlDown && this.altDown)
            {
                this.draggingOk = true;
                // Read from Cursor.Position in screen coordinates, so the later MouseMove deltas
                // are measured on the same basis.
                int X = Cursor.Position.X;
                int Y = Cursor.Position.Y;
                this.lastCursor.X = X;
                this.lastCursor.Y = Y;
                this.controlDown = false;
                this.altDown = false;
            }
        }
        /// <summary>
        /// Uses screen coordinates from Cursor.Position, not e.X/e.Y, because the button moves
        /// under the mouse and its client coordinates would shift with it. lastCursor is updated
        /// even when not dragging, so the first move after MouseDown gives a delta of zero.
        /// </summary>
        private void OkButton_MouseMove(object sender, MouseEventArgs e)
        {
            int X = Cursor.Position.X;
            int Y = Cursor.Position.Y;
            if (this.draggingOk)
            {
                // For example, a cursor move from (400, 300) to (410, 295) shifts the button 10 px
                // right and 5 px up.
                this.okButton.Left += X - this.lastCursor.X;
                this.okButton.Top += Y - this.lastCursor.Y;
                if ((((X - this.lastCursor.X) != 0)) || (((Y - this.lastCursor.Y) != 0)))
                {
                    // Any nonzero move counts, even a single pixel, and that is enough to make the
                    // next Click skip saving.
                    this.okMoved = true;
                }
            }
            this.lastCursor.X = X;
            this.lastCursor.Y = Y;
        }
        /// <summary>
        /// Ends a drag of the OK button. If the button was dropped entirely inside the warning
        /// label, it opens the roster dialog. In every case the button is put back at okButtonHome
        /// and the modifier flags are cleared, so the next plain click starts clean.
        /// </summary>
        private void OkButton_MouseUp(object sender, MouseEventArgs e)
        {
            // Both corners are converted to screen coordinates because the button sits on the form
            // while the label sits on the About page, so their Location values have different
            // origins.
            Point bOK = this.okButton.PointToScreen(new Point(0, 0));
            Point pboxAbout = this.warningLawLabel.PointToScreen(new Point(0, 0));
            this.draggingOk = false;
            // The whole button must fit inside the label. For example, with the label at screen
            // (100, 200) sized 232x100, a 75x23 button with its corner at (150, 250) fits. At
            // (260, 250) its right edge, 335, passes 332, so nothing opens.
            if ((bOK.X >= pboxAbout.X) && (bOK.X + this.okButton.Width <= pboxAbout.X + this.warningLawLabel.Width) && (bOK.Y >= pboxAbout.Y) && (bOK.Y + this.okButton.Height <= pboxAbout.Y + this.warningLawLabel.Height))
            {
                // The button is homed before the modal dialog opens, so it does not stay over the
                // label while the roster is shown.
                this.okButton.Location = this.okButtonHome;
                new RosterForm().ShowDialog(this);
            }
            this.okButton.Location = this.okButtonHome;
            this.controlDown = false;
            this.altDown = false;
        }
        /// <summary>
        /// Moving the dialog hides any open authSession popup, which would otherwise stay at its
        /// old screen position.
        /// </summary>
        private void Preferences_Move(object sender, EventArgs e)
        {
            if ((this.authSession != null) && this.authSession.IsVisible())
            {
                this.authSession.SetVisible(false);
            }
        }
        /// <summary>
        /// Switching tabs returns a dragged OK button to its home position. Audio preview is
        /// stopped on every tab except About, and errors from stopping are ignored.
        /// </summary>
        private void SettingsTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.okButton.Location = this.okButtonHome;
            try
            {
                if (((TabControl)sender).SelectedTab != this.aboutPage)
                {
                    global::f.AudioPreview.Play(null, false);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Leaving the user name box closes and discards the authSession, so a later one starts
        /// fresh.
        /// </summary>
        private void UserNameBox_LostFocus(object sender, EventArgs e)
        {
            if (this.authSession != null)
            {
                this.authSession.SetVisible(false);
                this.authSession = null;
            }
        }
        /// <summary>
        /// Stops preview playback and releases the icon image before the form goes away. Failures
        /// here must not block closing.
        /// </summary>
        private void Preferences_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                global::f.AudioPreview.Play((string)null, false);
                if (this.iconPicture.Image != null)
                {
                    this.iconPicture.Image = null;
                }
            }
            catch (Exception)
            {
            }
        }
        private void AccountBox_TextChanged(object sender, EventArgs e)
        {
            // Setting UserNameBox.Text in LoadSettings also lands here, which is why LoadSettings
            // clears the flag afterwards.
            this.accountChanged = true;
            this.applyButton.Enabled = true;
        }
        private void Setting_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by every check box on the Application and Audio tabs.
            this.settingsChanged = true;
            this.applyButton.Enabled = true;
        }
        private void Setting_ValueChanged(object sender, EventArgs e)
        {
            // Shared by all ten spin boxes; they are read-only, so only their arrows or
            // LoadSettings change the values.
            this.settingsChanged = true;
            this.applyButton.Enabled = true;
        }
        /// <summary>
        /// Ignored while loadingDevices is set, so filling the lists does not mark settings as
        /// changed or overwrite the stored device ids.
        /// </summary>
        private void MicrophoneDeviceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.loadingDevices)
            {
                this.settingsChanged = true;
                this.applyButton.Enabled = true;
                // Assumes every combo item is a DeviceItem and that an item is selected.
                this.microphoneDevice = ((DeviceItem)((ComboBox)sender).SelectedItem).DeviceId();
            }
        }
        private void SpeakerDeviceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.loadingDevices)
            {
                this.settingsChanged = true;
                this.applyButton.Enabled = true;
                // Same pattern as the microphone handler; the selected item must be a DeviceItem.
                this.speakerDevice = ((DeviceItem)((ComboBox)sender).SelectedItem).DeviceId();
            }
        }
        private void RingingDeviceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.loadingDevices)
            {
                this.settingsChanged = true;
                this.applyButton.Enabled = true;
                // Same pattern as the microphone handler; the selected item must be a DeviceItem.
                this.ringingDevice = ((DeviceItem)((ComboBox)sender).SelectedItem).DeviceId();
            }
        }
        private void Preferences_KeyDown(object sender, KeyEventArgs e)
        {
            // Each key event reports the current modifier state. Pressing Ctrl and then Alt leaves
            // both flags true, and releasing either key clears its flag in KeyUp.
            this.controlDown = e.Control;
            this.altDown = e.Alt;
        }
        /// <summary>
        /// With KeyPreview on, these keys reach the form from any control. Escape acts like Cancel
        /// and F1 opens help.
        /// </summary>
        private void Preferences_KeyUp(object sender, KeyEventArgs e)
        {
            this.controlDown = e.Control;
            this.altDown = e.Alt;
            if (e.KeyData == Keys.Escape)
            {
                // The key args are passed as the sender, which CancelButton_Click does not read;
                // ShowHelp below likewise ignores its arguments.
                this.CancelButton_Click(e, new EventArgs());
            }
            if (e.KeyData == Keys.F1)
            {
                this.ShowHelp(e, new EventArgs());
            }
        }
        /// <summary>
        /// Restores the saved light color, undoing any live preview from the color picker.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            ((BasePanelForm)Launcher.GetActiveForm()).SetLightColor(DpiHelper.LightColor());
            this.Close();
        }
        /// <summary>
        /// A Click event still fires after a drag ends over the button. okMoved suppresses
        /// save-and-close in that case, and the flag is reset so the next click works normally.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            if (!this.okMoved)
            {
                // SaveSettings runs before Close, so the values are written while the controls
                // still hold the user's edits.
                this.SaveSettings();
                this.Close();
            }
            this.okMoved = false;
            // Turns layered-window transparency off on the main form when it is fully opaque. The
            // light color is then applied only if it differs from the one already shown.
            if (((BasePanelForm)Launcher.GetActiveForm()).GetOpacity() == 1.0)
            {
                Launcher.GetActiveForm().AllowTransparency = false;
            }
            // The picked color is compared with the one the main form shows and pushed only when
            // they differ.
            if (this.alphaPicture.BackColor != ((BasePanelForm)Launcher.GetActiveForm()).GetLightColor())
            {
                ((BasePanelForm)Launcher.GetActiveForm()).SetLightColor(this.alphaPicture.BackColor);
            }
        }
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Saves without closing, so the dialog stays open for further edits.
            this.SaveSettings();
        }

        /// <summary>
        /// Only controls whose names start with "B", "tabControl", "btn" or "lbl" are scaled. The
        /// size is divided by the factor, so a factor of 1.25 turns 8.26 pt into about 6.6 pt.
        /// </summary>
        private void ScaleFonts(Control control)
        {
            if ((control.Name.StartsWith("B")) || (control.Name.StartsWith("tabControl")) ||
                (control.Name.StartsWith("btn")) || (control.Name.StartsWith("lbl")))
            {
                control.Font = new Font(control.Font.Name, control.Font.Size / DpiHelper.ScaleFactor());
            }
            // Children are visited whether or not the parent matched. Buttons and lbl labels
            // inside the tab pages are therefore scaled, although the page names themselves do not
            // match.
            foreach (Control child in control.Controls)
            {
                ScaleFonts(child);
            }
        }

        /// <summary>
        /// Each control's Name is its localization key. Names starting with "N" (the
        /// NumericUpDowns) are skipped so their values are not replaced by text.
        /// </summary>
        private void TranslateControls(Control control)
        {
            if ((control.Name != "") && (!control.Name.StartsWith("N")))
            {
                // For example, the label named LAuthUser gets Translate("LAuthUser") in place of
                // its designer text.
                control.Text = Localizer.Translate(control.Name);
            }
            foreach (Control child in control.Controls)
            {
                // The recursion also covers the tab pages, so their tab captions are translated
                // from their own names.
                TranslateControls(child);
            }
        }
        private void SetSystemFlatStyle(Control control)
        {
            for (int i = 0; i < control.Controls.Count; ++i)
            {
                if (control.Controls[i].GetType().BaseType == typeof(ButtonBase))
                {
                    ((ButtonBase)control.Controls[i]).FlatStyle = FlatStyle.System;
                }
                // The check uses the parent's Count, which is always above zero inside the loop,
                // so every child is recursed into.
                if (control.Controls.Count > 0)
                {
                    this.SetSystemFlatStyle(control.Controls[i]);
                }
            }
        }
        private void RequestIcon()
        {
            // Same empty-server guard as BrowseIconButton_Click; without an address no request is
            // sent.
            if ((DpiHelper.ServerAddress() == null) || (DpiHelper.ServerAddress().Length == 0))
            {
                return;
            }
            // Only the icon for DpiHelper.UserName is requested; the authorization name that the
            // icon setters also use is not.
            this.iconUpdater.RequestIcon(DpiHelper.UserName(), DpiHelper.Domain());
        }

        /// <summary>
        /// Places each spin box 5 px into the right end of its auto-sized label, so this must run
        /// after translated text has set the label widths. The AGC boxes get no overlap.
        /// </summary>
        private void AlignUpDowns()
        {
            // For example, with the label at Left 8 and a translated width of 130, the box lands
            // at 8 + 130 - 5 = 133.
            this.holdInJitterUpDown.Left = this.holdInJitterLabel.Left + this.holdInJitterLabel.Width - 5;
            this.playPanicShortenUpDown.Left = this.playPanicShortenLabel.Left + this.playPanicShortenLabel.Width - 5;
            this.playIncreasePanicUpDown.Left = this.playIncreasePanicLabel.Left + this.playIncreasePanicLabel.Width - 5;
            this.playFillUpDown.Left = this.playFillLabel.Left + this.playFillLabel.Width - 5;
            this.playIdealBufferUpDown.Left = this.playIdealBufferLabel.Left + this.playIdealBufferLabel.Width - 5;
            this.microphoneSilenceUpDown.Left = this.microphoneSilenceLabel.Left + this.microphoneSilenceLabel.Width - 5;
            this.speakerSilenceUpDown.Left = this.speakerSilenceLabel.Left + this.speakerSilenceLabel.Width - 5;
            this.keepTransmittingUpDown.Left = this.keepTransmittingLabel.Left + this.keepTransmittingLabel.Width - 5;
            // No overlap is subtracted here, so each AGC box starts exactly at its label's right
            // edge.
            this.speakerAgcLevelUpDown.Left = this.speakerAgcLevelLabel.Left + this.speakerAgcLevelLabel.Width;
            this.microphoneAgcLevelUpDown.Left = this.microphoneAgcLevelLabel.Left + this.microphoneAgcLevelLabel.Width;
        }

        /// <summary>
        /// Values are assigned straight to the controls. A value outside a control's
        /// Minimum/Maximum makes NumericUpDown or TrackBar throw. Apply and the change flags are
        /// reset last, because the assignments above fire the change handlers.
        /// </summary>
        public void LoadSettings()
        {
            this.holdInJitterUpDown.Value = DpiHelper.HoldInJitter();
            this.playPanicShortenUpDown.Value = DpiHelper.PlayPanicShorten();
            this.playIncreasePanicUpDown.Value = DpiHelper.PlayIncreasePanic();
            this.playFillUpDown.Value = DpiHelper.PlayFill();
            this.playIdealBufferUpDown.Value = DpiHelper.PlayIdealBuffer();
            this.transmitSilenceCheck.Checked = DpiHelper.TransmitSilence();
            this.microphoneSilenceUpDown.Value = DpiHelper.MicrophoneSilence();
            this.speakerSilenceUpDown.Value = DpiHelper.SpeakerSilence();
            this.keepTransmittingUpDown.Value = DpiHelper.KeepTransmitting();
            this.useSpeakerAgcCheck.Checked = DpiHelper.UseSpeakerAgc();
            this.useMicrophoneAgcCheck.Checked = DpiHelper.UseMicrophoneAgc();
            // The AGC levels are converted to Decimal; both controls accept 0 to 3, shown with one
            // decimal, so a stored 3.5 would throw.
            this.speakerAgcLevelUpDown.Value = (Decimal)DpiHelper.SpeakerAgcLevel();
            this.microphoneAgcLevelUpDown.Value = (Decimal)DpiHelper.MicrophoneAgcLevel();
            // Here the device ids are only stored in the fields; LoadSettings does not select them
            // in the combos.
            this.speakerDevice = DpiHelper.SpeakerDevice();
            this.microphoneDevice = DpiHelper.MicrophoneDevice();
            this.ringingDevice = DpiHelper.RingingDevice();
            // A ring tone file that no longer exists is treated as none.
            if (File.Exists(DpiHelper.RingTonePath()))
            {
                this.ringTonePath = DpiHelper.RingTonePath();
            }
            else
            {
                this.ringTonePath = "";
            }
            // The track bar accepts 0 to 70, so a stored 80 would throw. A stored 30 places the
            // slider at the position that maps to opacity 0.7.
            this.transparencyTrackBar.Value = DpiHelper.Transparency();
            // This is the picker preview color that OkButton_Click compares with the main form's
            // light color.
            this.alphaPicture.BackColor = DpiHelper.LightColor();
            this.StartHiddenCheck.Checked = DpiHelper.StartHidden();
            this.AlwaysOnTopCheck.Checked = DpiHelper.AlwaysOnTop();
            this.LaunchAtStartupCheck.Checked = DpiHelper.LaunchAtStartup();
            // The box shows the authorization user name, not DpiHelper.UserName, and the password
            // box stays empty.
            this.UserNameBox.Text = DpiHelper.AuthorizationUserName();
            this.applyButton.Enabled = false;
            this.settingsChanged = false;
            this.accountChanged = false;
        }
        private void ShowHelp(object sender, EventArgs e)
        {
            // Only the English help file is looked for. When it is missing, an error box is shown
            // instead.
            string hlp1 = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Helps\\English.chm");
            if (!File.Exists(hlp1))
            {
                MessageBox.Show(this, Localizer.Translate("HLPHelpNotFound"), Localizer.Translate("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                Help.ShowHelp(this, hlp1, HelpNavigator.TableOfContents);
            }
        }
        private static string appName = "Softphone";
    }
}
