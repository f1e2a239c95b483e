/*
 * Modal edit dialog for a NetworkTester. The caller fills the public properties, shows the dialog,
 * and reads the properties back after an OK result. The constructor stores the tester and fills
 * each kind page's description label from NetworkTesterKindDesc, indexed by the kind's int value.
 * OK hands the dialog to the tester's ValidateEditDialogData, and closes with DialogResult.OK only
 * if that returns true. Cancel closes through its own DialogResult and leaves the tester
 * untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.Designer
{
	/// <summary>
	/// Edit dialog of a tester: caption, interval and enabled for every kind, and a page per
	/// NetworkTesterKind, in the enum's order, with that kind's own fields.
	/// </summary>
	public class NetworkTesterForm : Form
	{
		private NetworkTester tester;

		public NetworkTesterForm(NetworkTester tester)
		{
			InitializeComponent();
			this.tester = tester;
			// The descriptions are indexed by kind, as the pages are.
			pingDescLabel.Text = NetworkTester.NetworkTesterKindDesc[(int)NetworkTester.NetworkTesterKind.Ping];
			portDescLabel.Text = NetworkTester.NetworkTesterKindDesc[(int)NetworkTester.NetworkTesterKind.Port];
			databaseDescLabel.Text = NetworkTester.NetworkTesterKindDesc[(int)NetworkTester.NetworkTesterKind.Database];
			httpDescLabel.Text = NetworkTester.NetworkTesterKindDesc[(int)NetworkTester.NetworkTesterKind.Http];
		}

		/// <summary>
		/// Index into kindTabControl, whose pages are added as Ping, Port, Database and Http, so 0
		/// selects Ping and 3 selects Http.
		/// </summary>
		public int SelectedKindPage
		{
			get { return kindTabControl.SelectedIndex; }
			set { kindTabControl.SelectedIndex = value; }
		}

		public string TesterCaption
		{
			get { return captionTextBox.Text; }
			set { captionTextBox.Text = value; }
		}

		/// <summary>
		/// The up-down allows 1 to 86400 and starts at 30, so the setter throws
		/// ArgumentOutOfRangeException for a value outside that range. The getter's decimal-to-int
		/// cast loses nothing because the control has no decimal places.
		/// </summary>
		public int TesterInterval
		{
			get { return (int)intervalNumericUpDown.Value; }
			set { intervalNumericUpDown.Value = value; }
		}

		public bool TesterEnabled
		{
			get { return enabledCheckBox.Checked; }
			set { enabledCheckBox.Checked = value; }
		}

		/// <summary>
		/// The range is 1 to 65535 with a default of 7, and an out-of-range value throws in the
		/// setter, as with the interval.
		/// </summary>
		public int TesterPort
		{
			get { return (int)portNumericUpDown.Value; }
			set { portNumericUpDown.Value = value; }
		}

		public string TesterUrl
		{
			get { return urlTextBox.Text; }
			set { urlTextBox.Text = value; }
		}

		public string ConnectionString
		{
			get { return connectionStringTextBox.Text; }
			set { connectionStringTextBox.Text = value; }
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The tester checks its own fields; on an error the dialog stays open.
			string error = "";
			// The tester gets the dialog itself so it can read the properties above, and it fills
			// error through the ref parameter when it returns false.
			if (!tester.ValidateEditDialogData(this, ref error))
			{
				MessageBox.Show(error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Designer

		private Label captionLabel;
		private TextBox captionTextBox;
		private Label intervalLabel;
		private NumericUpDown intervalNumericUpDown;
		private CheckBox enabledCheckBox;
		private TabControl kindTabControl;
		private TabPage pingTabPage;
		private Label pingDescLabel;
		private TabPage portTabPage;
		private Label portDescLabel;
		private Label portLabel;
		private NumericUpDown portNumericUpDown;
		private TabPage databaseTabPage;
		private Label databaseDescLabel;
		private Label connectionStringLabel;
		private TextBox connectionStringTextBox;
		private TabPage httpTabPage;
		private Label httpDescLabel;
		private Label urlLabel;
		private TextBox urlTextBox;
		private Button okButton;
		private Button cancelButton;

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The two up-downs sit between BeginInit and EndInit so their Value is checked only after
		/// Minimum and Maximum are set. Because AcceptButton is okButton, Enter also goes through
		/// validation.
		/// </summary>
		private void InitializeComponent()
		{
			this.captionLabel = new Label();
			this.captionTextBox = new TextBox();
			this.intervalLabel = new Label();
			this.intervalNumericUpDown = new NumericUpDown();
			this.enabledCheckBox = new CheckBox();
			this.kindTabControl = new TabControl();
			this.pingTabPage = new TabPage();
			this.pingDescLabel = new Label();
			this.portTabPage = new TabPage();
			this.portDescLabel = new Label();
			this.portLabel = new Label();
			this.portNumericUpDown = new NumericUpDown();
			this.databaseTabPage = new TabPage();
			this.databaseDescLabel = new Label();
			this.connectionStringLabel = new Label();
			this.connectionStringTextBox = new TextBox();
			this.httpTabPage = new TabPage();
			this.httpDescLabel = new Label();
			this.urlLabel = new Label();
			this.urlTextBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.portNumericUpDown)).BeginInit();
			this.kindTabControl.SuspendLayout();
			this.pingTabPage.SuspendLayout();
			this.portTabPage.SuspendLayout();
			this.databaseTabPage.SuspendLayout();
			this.httpTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// captionLabel
			// 
			this.captionLabel.AutoSize = true;
			this.captionLabel.Location = new Point(12, 15);
			this.captionLabel.Name = "captionLabel";
			this.captionLabel.Text = "Caption";
			// 
			// captionTextBox
			// 
			this.captionTextBox.Location = new Point(99, 12);
			this.captionTextBox.Name = "captionTextBox";
			this.captionTextBox.Size = new Size(241, 20);
			this.captionTextBox.TabIndex = 0;
			// 
			// intervalLabel
			// 
			this.intervalLabel.AutoSize = true;
			this.intervalLabel.Location = new Point(12, 41);
			this.intervalLabel.Name = "intervalLabel";
			this.intervalLabel.Text = "Interval, sec";
			// 
			// intervalNumericUpDown
			// 
			this.intervalNumericUpDown.Location = new Point(99, 38);
			this.intervalNumericUpDown.Maximum = 86400;
			this.intervalNumericUpDown.Minimum = 1;
			this.intervalNumericUpDown.Name = "intervalNumericUpDown";
			this.intervalNumericUpDown.Size = new Size(80, 20);
			this.intervalNumericUpDown.TabIndex = 1;
			this.intervalNumericUpDown.Value = 30;
			// 
			// enabledCheckBox
			// 
			this.enabledCheckBox.AutoSize = true;
			this.enabledCheckBox.Location = new Point(200, 39);
			this.enabledCheckBox.Name = "enabledCheckBox";
			this.enabledCheckBox.TabIndex = 2;
			this.enabledCheckBox.Text = "Enabled";
			// 
			// kindTabControl
			// 
			this.kindTabControl.Controls.Add(this.pingTabPage);
			this.kindTabControl.Controls.Add(this.portTabPage);
			this.kindTabControl.Controls.Add(this.databaseTabPage);
			this.kindTabControl.Controls.Add(this.httpTabPage);
			this.kindTabControl.Location = new Point(12, 66);
			this.kindTabControl.Name = "kindTabControl";
			this.kindTabControl.Size = new Size(328, 190);
			this.kindTabControl.TabIndex = 3;
			// 
			// pingTabPage
			// 
			this.pingTabPage.Controls.Add(this.pingDescLabel);
			this.pingTabPage.Name = "pingTabPage";
			this.pingTabPage.Text = "Ping";
			// 
			// pingDescLabel
			// 
			this.pingDescLabel.Location = new Point(6, 6);
			this.pingDescLabel.Name = "pingDescLabel";
			this.pingDescLabel.Size = new Size(308, 90);
			// 
			// portTabPage
			// 
			this.portTabPage.Controls.Add(this.portDescLabel);
			this.portTabPage.Controls.Add(this.portLabel);
			this.portTabPage.Controls.Add(this.portNumericUpDown);
			this.portTabPage.Name = "portTabPage";
			this.portTabPage.Text = "Port";
			// 
			// portDescLabel
			// 
			this.portDescLabel.Location = new Point(6, 6);
			this.portDescLabel.Name = "portDescLabel";
			this.portDescLabel.Size = new Size(308, 90);
			// 
			// portLabel
			// 
			this.portLabel.AutoSize = true;
			this.portLabel.Location = new Point(6, 105);
			this.portLabel.Name = "portLabel";
			this.portLabel.Text = "Port";
			// 
			// portNumericUpDown
			// 
			this.portNumericUpDown.Location = new Point(87, 102);
			this.portNumericUpDown.Maximum = 65535;
			this.portNumericUpDown.Minimum = 1;
			this.portNumericUpDown.Name = "portNumericUpDown";
			this.portNumericUpDown.Size = new Size(80, 20);
			this.portNumericUpDown.TabIndex = 0;
			this.portNumericUpDown.Value = 7;
			// 
			// databaseTabPage
			// 
			this.databaseTabPage.Controls.Add(this.databaseDescLabel);
			this.databaseTabPage.Controls.Add(this.connectionStringLabel);
			this.databaseTabPage.Controls.Add(this.connectionStringTextBox);
			this.databaseTabPage.Name = "databaseTabPage";
			this.databaseTabPage.Text = "Database";
			// 
			// databaseDescLabel
			// 
			this.databaseDescLabel.Location = new Point(6, 6);
			this.databaseDescLabel.Name = "databaseDescLabel";
			this.databaseDescLabel.Size = new Size(308, 90);
			// 
			// connectionStringLabel
			// 
			this.connectionStringLabel.AutoSize = true;
			this.connectionStringLabel.Location = new Point(6, 105);
			this.connectionStringLabel.Name = "connectionStringLabel";
			this.connectionStringLabel.Text = "Connection string";
			// 
			// connectionStringTextBox
			// 
			this.connectionStringTextBox.Location = new Point(6, 124);
			this.connectionStringTextBox.Name = "connectionStringTextBox";
			this.connectionStringTextBox.Size = new Size(308, 20);
			this.connectionStringTextBox.TabIndex = 0;
			// 
			// httpTabPage
			// 
			this.httpTabPage.Controls.Add(this.httpDescLabel);
			this.httpTabPage.Controls.Add(this.urlLabel);
			this.httpTabPage.Controls.Add(this.urlTextBox);
			this.httpTabPage.Name = "httpTabPage";
			this.httpTabPage.Text = "Http";
			// 
			// httpDescLabel
			// 
			this.httpDescLabel.Location = new Point(6, 6);
			this.httpDescLabel.Name = "httpDescLabel";
			this.httpDescLabel.Size = new Size(308, 90);
			// 
			// urlLabel
			// 
			this.urlLabel.AutoSize = true;
			this.urlLabel.Location = new Point(6, 105);
			this.urlLabel.Name = "urlLabel";
			this.urlLabel.Text = "URL";
			// 
			// urlTextBox
			// 
			this.urlTextBox.Location = new Point(87, 102);
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.Size = new Size(227, 20);
			this.urlTextBox.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.Location = new Point(184, 265);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(265, 265);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// NetworkTesterForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(352, 300);
			this.Controls.Add(this.captionLabel);
			this.Controls.Add(this.captionTextBox);
			this.Controls.Add(this.intervalLabel);
			this.Controls.Add(this.intervalNumericUpDown);
			this.Controls.Add(this.enabledCheckBox);
			this.Controls.Add(this.kindTabControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetworkTesterForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Network tester";
			((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.portNumericUpDown)).EndInit();
			this.pingTabPage.ResumeLayout(false);
			this.portTabPage.ResumeLayout(false);
			this.portTabPage.PerformLayout();
			this.databaseTabPage.ResumeLayout(false);
			this.databaseTabPage.PerformLayout();
			this.httpTabPage.ResumeLayout(false);
			this.httpTabPage.PerformLayout();
			this.kindTabControl.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
