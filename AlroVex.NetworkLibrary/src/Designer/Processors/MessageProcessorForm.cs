/*
 * Base edit dialog for message processors. It builds a name box, a tab control with a Host alive
 * page and a Host dead page, each holding a check box, and OK and Cancel buttons. LoadData maps
 * Processor.HookMessages onto the two check boxes and SaveChanges maps them back. Derived forms
 * override both methods, call the base, and place their own fields with AddTextBox. Processor must
 * be set before either method runs. OK saves and closes, while Cancel closes without writing
 * anything to Processor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    /// <summary>
    /// Base of the processors' edit dialogs: the name, and an alive and a dead page, each with the
    /// check box that hooks its message. Derived forms add their controls from y = 61 down on the
    /// pages and extend LoadData and SaveChanges.
    /// </summary>
    public class MessageProcessorForm : Form
    {
        protected TabControl tabControl;
        protected TabPage aliveTabPage;
        protected TabPage deadTabPage;
        private Label nameLabel;
        private TextBox nameTextBox;
        private CheckBox aliveCheckBox;
        private CheckBox deadCheckBox;
        private Button okButton;
        private Button cancelButton;

        public MessageProcessorForm()
        {
            InitializeComponent();
        }

        public MessageProcessor Processor { get; set; }

        public virtual void LoadData()
        {
            nameTextBox.Text = Processor.Name;
            // All checks both boxes, HostAppear only the alive box and HostDisappear only the dead
            // box. Any other value leaves both unchecked and is saved back as None.
            aliveCheckBox.Checked = Processor.HookMessages == ProcessMessages.HostAppear || Processor.HookMessages == ProcessMessages.All;
            deadCheckBox.Checked = Processor.HookMessages == ProcessMessages.HostDisappear || Processor.HookMessages == ProcessMessages.All;
        }

        public virtual void SaveChanges()
        {
            Processor.Name = nameTextBox.Text;
            // Both checked gives All, only alive gives HostAppear, only dead gives HostDisappear,
            // and neither gives None.
            if (aliveCheckBox.Checked && deadCheckBox.Checked)
                Processor.HookMessages = ProcessMessages.All;
            else if (aliveCheckBox.Checked)
                Processor.HookMessages = ProcessMessages.HostAppear;
            else if (deadCheckBox.Checked)
                Processor.HookMessages = ProcessMessages.HostDisappear;
            else
                Processor.HookMessages = ProcessMessages.None;
        }

        /// <summary>
        /// Adds a captioned text box for one of the derived form's fields to a page.
        /// </summary>
        protected TextBox AddTextBox(TabPage page, string caption, int top, bool multiline)
        {
            // The label sits 3 pixels lower than the box so the caption lines up with the text,
            // for example 64 for a box at 61.
            Label label = new Label();
            label.Left = 12;
            label.Top = top + 3;
            label.Text = caption;
            label.AutoSize = true;
            page.Controls.Add(label);

            TextBox textBox = new TextBox();
            // The box runs from x 99 to 324, inside the 328-pixel-wide tab control. A multiline
            // box is 60 high, and other boxes keep their default height.
            textBox.Left = 99;
            textBox.Top = top;
            textBox.Width = 225;
            textBox.Multiline = multiline;
            if (multiline)
                textBox.Height = 60;
            page.Controls.Add(textBox);
            return textBox;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // SaveChanges is virtual, so this call reaches the derived form's override, which
            // copies its own fields after the base ones.
            SaveChanges();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.tabControl = new TabControl();
            this.aliveTabPage = new TabPage();
            this.aliveCheckBox = new CheckBox();
            this.deadTabPage = new TabPage();
            this.deadCheckBox = new CheckBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.tabControl.SuspendLayout();
            this.aliveTabPage.SuspendLayout();
            this.deadTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Text = "Name";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(99, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(241, 20);
            this.nameTextBox.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl.Controls.Add(this.aliveTabPage);
            this.tabControl.Controls.Add(this.deadTabPage);
            this.tabControl.Location = new Point(12, 40);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new Size(328, 190);
            this.tabControl.TabIndex = 1;
            // 
            // aliveTabPage
            // 
            this.aliveTabPage.Controls.Add(this.aliveCheckBox);
            this.aliveTabPage.Name = "aliveTabPage";
            this.aliveTabPage.Text = "Host alive";
            // 
            // aliveCheckBox
            // 
            this.aliveCheckBox.AutoSize = true;
            this.aliveCheckBox.Location = new Point(12, 20);
            this.aliveCheckBox.Name = "aliveCheckBox";
            this.aliveCheckBox.Text = "Process the message when the host gets alive";
            // 
            // deadTabPage
            // 
            this.deadTabPage.Controls.Add(this.deadCheckBox);
            this.deadTabPage.Name = "deadTabPage";
            this.deadTabPage.Text = "Host dead";
            // 
            // deadCheckBox
            // 
            this.deadCheckBox.AutoSize = true;
            this.deadCheckBox.Location = new Point(12, 20);
            this.deadCheckBox.Name = "deadCheckBox";
            this.deadCheckBox.Text = "Process the message when the host gets down";
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new Point(184, 238);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(265, 238);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // MessageProcessorForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(352, 270);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageProcessorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Message processor";
            this.aliveTabPage.ResumeLayout(false);
            this.aliveTabPage.PerformLayout();
            this.deadTabPage.ResumeLayout(false);
            this.deadTabPage.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
