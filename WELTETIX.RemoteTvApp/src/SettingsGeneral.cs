/*
 * Shows a panel that reads general options from the global user settings into its controls, lets
 * the user edit them, and writes them back when OK is pressed. The constructor builds the controls
 * and asks the current device for a stream profile provider. It then binds that provider's
 * profiles or hides the profile controls, localizes the texts and loads the stored values. This
 * order matters because loading selects an index in the bound list. The jump time edit keeps a
 * last valid value through its Validated handler, and saving sends a player reload command only
 * when the chosen profile id changed.
 */
namespace WELTETIX.RemoteTvApp {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Resources;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using WELTETIX.Misc.App;
    using WELTETIX.Misc.Util;
    using WELTETIX.RemoteTv;

    /// <summary>
    /// This control allows the user to specify the general settings used by the application.
    /// </summary>
    public class SettingsGeneral : WELTETIX.BaseControls.GalrozaUserControl {
        /// <summary>
        /// Jump time in seconds.
        /// Must be greater than or equal to 10
        /// </summary>
        private int mValidJumpTime;
        
        /// <summary>
        /// Null when the current device offers no stream profiles; the profile controls are then
        /// hidden and skipped on load and save.
        /// </summary>
        private IStreamProfileMediaProvider mProfileProvider;
        
        /// <summary>
        /// Profile id read at load time, used on save to decide whether to reload the player.
        /// </summary>
        private string mInitialProfile;

        private System.ComponentModel.IContainer components;
        private WELTETIX.BaseControls.GalrozaCheckBox mCheckBoxScreenSaver;
        private WELTETIX.BaseControls.GalrozaButton mButtonCancel;
        private WELTETIX.BaseControls.GalrozaButton mButtonOK;
        private WELTETIX.BaseControls.GalrozaCheckBox mCheckBoxAutoWindowResize;
        private WELTETIX.BaseControls.GalrozaTypedTextBox mEditJumpTime;
        private WELTETIX.BaseControls.GalrozaComboBox mComboBoxProfiles;
        private System.Windows.Forms.Label mLabelProfiles;
        private System.Windows.Forms.Label mLabelJumpTime;
        private System.Windows.Forms.Label mLabelJumpTime_mmss;
        private System.Windows.Forms.Label mLabelProfilesDesc;

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsGeneral() {
            // Must run first, because every control field is created there and all the following
            // lines use them.
            InitializeComponent();

            // LoadSettings and SaveSettings read CurrentDevice again for its host name, so they
            // expect the same device that is queried here.
            IRemoteDevice device = DeviceDiscovery.GlobalInstance.CurrentDevice;
            mProfileProvider = device.GetMediaProviderOfType(typeof(IStreamProfileMediaProvider)) as IStreamProfileMediaProvider;
            // A server that lists no profiles is treated like one without profiles.
            if (mProfileProvider != null && mProfileProvider.DefaultProfile == null) {
                mProfileProvider = null;
            }
            if (mProfileProvider != null) {
                // The list is bound before LoadSettings so that it can set SelectedIndex in a
                // filled list. Items are shown by their Name property.
                mComboBoxProfiles.DataSource = mProfileProvider.Profiles;
                mComboBoxProfiles.DisplayMember = "Name";
            } else {
                // With no provider, the combo box and both of its labels are hidden, and the
                // profile parts of LoadSettings and SaveSettings are skipped.
                mComboBoxProfiles.Visible = false;
                mLabelProfiles.Visible = false;
                mLabelProfilesDesc.Visible = false;
            }
            
            Localize();
            LoadSettings();
        }

        /// <summary>
        /// Runs after the edit loses focus. An empty or unparsable entry restores the last valid
        /// time, and anything below 10 seconds is raised to 10, so typing 5 saves 10.
        /// </summary>
        private void OnEditJumpTimeValidated(object sender, EventArgs e) {
            object val = mEditJumpTime.Value;
            if (val == null) {
                mEditJumpTime.Value = mValidJumpTime;
                return;
			}
			// The value is stored before the range check, so a valid entry such as 90 becomes the
			// new fallback for a later empty entry.
			mValidJumpTime = (int) val;
            //ensure a valid time
			if (mValidJumpTime < 10) {
                mValidJumpTime = 10;
                mEditJumpTime.Value = mValidJumpTime;
            }
        }

        /// <summary>
        /// Keeps the description label in step with the selected profile, including when
        /// LoadSettings sets SelectedIndex.
        /// </summary>
        private void mComboBoxProfiles_SelectedIndexChanged(object sender, EventArgs e) {
            IStreamProfile profile = mComboBoxProfiles.SelectedItem as IStreamProfile;
            mLabelProfilesDesc.Text = profile.Description;
        }
        
