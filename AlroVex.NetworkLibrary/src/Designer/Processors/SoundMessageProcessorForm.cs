#pragma warning disable CS0219
using System;
using System.Windows.Forms;


namespace AlroVex.NetworkLibrary.Designer.Processors
{
    /// <summary>
    /// Edits the audio scheme and the wav file name used for the alive and the dead state of a
    /// SoundMessageProcessor.
    /// </summary>
    public class SoundMessageProcessorForm : MessageProcessorForm
    {
        private ComboBox aliveKindComboBox = new ComboBox();
        private ComboBox deadKindComboBox = new ComboBox();
        private TextBox aliveFileNameTextBox = new TextBox();
        private TextBox deadFileNameTextBox = new TextBox();
        private Button selectAliveFileNameButton = new Button();
        private Button selectDeadFileNameButton = new Button();
        private System.ComponentModel.IContainer components = null;

        public SoundMessageProcessorForm(MessageProcessor processor)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Any other kind of processor throws InvalidCastException here, before the form is
            // filled.
            this.Processor = (SoundMessageProcessor)processor;
            // Must come before LoadData, because setting SelectedIndex on a combo box with no
            // items throws ArgumentOutOfRangeException.
            InitChildrenControls();
            this.LoadData();
            this.Text = "Sound message processor";
        }

        private void InitChildrenControls()
        {
            Label aliveSoundSchemeLabel = new Label();
            aliveSoundSchemeLabel.Left = 12;
            aliveSoundSchemeLabel.Top = 64;
            aliveSoundSchemeLabel.Text = "Sound scheme";
            aliveSoundSchemeLabel.AutoSize = true;
            aliveTabPage.Controls.Add(aliveSoundSchemeLabel);

            aliveKindComboBox.Left = 99;
            aliveKindComboBox.Top = 61;
            aliveKindComboBox.Width = 225;
            // Hooked before the items are added, so the SelectedIndex set at the end of this
            // method already sets the enabled state of the file controls.
            aliveKindComboBox.SelectedIndexChanged += new EventHandler(soundSchemeComboBox_SelectedIndexChanged);
            aliveKindComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            aliveTabPage.Controls.Add(aliveKindComboBox);

            Label aliveFileNameLabel = new Label();
            aliveFileNameLabel.Left = 12;
            aliveFileNameLabel.Top = 90;
            aliveFileNameLabel.Text = "File name";
            aliveFileNameLabel.AutoSize = true;
            aliveTabPage.Controls.Add(aliveFileNameLabel);

            aliveFileNameTextBox.Left = 99;
            aliveFileNameTextBox.Top = 87;
            aliveFileNameTextBox.Width = 200;
            aliveTabPage.Controls.Add(aliveFileNameTextBox);

            // The button starts right after the text box (99 + 200 = 299) and ends where the combo
            // box ends (300 + 24 = 324 = 99 + 225).
            selectAliveFileNameButton.Left = 300;
            selectAliveFileNameButton.Top = 86;
            selectAliveFileNameButton.Height = 22;
            selectAliveFileNameButton.Width = 24;
            selectAliveFileNameButton.Text = "...";
            selectAliveFileNameButton.Click += new EventHandler(chooseFileButton_Click);
            aliveTabPage.Controls.Add(selectAliveFileNameButton);

            Label deadSoundSchemeLabel = new Label();
            deadSoundSchemeLabel.Left = 12;
            deadSoundSchemeLabel.Top = 64;
            deadSoundSchemeLabel.Text = "Sound scheme";
            deadSoundSchemeLabel.AutoSize = true;
            deadTabPage.Controls.Add(deadSoundSchemeLabel);

            deadKindComboBox.Left = 99;
            deadKindComboBox.Top = 61;
            deadKindComboBox.Width = 225;
            deadKindComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            deadKindComboBox.SelectedIndexChanged += new EventHandler(soundSchemeComboBox_SelectedIndexChanged);
            deadTabPage.Controls.Add(deadKindComboBox);

            Label deadFileNameLabel = new Label();
            deadFileNameLabel.Left = 12;
            deadFileNameLabel.Top = 90;
            deadFileNameLabel.Text = "File name";
            deadFileNameLabel.AutoSize = true;
            deadTabPage.Controls.Add(deadFileNameLabel);

            deadFileNameTextBox.Left = 99;
            deadFileNameTextBox.Top = 87;
            deadFileNameTextBox.Width = 200;
            deadTabPage.Controls.Add(deadFileNameTextBox);

            selectDeadFileNameButton.Left = 300;
            selectDeadFileNameButton.Top = 86;
            selectDeadFileNameButton.Height = 22;
            selectDeadFileNameButton.Width = 24;
            selectDeadFileNameButton.Text = "...";
            selectDeadFileNameButton.Click += new EventHandler(chooseFileButton_Click);
            deadTabPage.Controls.Add(selectDeadFileNameButton);

            // Enum.GetNames lists the names in order of their values. The index casts below
            // therefore need AudioScheme values to run 0, 1, 2 and on, with no gaps or duplicates.
            foreach (string str in Enum.GetNames(typeof(SoundMessageProcessor.AudioScheme)))
            {
                aliveKindComboBox.Items.Add(str);
                deadKindComboBox.Items.Add(str);
            }

            aliveKindComboBox.SelectedIndex = 0;
            deadKindComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// One handler serves both pages; the sender decides which file controls follow the choice.
        /// The file name can be edited only for ExternalFile.
        /// </summary>
        private void soundSchemeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool state = false;
            ComboBox comboBox = (ComboBox)sender;
            if (comboBox.SelectedIndex == (int)SoundMessageProcessor.AudioScheme.ExternalFile)
                state = true;


            if (sender == this.aliveKindComboBox)
            {
                this.aliveFileNameTextBox.Enabled = state;
                this.selectAliveFileNameButton.Enabled = state;
            }
            if (sender == this.deadKindComboBox)
            {
                this.deadFileNameTextBox.Enabled = state;
                this.selectDeadFileNameButton.Enabled = state;                
            }
        }

