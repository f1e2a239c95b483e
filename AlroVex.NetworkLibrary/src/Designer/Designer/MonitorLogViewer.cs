#pragma warning disable CS0219
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using heaparessential.DbEssential;

namespace AlroVex.NetworkLibrary.Designer.Designer
{
	/// <summary>
	/// Shows monitor log entries between two dates, optionally filtered. The list is virtual: rows
	/// are built on demand from LogEntries. Column widths are kept per user in the registry.
	/// </summary>
	public class MonitorLogViewer : System.Windows.Forms.UserControl
	{
		#region Constant
		/// <summary>
		/// These are field positions in the first table that SelectDimension returns. They are not
		/// the order of the list's columns.
		/// </summary>
		const int KEY_FIELD_INDEX		= 0;
		const int DATE_FIELD_INDEX		= 1;
		const int STATUS_FIELD_INDEX	= 2;
		const int DESC_FIELD_INDEX		= 3;
		const int HOSTNAME_FIELD_INDEX	= 4;
		const int HOSTADDRESS_FIELD_INDEX= 5;
		const int TESTERNAME_FIELD_INDEX= 6;
		#endregion

		#region Variables
		private Panel panel1;
		private Button showButton;
		private DateTimePicker endDateTimePicker;
		private Label label2;
		private DateTimePicker startDateTimePicker;
		private Label label1;
		private ListView logListView;
		private ColumnHeader dateColumnHeader;
		private ColumnHeader statusCodeColumnHeader;
		private ColumnHeader hostNameColumnHeader;
		private ColumnHeader hostAddressColumnHeader;
		private ColumnHeader testerNameColumnHeader;
		private ColumnHeader descColumnHeader;
		private Label label3;
		private Label label4;
		private TextBox filterValueTextBox;
		private ComboBox filterKindComboBox;

		private DataSet LogEntries = null;
		private MonitorLogDatabase database = null;
		private System.ComponentModel.IContainer components = null;
		#endregion

		public MonitorLogViewer()
		{
			this.InitializeComponent();

			// The default range runs from two days before today to the start of tomorrow, so all
			// of today is included. For example, on the 10th it covers the 8th 00:00 to the 11th
			// 00:00.
			startDateTimePicker.Value = DateTime.Today - new TimeSpan( 2, 0, 0, 0 );
			endDateTimePicker.Value = DateTime.Today + new TimeSpan( 1, 0, 0, 0 );
			// Widths are restored before the width-changed handler is attached, so restoring them
			// does not write each one straight back.
			this.LoadLogParams();
			this.logListView.ColumnWidthChanged += 
				new ColumnWidthChangedEventHandler(this.logListView_ColumnWidthChanged);			
			// Index 0 is "None", so no filter is applied by default.
			filterKindComboBox.SelectedIndex = 0;
		}

		private void logListView_ColumnWidthChanged(object sender, 
			ColumnWidthChangedEventArgs e)
		{
			// Every width change rewrites the widths of all columns.
			this.SaveLogParams();
		}

		public MonitorLogDatabase Database
		{
			get
			{
				return database;
			}
		}

		public ListView DataListView
		{
			get
			{
				return this.logListView;
			}
		}

		private void showButton_Click(object sender, EventArgs e)
		{
			//Show
			if( database == null )
				database = new MonitorLogDatabase();
			// The combo box index is cast to FilterKind, so the combo's items must stay in the
			// enum's order. The database is only created on the first Show.
			LogEntries = database.SelectDimension( startDateTimePicker.Value, endDateTimePicker.Value, 
				(MonitorLogDatabase.FilterKind)filterKindComboBox.SelectedIndex, filterValueTextBox.Text );
			// Rows are indexed directly in RetrieveVirtualItem, so the size must match the row
			// count of this table.
			logListView.VirtualListSize = LogEntries.Tables[0].Rows.Count;
			// A size equal to the last one repaints nothing by itself, so the new rows are asked for here.
			logListView.Invalidate();
		}

		private void logListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// Sub-items must follow the column headers' order: date, status, host name, address,
			// tester name, description. That order differs from the field indices.
			e.Item = new ListViewItem( ((DateTime)LogEntries.Tables[0].Rows[e.ItemIndex][DATE_FIELD_INDEX]).ToShortDateString()
				+ " " + ((DateTime)LogEntries.Tables[0].Rows[e.ItemIndex][DATE_FIELD_INDEX]).ToShortTimeString() );
			e.Item.SubItems.Add( LogEntries.Tables[0].Rows[e.ItemIndex][STATUS_FIELD_INDEX].ToString() );
			e.Item.SubItems.Add( LogEntries.Tables[0].Rows[e.ItemIndex][HOSTNAME_FIELD_INDEX].ToString() );
			e.Item.SubItems.Add( LogEntries.Tables[0].Rows[e.ItemIndex][HOSTADDRESS_FIELD_INDEX].ToString() );
			e.Item.SubItems.Add( LogEntries.Tables[0].Rows[e.ItemIndex][TESTERNAME_FIELD_INDEX].ToString() );
			e.Item.SubItems.Add( LogEntries.Tables[0].Rows[e.ItemIndex][DESC_FIELD_INDEX].ToString() );
		}

		private void SaveLogParams()
		{
			// CreateSubKey opens the key or creates it, so the first run needs no existing keys.
			// The path must match the one in LoadLogParams.
			RegistryKey softwareKey = Registry.CurrentUser.CreateSubKey( "Software" );
			RegistryKey SelsaViaLabsKey = softwareKey.CreateSubKey( "SelsaVia Software Labs" );
			RegistryKey logViewerKey = SelsaViaLabsKey.CreateSubKey( "Monitor Log Viewer" );

			for( int i = 0; i < logListView.Columns.Count; i++ )
				logViewerKey.SetValue( "Column" + i.ToString(), logListView.Columns[i].Width );
		}