        /// <summary>
        /// Saving comes before Close because closing the parent form ends the dialog. Clicking OK
        /// moves focus off the edit, so its Validated handler normally runs first.
        /// </summary>
        private void OnButtonOK(object sender, EventArgs e) {
            SaveSettings();
            ParentForm.Close();
        }

        /// <summary>
        /// Closes without saving, so all edits are discarded.
        /// </summary>
        private void OnButtonCancel(object sender, EventArgs e) {
            ParentForm.Close();
        }

        /// <summary>
        /// Replaces the designer placeholder texts with translated ones. The OK and Cancel captions
        /// reuse the message box keys.
        /// </summary>
        private void Localize() {
            mCheckBoxScreenSaver.Text = Translation.Translator.Global.Localize("SettingsGeneral.DisableScreenSaver");
            mCheckBoxAutoWindowResize.Text = Translation.Translator.Global.Localize("SettingsGeneral.AutomaticWindowResize");
            mLabelJumpTime.Text = Translation.Translator.Global.Localize("SettingsGeneral.JumpTime");
            mLabelJumpTime_mmss.Text = Translation.Translator.Global.Localize("SettingsGeneral.JumpTime_mmss");
            mLabelProfiles.Text = Translation.Translator.Global.Localize("SettingsGeneral.Profiles");

            mButtonOK.Text = Translation.Translator.Global.Localize("GalrozaMessageBox.OK");
            mButtonCancel.Text = Translation.Translator.Global.Localize("GalrozaMessageBox.Cancel");
        }