        private void chooseFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Audio files (wav)|*.wav";
            // A cancelled dialog leaves the file name as it was.
            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            if (sender == this.selectAliveFileNameButton)
                this.aliveFileNameTextBox.Text = dialog.FileName;

            if (sender == this.selectDeadFileNameButton)
                this.deadFileNameTextBox.Text = dialog.FileName;
        }

        /// <summary>
        /// File names are saved whatever the scheme, so a name typed for ExternalFile survives a
        /// switch to another scheme and back.
        /// </summary>
        public override void SaveChanges()
        {
            base.SaveChanges();

            ((SoundMessageProcessor)this.Processor).AliveAudioScheme = (SoundMessageProcessor.AudioScheme)aliveKindComboBox.SelectedIndex;
            ((SoundMessageProcessor)this.Processor).DeadAudioScheme = (SoundMessageProcessor.AudioScheme)deadKindComboBox.SelectedIndex;
            ((SoundMessageProcessor)this.Processor).AliveFilename = aliveFileNameTextBox.Text;
            ((SoundMessageProcessor)this.Processor).DeadFilename = deadFileNameTextBox.Text;
        }

        public override void LoadData()
        {
            base.LoadData();
            // A stored scheme outside the listed range throws ArgumentOutOfRangeException. Setting
            // the index also raises the handler, which updates the file controls.
            aliveKindComboBox.SelectedIndex = (int)((SoundMessageProcessor)this.Processor).AliveAudioScheme;
            deadKindComboBox.SelectedIndex = (int)((SoundMessageProcessor)this.Processor).DeadAudioScheme;
            aliveFileNameTextBox.Text = ((SoundMessageProcessor)this.Processor).AliveFilename;
            deadFileNameTextBox.Text = ((SoundMessageProcessor)this.Processor).DeadFilename;
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // SoundMessageProcessorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 420);
            this.Name = "SoundMessageProcessorForm";
            this.Text = "SoundMessageProcessorForm";
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
