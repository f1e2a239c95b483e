/*
 * Runs a three-page wizard that gathers network hosts either by pinging an IP address range or by
 * reading the network neighbourhood. Next on the first page clears the shared foundedItems list
 * and starts the chosen scanner. That scanner's progress events move the bar and the label. Its
 * finish event copies the results into foundedItems, sizes the virtual list view and moves to the
 * results page. There rows can be deleted or cleared, and Next closes with OK so the caller reads
 * FoundedItems; Back and Cancel abort both scanners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;

using heaparessential.Controls;

using AlroVex.NetworkLibrary.PingEngine;
using AlroVex.NetworkLibrary.ShareEngine;

namespace AlroVex.NetworkLibrary.Designer
{
	public class ScanNetworkWizardForm : Form
	{
		RangePinger pinger;
		NetworkNeighborhood networkNeighborhood;

		/// <summary>
		/// This one list is shared by both finish handlers, the virtual list view, the delete and
		/// clear buttons and the FoundedItems property. Its Count drives VirtualListSize.
		/// </summary>
		List<NetworkItem> foundedItems = new List<NetworkItem>();

		public ScanNetworkWizardForm()
		{
			InitializeComponent();

			// Tabs are hidden so pages change only through Next and Back. The designer leaves the
			// finish page selected, so the wizard is reset to the first page here.
			pageManager.ShowTabs = false;
			pageManager.SelectedPage = 0;
			// Both scanners are built once with the form and reused on every pass through the
			// wizard, so their handlers are attached only here.
			pinger = new RangePinger(this);
			pinger.TestingAddress += new TestingAdressDeligate(AddressTesting);
			pinger.ScanningHasFinished += new EventHandler(ScanningHasFinished);

			networkNeighborhood = new NetworkNeighborhood(this);
			networkNeighborhood.ScanningHasFinished += new EventHandler(ScanningNetHasFinished);
			networkNeighborhood.AddressFounded += new NetworkNeighborhoodItemDeligate(
				NetworkNeighborhoodItemFound);
		}

		/// <summary>
		/// This is the live list, so deletions and clears on the last page are what the caller
		/// receives.
		/// </summary>
		public List<NetworkItem> FoundedItems
		{
			get
			{
				return foundedItems;
			}
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			switch (pageManager.SelectedPage)
			{
				// Page 1 has no case because Next stays disabled while a scan runs; a finish
				// handler enables it again on page 2.
				case 0:
					pageManager.SelectedPage = 1;
					// The bar and the list are reset before a scan starts so results from an
					// earlier run are not mixed in.
					progressBar.Value = 0;	
					nextButton.Enabled = false;
					foundedItems.Clear();
					// If an address fails to parse, StartIPRangeScanning returns after its
					// message, so the wizard stays on the searching page with Next disabled until
					// Back is pressed.
					if (scanNetworkRadioButton.Checked)
						StartIPRangeScanning();
					if (fromNetworkNeigbourhoodRadioButton.Checked)
						StartScanningNetworkNeigbourhood();
				break;
				case 2:
					this.DialogResult = DialogResult.OK;
					this.Close();
					break;
			}
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			switch(pageManager.SelectedPage)
			{
				case 1:
				{
					// Both scanners are aborted because only one of them was started.
					pinger.Abort();
					networkNeighborhood.Abort();
				}
				break;
			}
			// Every page returns to the first one. From the results page, the found items stay in
			// foundedItems until the next Next clears them.
			pageManager.SelectedPage = 0;
			nextButton.Enabled = true;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// The designer sets this button's DialogResult to Cancel, which closes the modal form.
			// Both scanners are aborted here so neither keeps running.
			pinger.Abort();
			networkNeighborhood.Abort();
		}

		private void scanNetworkRadioButton_Click(object sender, EventArgs e)
		{
			startAddressTextBox.Focus();
		}

		private void deleteItemButton_Click(object sender, EventArgs e)
		{
			// Row indexes of the virtual list equal indexes in foundedItems, so the selected index
			// removes the matching item directly.
			if (foundedListView.SelectedIndices.Count > 0)
			{
				// Only the first selected row is removed.
				foundedItems.RemoveAt(foundedListView.SelectedIndices[0]);
				// In virtual mode the list asks for rows by index, so its size must follow the
				// list after each removal or it requests rows past the end.
				foundedListView.VirtualListSize = foundedItems.Count;
			}
			else
				MessageBox.Show("Select the address you want to delete");
		}

		private void foundedListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			ListViewItem item = new ListViewItem();
			// Rows are built on demand from foundedItems; ItemIndex stays below VirtualListSize,
			// which tracks foundedItems.Count.
			item.Text = foundedItems[e.ItemIndex].Ip;
			item.SubItems.Add( foundedItems[e.ItemIndex].NetName);
			item.SubItems.Add( foundedItems[e.ItemIndex].Kind.ToString());
			e.Item = item;
		}

		private void clearButton_Click(object sender, EventArgs e)
		{
			foundedItems.Clear();
			foundedListView.VirtualListSize = foundedItems.Count;
		}

		private void StartScanningNetworkNeigbourhood()
		{
			// The label is blanked because neighbourhood item names, not a start address, fill it
			// as they arrive.
			currItemLabel.Text = "";
			// The neighbourhood size is not known up front, so a fixed scale of 100 is used and
			// the guard in NetworkNeighborhoodItemFound holds it at full.
			progressBar.Maximum = 100;
			networkNeighborhood.UpdateNetworkItems();
		}

		private void NetworkNeighborhoodItemFound(object sender, NetworkNeighborhoodEventArgs neighborhoodItem)
		{
			currItemLabel.Text = neighborhoodItem.Item.LocalName;
			if (progressBar.Value < progressBar.Maximum)
				progressBar.Value += 1;
		}

		private void ScanningNetHasFinished(object sender, EventArgs args)
		{
			// Neighbourhood hosts carry only a name here; Ip is not set, so the IP column shows
			// whatever NetworkItem holds by default.
			foreach (NetworkNeighborhoodItem item in networkNeighborhood.FoundedList)
			{
				NetworkItem newItem = new NetworkItem(ComponentKind.Computer);
				newItem.NetName = item.RemoteName;
				foundedItems.Add(newItem);
			}
			// The list size is set once, after all hosts are added, and Next is enabled again to
			// close with OK.
			foundedListView.VirtualListSize = foundedItems.Count;
			pageManager.SelectedPage = 2;
			nextButton.Enabled = true;
		}

		private void StartIPRangeScanning()
		{
			System.Net.IPAddress startIpAddress;
			// IPAddress.Parse throws on text it cannot read. Any exception shows a message and
			// leaves the scan unstarted.
			try
			{
				startIpAddress = System.Net.IPAddress.Parse(startAddressTextBox.Text);
			}
			catch (Exception)
			{
				MessageBox.Show("Start address cannot be understood. Type the real IP address you want to start from", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			System.Net.IPAddress  finishIpAddress;
			try
			{
				finishIpAddress = System.Net.IPAddress.Parse(finishAddressTextBox.Text);
			}
			catch (Exception)
			{
				MessageBox.Show("Finish address cannot be understood. Type the real IP address you want to start from", "Error",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// Shows the start address before the first TestingAddress event replaces it.
			currItemLabel.Text = startAddressTextBox.Text;
			InitProgress(startIpAddress, finishIpAddress);
			//start searching
			pinger.StartAddress = startIpAddress;
			pinger.FinishAddress = finishIpAddress;
			pinger.StartScanning();
		}

		private void AddressTesting(object sender, AddressPingEventArgs eventArgs)
		{
			currItemLabel.Text = eventArgs.Address.ToString();
			// Setting ProgressBar.Value above Maximum throws, so the bar stops at full if more
			// addresses arrive than were counted.
			if (progressBar.Value < progressBar.Maximum)
				progressBar.Value += 1;
		}

		private void ScanningHasFinished(object sender, EventArgs args)
		{
			// Range results carry only an address; NetName is not set here. Items go into
			// foundedItems, which was emptied when the scan started.
			foreach (IPAddress address in pinger.FoundedAddresses)
			{
				NetworkItem newItem = new NetworkItem(ComponentKind.Computer);
				newItem.Ip = address.ToString();
				foundedItems.Add(newItem);
			}
			foundedListView.VirtualListSize = foundedItems.Count;
			pageManager.SelectedPage = 2;
			nextButton.Enabled = true;
		}

		private void InitProgress(System.Net.IPAddress startAddress, System.Net.IPAddress finishAddress)
		{
			byte[] startBytes = startAddress.GetAddressBytes();
			byte[] finishBytes = finishAddress.GetAddressBytes();
			int len = Math.Min(startBytes.Length, finishBytes.Length) - 1;
			//two last bytes; a finish below the start scans nothing, and the bar takes no negative maximum
			progressBar.Maximum = Math.Max(0, (finishBytes[len - 1] - startBytes[len - 1]) * 256 + finishBytes[len] - startBytes[len]);
		}

		#region Designer

		private Button cancelButton;
		private Bevel bevel1;
		private Panel panel1;
		private PictureBox pictureBox1;
		private Label label1;
		private Button nextButton;
		private Button backButton;
		private Page propertiesPage;
		private TextBox finishAddressTextBox;
		private Label label3;
		private TextBox startAddressTextBox;
		private Label label2;
		private RadioButton fromNetworkNeigbourhoodRadioButton;
		private RadioButton scanNetworkRadioButton;
		private Page searchingPage;
		private PageManager pageManager;
		private Page finishPage;
		private Label label4;
		private ProgressBar progressBar;
		private Label currItemLabel;
		private Label label5;
		private ListView foundedListView;
		private ColumnHeader ipAddressColumnHeader;
		private ColumnHeader nameColumnHeader;
		private Button deleteItemButton;
		private ColumnHeader kindColumnHeader;
		private Button clearButton;

		private IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.cancelButton = new Button();
			this.bevel1 = new Bevel();
			this.panel1 = new Panel();
			this.pictureBox1 = new PictureBox();
			this.label1 = new Label();
			this.nextButton = new Button();
			this.backButton = new Button();
			this.propertiesPage = new Page();
			this.finishAddressTextBox = new TextBox();
			this.label3 = new Label();
			this.startAddressTextBox = new TextBox();
			this.label2 = new Label();
			this.fromNetworkNeigbourhoodRadioButton = new RadioButton();
			this.scanNetworkRadioButton = new RadioButton();
			this.searchingPage = new Page();
			this.progressBar = new ProgressBar();
			this.currItemLabel = new Label();
			this.label4 = new Label();
			this.pageManager = new PageManager();
			this.finishPage = new Page();
			this.deleteItemButton = new Button();
			this.foundedListView = new ListView();
			this.ipAddressColumnHeader = new ColumnHeader();
			this.nameColumnHeader = new ColumnHeader();
			this.kindColumnHeader = new ColumnHeader();
			this.label5 = new Label();
			this.clearButton = new Button();
			this.panel1.SuspendLayout();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.propertiesPage.SuspendLayout();
			this.searchingPage.SuspendLayout();
			this.pageManager.SuspendLayout();
			this.finishPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(417, 305);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 9;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			// 
			// bevel1
			// 
			this.bevel1.Location = new Point(12, 291);
			this.bevel1.Name = "bevel1";
			this.bevel1.Shape = BevelShape.BottomLine;
			this.bevel1.Size = new Size(479, 8);
			this.bevel1.TabIndex = 8;
			// 
			// panel1
			// 
			this.panel1.BackColor = Color.White;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = DockStyle.Top;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(504, 60);
			this.panel1.TabIndex = 7;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = Properties.Resources.shield54;
			this.pictureBox1.Location = new Point(447, 3);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(54, 54);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.label1.ForeColor = SystemColors.ActiveCaption;
			this.label1.Location = new Point(12, 19);
			this.label1.Name = "label1";
			this.label1.Size = new Size(283, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Scan network for neighbourhood hosts";
			// 
			// nextButton
			// 
			this.nextButton.Location = new Point(318, 305);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new Size(75, 23);
			this.nextButton.TabIndex = 11;
			this.nextButton.Text = "Next >>";
			this.nextButton.UseVisualStyleBackColor = true;
			this.nextButton.Click += new EventHandler(this.nextButton_Click);
			// 
			// backButton
			// 
			this.backButton.Location = new Point(237, 305);
			this.backButton.Name = "backButton";
			this.backButton.Size = new Size(75, 23);
			this.backButton.TabIndex = 12;
			this.backButton.Text = "<< Back";
			this.backButton.UseVisualStyleBackColor = true;
			this.backButton.Click += new EventHandler(this.backButton_Click);
			// 
			// propertiesPage
			// 
			this.propertiesPage.ActiveColor = SystemColors.ActiveCaption;
			this.propertiesPage.Controls.Add(this.finishAddressTextBox);
			this.propertiesPage.Controls.Add(this.label3);
			this.propertiesPage.Controls.Add(this.startAddressTextBox);
			this.propertiesPage.Controls.Add(this.label2);
			this.propertiesPage.Controls.Add(this.fromNetworkNeigbourhoodRadioButton);
			this.propertiesPage.Controls.Add(this.scanNetworkRadioButton);
			this.propertiesPage.Dock = DockStyle.Fill;
			this.propertiesPage.DrawBorder = false;
			this.propertiesPage.Location = new Point(0, 18);
			this.propertiesPage.Name = "propertiesPage";
			this.propertiesPage.Padding = new Padding(2);
			this.propertiesPage.Size = new Size(504, 212);
			this.propertiesPage.TabIndex = 1;
			this.propertiesPage.Title = "Properties";
			// 
			// finishAddressTextBox
			// 
			this.finishAddressTextBox.Location = new Point(362, 76);
			this.finishAddressTextBox.Name = "finishAddressTextBox";
			this.finishAddressTextBox.Size = new Size(120, 20);
			this.finishAddressTextBox.TabIndex = 11;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(274, 79);
			this.label3.Name = "label3";
			this.label3.Size = new Size(82, 13);
			this.label3.TabIndex = 10;
			this.label3.Text = "Finish IP addres";
			// 
			// startAddressTextBox
			// 
			this.startAddressTextBox.Location = new Point(128, 76);
			this.startAddressTextBox.Name = "startAddressTextBox";
			this.startAddressTextBox.Size = new Size(120, 20);
			this.startAddressTextBox.TabIndex = 9;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(45, 79);
			this.label2.Name = "label2";
			this.label2.Size = new Size(77, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "Start IP addres";
			// 
			// fromNetworkNeigbourhoodRadioButton
			// 
			this.fromNetworkNeigbourhoodRadioButton.AutoSize = true;
			this.fromNetworkNeigbourhoodRadioButton.Checked = true;
			this.fromNetworkNeigbourhoodRadioButton.Location = new Point(16, 18);
			this.fromNetworkNeigbourhoodRadioButton.Name = "fromNetworkNeigbourhoodRadioButton";
			this.fromNetworkNeigbourhoodRadioButton.Size = new Size(232, 17);
			this.fromNetworkNeigbourhoodRadioButton.TabIndex = 7;
			this.fromNetworkNeigbourhoodRadioButton.TabStop = true;
			this.fromNetworkNeigbourhoodRadioButton.Text = "Get computers from network neighbourhood";
			this.fromNetworkNeigbourhoodRadioButton.UseVisualStyleBackColor = true;
			// 
			// scanNetworkRadioButton
			// 
			this.scanNetworkRadioButton.AutoSize = true;
			this.scanNetworkRadioButton.Location = new Point(16, 53);
			this.scanNetworkRadioButton.Name = "scanNetworkRadioButton";
			this.scanNetworkRadioButton.Size = new Size(161, 17);
			this.scanNetworkRadioButton.TabIndex = 6;
			this.scanNetworkRadioButton.Text = "Scan network address range";
			this.scanNetworkRadioButton.UseVisualStyleBackColor = true;
			this.scanNetworkRadioButton.Click += new EventHandler(this.scanNetworkRadioButton_Click);
			// 
			// searchingPage
			// 
			this.searchingPage.ActiveColor = SystemColors.ActiveCaption;
			this.searchingPage.Controls.Add(this.progressBar);
			this.searchingPage.Controls.Add(this.currItemLabel);
			this.searchingPage.Controls.Add(this.label4);
			this.searchingPage.Dock = DockStyle.Fill;
			this.searchingPage.DrawBorder = false;
			this.searchingPage.Location = new Point(0, 18);
			this.searchingPage.Name = "searchingPage";
			this.searchingPage.Padding = new Padding(2);
			this.searchingPage.Size = new Size(504, 212);
			this.searchingPage.TabIndex = 2;
			this.searchingPage.Title = "Searching";
			// 
			// progressBar
			// 
			this.progressBar.Location = new Point(12, 18);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(479, 23);
			this.progressBar.TabIndex = 2;
			// 
			// currItemLabel
			// 
			this.currItemLabel.AutoSize = true;
			this.currItemLabel.Location = new Point(81, 53);
			this.currItemLabel.Name = "currItemLabel";
			this.currItemLabel.Size = new Size(27, 13);
			this.currItemLabel.TabIndex = 1;
			this.currItemLabel.Text = "Item";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new Point(12, 53);
			this.label4.Name = "label4";
			this.label4.Size = new Size(63, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Current item";
			// 
			// pageManager
			// 
			this.pageManager.ActiveColor = SystemColors.ActiveCaption;
			this.pageManager.AllowPageClosing = false;
			this.pageManager.Controls.Add(this.finishPage);
			this.pageManager.Controls.Add(this.searchingPage);
			this.pageManager.Controls.Add(this.propertiesPage);
			this.pageManager.Dock = DockStyle.Top;
			this.pageManager.DrawBorder = false;
			this.pageManager.Location = new Point(0, 60);
			this.pageManager.Name = "pageManager";
			this.pageManager.Pages.AddRange(new Page[] {
				this.propertiesPage,
				this.searchingPage,
				this.finishPage});
			this.pageManager.SelectedPage = 2;
			this.pageManager.SelectedPageName = "finishPage";
			this.pageManager.ShowTabs = true;
			this.pageManager.Size = new Size(504, 230);
			this.pageManager.TabIndex = 10;
			this.pageManager.TabPosition = TabPositionKind.Top;
			this.pageManager.TabsPanelSize = new Size(504, 18);
			// 
			// finishPage
			// 
			this.finishPage.ActiveColor = SystemColors.ActiveCaption;
			this.finishPage.Controls.Add(this.clearButton);
			this.finishPage.Controls.Add(this.deleteItemButton);
			this.finishPage.Controls.Add(this.foundedListView);
			this.finishPage.Controls.Add(this.label5);
			this.finishPage.Dock = DockStyle.Fill;
			this.finishPage.DrawBorder = false;
			this.finishPage.Location = new Point(0, 18);
			this.finishPage.Name = "finishPage";
			this.finishPage.Padding = new Padding(2);
			this.finishPage.Size = new Size(504, 212);
			this.finishPage.TabIndex = 3;
			this.finishPage.Title = "Finishing";
			// 
			// deleteItemButton
			// 
			this.deleteItemButton.Location = new Point(12, 184);
			this.deleteItemButton.Name = "deleteItemButton";
			this.deleteItemButton.Size = new Size(75, 23);
			this.deleteItemButton.TabIndex = 7;
			this.deleteItemButton.Text = "Delete";
			this.deleteItemButton.UseVisualStyleBackColor = true;
			this.deleteItemButton.Click += new EventHandler(this.deleteItemButton_Click);
			// 
			// foundedListView
			// 
			this.foundedListView.Columns.AddRange(new ColumnHeader[] {
				this.ipAddressColumnHeader,
				this.nameColumnHeader,
				this.kindColumnHeader});
			this.foundedListView.FullRowSelect = true;
			this.foundedListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.foundedListView.Location = new Point(12, 33);
			this.foundedListView.Name = "foundedListView";
			this.foundedListView.Size = new Size(479, 145);
			this.foundedListView.TabIndex = 6;
			this.foundedListView.UseCompatibleStateImageBehavior = false;
			this.foundedListView.View = View.Details;
			this.foundedListView.VirtualMode = true;
			this.foundedListView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.foundedListView_RetrieveVirtualItem);
			// 
			// ipAddressColumnHeader
			// 
			this.ipAddressColumnHeader.Text = "IP Address";
			this.ipAddressColumnHeader.Width = 148;
			// 
			// nameColumnHeader
			// 
			this.nameColumnHeader.Text = "Name";
			this.nameColumnHeader.Width = 137;
			// 
			// kindColumnHeader
			// 
			this.kindColumnHeader.Text = "Item kind";
			this.kindColumnHeader.Width = 158;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(12, 17);
			this.label5.Name = "label5";
			this.label5.Size = new Size(76, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Founded items";
			// 
			// clearButton
			// 
			this.clearButton.Location = new Point(93, 184);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new Size(75, 23);
			this.clearButton.TabIndex = 8;
			this.clearButton.Text = "Clear";
			this.clearButton.UseVisualStyleBackColor = true;
			this.clearButton.Click += new EventHandler(this.clearButton_Click);
			// 
			// ScanNetworkWizardForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(504, 334);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.pageManager);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.bevel1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ScanNetworkWizardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Network hosts scanner";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.propertiesPage.ResumeLayout(false);
			this.propertiesPage.PerformLayout();
			this.searchingPage.ResumeLayout(false);
			this.searchingPage.PerformLayout();
			this.pageManager.ResumeLayout(false);
			this.finishPage.ResumeLayout(false);
			this.finishPage.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}

	#region NetworkTesterEventArgs

	/// <summary>
	/// Carries a single NetworkTester, given to the constructor and readable or replaceable through
	/// Tester.
	/// </summary>
	public class NetworkTesterEventArgs
	{
		public NetworkTesterEventArgs(NetworkTester tester)
		{
			Tester = tester;
		}

		public NetworkTester Tester { get;  set; }
	}

	#endregion
}