        private void LoadSettings() {
            IProfile profile = UserSettings.Global;
            // Group and key names must match those used in SaveSettings, or saved values come back
            // as their defaults (true, true and 60 seconds).
            const string GROUP = "General";
            mCheckBoxScreenSaver.Checked = profile.GetValue(GROUP, "ScreenSaverDisable", true);
            mCheckBoxAutoWindowResize.Checked = profile.GetValue(GROUP, "AutomaticWindowResize", true);
            
            //Read and validate jump time
            mValidJumpTime = profile.GetValue(GROUP, "JumpTime", 60); //in seconds
            // The converter is set before the first Value assignment. SaveSettings reads Value
            // back as an int number of seconds.
            mEditJumpTime.TypeConverter = new DurationConverter();
            mEditJumpTime.Value = mValidJumpTime;
			// The handler is attached here, so LoadSettings is meant to run once per instance, or
			// it would be attached twice.
			mEditJumpTime.Validated += OnEditJumpTimeValidated;

            if (mProfileProvider != null) {
                IRemoteDevice device = DeviceDiscovery.GlobalInstance.CurrentDevice;
                // The profile is stored per device, under its host name as the group, and falls
                // back to the provider's default profile id when none was saved.
                mInitialProfile = profile.GetValue(device.HostName, "Profile", mProfileProvider.DefaultProfile.Id);
                RemoteTvProfile p = new RemoteTvProfile(mInitialProfile, "", "");
                // IndexOf compares with Equals, so this lookup finds the stored profile only if
                // equality for RemoteTvProfile does not depend on the empty name and description.
                int i = mProfileProvider.Profiles.IndexOf(p);
                // An unknown or stale stored id selects the first profile instead.
                if (i < 0) {
                    i = 0;
                }
                mComboBoxProfiles.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Writes every option into UserSettings.Global. The jump time comes from the edit's Value,
        /// not from mValidJumpTime.
        /// </summary>
        private void SaveSettings() {
            IProfile profile = UserSettings.Global;
            const string GROUP = "General";
            profile.SetValue(GROUP, "ScreenSaverDisable", mCheckBoxScreenSaver.Checked);
            profile.SetValue(GROUP, "AutomaticWindowResize", mCheckBoxAutoWindowResize.Checked);
            //Save the jump time
            profile.SetValue(GROUP, "JumpTime", (int) mEditJumpTime.Value);
            if (mProfileProvider != null) {
                IRemoteDevice device = DeviceDiscovery.GlobalInstance.CurrentDevice;
                // The profile is stored under the device host name, matching the group read in
                // LoadSettings.
                IStreamProfile p = mComboBoxProfiles.SelectedItem as IStreamProfile;
                profile.SetValue(device.HostName, "Profile", p.Id);
            
                // The player reloads only when the saved id differs from the one read in
                // LoadSettings, so pressing OK without changing the profile sends no reload.
                if (String.Compare(mInitialProfile, p.Id) != 0) {
                    EventPool.SendCmd(this, "MediaPlayerReload");
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires the button Click handlers and the profile
        /// selection handler. The Checked and Text values set here are replaced by Localize and
        /// LoadSettings.
        /// </summary>
        private void InitializeComponent() {
            this.mCheckBoxScreenSaver = new WELTETIX.BaseControls.GalrozaCheckBox();
            this.mButtonCancel = new WELTETIX.BaseControls.GalrozaButton();
            this.mButtonOK = new WELTETIX.BaseControls.GalrozaButton();
            this.mCheckBoxAutoWindowResize = new WELTETIX.BaseControls.GalrozaCheckBox();
            this.mEditJumpTime = new WELTETIX.BaseControls.GalrozaTypedTextBox();
            this.mComboBoxProfiles = new WELTETIX.BaseControls.GalrozaComboBox();
            this.mLabelProfiles = new System.Windows.Forms.Label();
            this.mLabelJumpTime = new System.Windows.Forms.Label();
            this.mLabelJumpTime_mmss = new System.Windows.Forms.Label();
            this.mLabelProfilesDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mCheckBoxScreenSaver
            // 
            this.mCheckBoxScreenSaver.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mCheckBoxScreenSaver.AutoCheck = true;
            this.mCheckBoxScreenSaver.AutoSize = true;
            this.mCheckBoxScreenSaver.BackColor = System.Drawing.Color.Transparent;
            this.mCheckBoxScreenSaver.Checked = false;
            this.mCheckBoxScreenSaver.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.mCheckBoxScreenSaver.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mCheckBoxScreenSaver.Location = new System.Drawing.Point(10, 20);
            this.mCheckBoxScreenSaver.Name = "mCheckBoxScreenSaver";
            this.mCheckBoxScreenSaver.Size = new System.Drawing.Size(194, 23);
            this.mCheckBoxScreenSaver.TabIndex = 0;
            this.mCheckBoxScreenSaver.Text = "Disable screensaver when active";
            this.mCheckBoxScreenSaver.ThreeState = false;
            this.mCheckBoxScreenSaver.UseVisualStyleBackColor = false;
            // 
            // mButtonCancel
            // 
            this.mButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.mButtonCancel.BackColor = System.Drawing.Color.Transparent;
            this.mButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonCancel.Location = new System.Drawing.Point(310, 212);
            this.mButtonCancel.Name = "mButtonCancel";
            this.mButtonCancel.Size = new System.Drawing.Size(100, 28);
            this.mButtonCancel.TabIndex = 1;
            this.mButtonCancel.Text = "Cancel";
            this.mButtonCancel.UseVisualStyleBackColor = false;
            this.mButtonCancel.Click += new System.EventHandler(this.OnButtonCancel);
            // 
            // mButtonOK
            // 
            this.mButtonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.mButtonOK.BackColor = System.Drawing.Color.Transparent;
            this.mButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mButtonOK.Location = new System.Drawing.Point(200, 212);
            this.mButtonOK.Name = "mButtonOK";
            this.mButtonOK.Size = new System.Drawing.Size(100, 28);
            this.mButtonOK.TabIndex = 2;
            this.mButtonOK.Text = "OK";
            this.mButtonOK.UseVisualStyleBackColor = false;
            this.mButtonOK.Click += new System.EventHandler(this.OnButtonOK);
            // 
            // mCheckBoxAutoWindowResize
            // 
            this.mCheckBoxAutoWindowResize.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mCheckBoxAutoWindowResize.AutoCheck = true;
            this.mCheckBoxAutoWindowResize.AutoSize = true;
            this.mCheckBoxAutoWindowResize.BackColor = System.Drawing.Color.Transparent;
            this.mCheckBoxAutoWindowResize.Checked = false;
            this.mCheckBoxAutoWindowResize.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.mCheckBoxAutoWindowResize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mCheckBoxAutoWindowResize.Location = new System.Drawing.Point(10, 50);
            this.mCheckBoxAutoWindowResize.Name = "mCheckBoxAutoWindowResize";
            this.mCheckBoxAutoWindowResize.Size = new System.Drawing.Size(221, 23);
            this.mCheckBoxAutoWindowResize.TabIndex = 3;
            this.mCheckBoxAutoWindowResize.Text = "Resize window on aspect ratio change";
            this.mCheckBoxAutoWindowResize.ThreeState = false;
            this.mCheckBoxAutoWindowResize.UseVisualStyleBackColor = false;
            // 
            // mEditJumpTime
            // 
            this.mEditJumpTime.BackColor = System.Drawing.SystemColors.Window;
            this.mEditJumpTime.BackColorInvalid = System.Drawing.Color.Red;
            this.mEditJumpTime.EnableBackColorInvalid = false;
            this.mEditJumpTime.KeyPattern = null;
            this.mEditJumpTime.Location = new System.Drawing.Point(200, 87);
            this.mEditJumpTime.Name = "mEditJumpTime";
            this.mEditJumpTime.Opacity = 1d;
            this.mEditJumpTime.OpacityForeground = 1d;
            this.mEditJumpTime.Pattern = null;
            this.mEditJumpTime.PatternMode = default(WELTETIX.BaseControls.GalrozaTypedTextBox.PatternModes);
            this.mEditJumpTime.Size = new System.Drawing.Size(34, 20);
            this.mEditJumpTime.TabIndex = 5;
            this.mEditJumpTime.Text = "00:00";
            // 
            // mComboBoxProfiles
            // 
            this.mComboBoxProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxProfiles.DropDownWidth = 200;
            this.mComboBoxProfiles.Location = new System.Drawing.Point(200, 121);
            this.mComboBoxProfiles.MaxLength = 32767;
            this.mComboBoxProfiles.Name = "mComboBoxProfiles";
            this.mComboBoxProfiles.Size = new System.Drawing.Size(200, 22);
            this.mComboBoxProfiles.TabIndex = 6;
            this.mComboBoxProfiles.SelectedIndexChanged += new System.EventHandler(this.mComboBoxProfiles_SelectedIndexChanged);
            // 
            // mLabelProfiles
            // 
            this.mLabelProfiles.AutoSize = true;
            this.mLabelProfiles.BackColor = System.Drawing.Color.Transparent;
            this.mLabelProfiles.Location = new System.Drawing.Point(10, 125);
            this.mLabelProfiles.Name = "mLabelProfiles";
            this.mLabelProfiles.Size = new System.Drawing.Size(85, 13);
            this.mLabelProfiles.TabIndex = 8;
            this.mLabelProfiles.Text = "Streaming profile";
            // 
            // mLabelJumpTime
            // 
            this.mLabelJumpTime.AutoSize = true;
            this.mLabelJumpTime.BackColor = System.Drawing.Color.Transparent;
            this.mLabelJumpTime.Location = new System.Drawing.Point(10, 90);
            this.mLabelJumpTime.Name = "mLabelJumpTime";
            this.mLabelJumpTime.Size = new System.Drawing.Size(96, 13);
            this.mLabelJumpTime.TabIndex = 9;
            this.mLabelJumpTime.Text = "Timeshift jump time";
            // 
            // mLabelJumpTime_mmss
            // 
            this.mLabelJumpTime_mmss.AutoSize = true;
            this.mLabelJumpTime_mmss.BackColor = System.Drawing.Color.Transparent;
            this.mLabelJumpTime_mmss.Location = new System.Drawing.Point(240, 90);
            this.mLabelJumpTime_mmss.Name = "mLabelJumpTime_mmss";
            this.mLabelJumpTime_mmss.Size = new System.Drawing.Size(36, 13);
            this.mLabelJumpTime_mmss.TabIndex = 10;
            this.mLabelJumpTime_mmss.Text = "mm:ss";
            // 
            // mLabelProfilesDesc
            // 
            this.mLabelProfilesDesc.AutoSize = true;
            this.mLabelProfilesDesc.BackColor = System.Drawing.Color.Transparent;
            this.mLabelProfilesDesc.Location = new System.Drawing.Point(197, 146);
            this.mLabelProfilesDesc.Name = "mLabelProfilesDesc";
            this.mLabelProfilesDesc.Size = new System.Drawing.Size(139, 13);
            this.mLabelProfilesDesc.TabIndex = 11;
            this.mLabelProfilesDesc.Text = "Streaming profile description";
            // 
            // SettingsGeneral
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mLabelProfilesDesc);
            this.Controls.Add(this.mLabelJumpTime_mmss);
            this.Controls.Add(this.mLabelJumpTime);
            this.Controls.Add(this.mLabelProfiles);
            this.Controls.Add(this.mComboBoxProfiles);
            this.Controls.Add(this.mEditJumpTime);
            this.Controls.Add(this.mCheckBoxAutoWindowResize);
            this.Controls.Add(this.mButtonOK);
            this.Controls.Add(this.mButtonCancel);
            this.Controls.Add(this.mCheckBoxScreenSaver);
            this.Name = "SettingsGeneral";
            this.Size = new System.Drawing.Size(420, 250);
            this.ThemeItemID = "";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