		private void LoadLogParams()
		{
			RegistryKey softwareKey = Registry.CurrentUser.CreateSubKey( "Software" );
			RegistryKey SelsaViaLabsKey = softwareKey.CreateSubKey( "SelsaVia Software Labs" );
			RegistryKey logViewerKey = SelsaViaLabsKey.CreateSubKey( "Monitor Log Viewer" );

			// When no value is stored, the designer width is kept. The int cast relies on the
			// value being the int that SaveLogParams writes.
			for( int i = 0; i < logListView.Columns.Count; i++ )
				logListView.Columns[i].Width = (int)logViewerKey.GetValue( "Column" + i.ToString(), logListView.Columns[i].Width );
		}

		public void ExportData()
		{
			// LogEntries stays null until Show has been clicked once. An empty result is still
			// exported.
			if( LogEntries == null )
			{
				MessageBox.Show( "Nothing found to export", "Errot", MessageBoxButtons.OK );
				return;
			}
			TableExporter exporter = new TableExporter();
			exporter.ShowExportDialog( LogEntries );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.filterValueTextBox = new System.Windows.Forms.TextBox();
			this.filterKindComboBox = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.showButton = new System.Windows.Forms.Button();
			this.endDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.logListView = new System.Windows.Forms.ListView();
			this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.statusCodeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.hostNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.hostAddressColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.testerNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.descColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.filterValueTextBox);
			this.panel1.Controls.Add(this.filterKindComboBox);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.showButton);
			this.panel1.Controls.Add(this.endDateTimePicker);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.startDateTimePicker);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(574, 71);
			this.panel1.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(232, 43);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(34, 13);
			this.label4.TabIndex = 8;
			this.label4.Text = "Value";
			// 
			// filterValueTextBox
			// 
			this.filterValueTextBox.Location = new System.Drawing.Point(288, 40);
			this.filterValueTextBox.Name = "filterValueTextBox";
			this.filterValueTextBox.Size = new System.Drawing.Size(140, 20);
			this.filterValueTextBox.TabIndex = 4;
			// 
			// filterKindComboBox
			// 
			this.filterKindComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.filterKindComboBox.FormattingEnabled = true;
			this.filterKindComboBox.Items.AddRange(new object[] {
            "None",
            "Host name",
            "Host address",
            "Status",
            "Tester name"});
			this.filterKindComboBox.Location = new System.Drawing.Point(69, 39);
			this.filterKindComboBox.Name = "filterKindComboBox";
			this.filterKindComboBox.Size = new System.Drawing.Size(141, 21);
			this.filterKindComboBox.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(13, 42);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(29, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Filter";
			// 
			// showButton
			// 
			this.showButton.Location = new System.Drawing.Point(444, 42);
			this.showButton.Name = "showButton";
			this.showButton.Size = new System.Drawing.Size(84, 23);
			this.showButton.TabIndex = 5;
			this.showButton.Text = "Show";
			this.showButton.UseVisualStyleBackColor = true;
			this.showButton.Click += new System.EventHandler(this.showButton_Click);
			// 
			// endDateTimePicker
			// 
			this.endDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.endDateTimePicker.Location = new System.Drawing.Point(288, 12);
			this.endDateTimePicker.Name = "endDateTimePicker";
			this.endDateTimePicker.Size = new System.Drawing.Size(140, 20);
			this.endDateTimePicker.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(232, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(50, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "End date";
			// 
			// startDateTimePicker
			// 
			this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.startDateTimePicker.Location = new System.Drawing.Point(69, 12);
			this.startDateTimePicker.Name = "startDateTimePicker";
			this.startDateTimePicker.Size = new System.Drawing.Size(141, 20);
			this.startDateTimePicker.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Start date";
			// 
			// logListView
			// 
			this.logListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.dateColumnHeader,
            this.statusCodeColumnHeader,
            this.hostNameColumnHeader,
            this.hostAddressColumnHeader,
            this.testerNameColumnHeader,
            this.descColumnHeader});
			this.logListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logListView.FullRowSelect = true;
			this.logListView.Location = new System.Drawing.Point(0, 71);
			this.logListView.Name = "logListView";
			this.logListView.Size = new System.Drawing.Size(574, 268);
			this.logListView.TabIndex = 5;
			this.logListView.UseCompatibleStateImageBehavior = false;
			this.logListView.View = System.Windows.Forms.View.Details;
			this.logListView.VirtualMode = true;
			this.logListView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.logListView_RetrieveVirtualItem);
			// 
			// dateColumnHeader
			// 
			this.dateColumnHeader.Text = "Date";
			this.dateColumnHeader.Width = 100;
			// 
			// statusCodeColumnHeader
			// 
			this.statusCodeColumnHeader.Text = "Status";
			// 
			// hostNameColumnHeader
			// 
			this.hostNameColumnHeader.Text = "Host name";
			this.hostNameColumnHeader.Width = 80;
			// 
			// hostAddressColumnHeader
			// 
			this.hostAddressColumnHeader.Text = "Address";
			this.hostAddressColumnHeader.Width = 80;
			// 
			// testerNameColumnHeader
			// 
			this.testerNameColumnHeader.Text = "Tester name";
			this.testerNameColumnHeader.Width = 80;
			// 
			// descColumnHeader
			// 
			this.descColumnHeader.Text = "Description";
			this.descColumnHeader.Width = 260;
			// 
			// MonitorLogViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.logListView);
			this.Controls.Add(this.panel1);
			this.Name = "MonitorLogViewer";
			this.Size = new System.Drawing.Size(574, 339);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
