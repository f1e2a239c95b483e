/*
 * Edit dialog for an MsnMessageProcessor: a multiline message on each of the base form's alive and
 * dead pages, plus a Recipient page holding the account to send to. The constructor sets
 * Processor, adds the controls and then calls LoadData, in that order, because LoadData reads the
 * processor into the new boxes. LoadData and SaveChanges call the base first for the name and hook
 * flags, then copy the two messages and the account.
 */
using System;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    public class MsnMessageProcessorForm : MessageProcessorForm
    {
        private TextBox aliveMessageTextBox;
        private TextBox deadMessageTextBox;
        /// <summary>
        /// The page is created during field initialization and added to tabControl in
        /// InitChildrenControls, after the alive and dead pages.
        /// </summary>
        private TabPage recipientTabPage = new TabPage("Recipient");
        private TextBox accountToTextBox;
        private System.ComponentModel.IContainer components = null;

        public MsnMessageProcessorForm(MsnMessageProcessor processor)
        {
            InitializeComponent();
            this.Processor = processor;
            InitChildrenControls();
            this.LoadData();
            this.Text = "MSN message processor";
        }

        private void InitChildrenControls()
        {
            aliveMessageTextBox = AddTextBox(aliveTabPage, "Message", 61, true);
            deadMessageTextBox = AddTextBox(deadTabPage, "Message", 61, true);
            // The recipient gets both messages, so it has a page of its own.
            tabControl.TabPages.Add(recipientTabPage);
            // The Recipient page has no check box, so its box starts at 20 rather than 61.
            accountToTextBox = AddTextBox(recipientTabPage, "Send to", 20, false);
        }

        public override void SaveChanges()
        {
            base.SaveChanges();
            // The cast throws InvalidCastException if Processor is not an MsnMessageProcessor.
            MsnMessageProcessor processor = (MsnMessageProcessor)this.Processor;
            processor.AliveMessage = aliveMessageTextBox.Text;
            processor.DeadMessage = deadMessageTextBox.Text;
            processor.MsnAccountTo = accountToTextBox.Text;
        }

        public override void LoadData()
        {
            base.LoadData();
            MsnMessageProcessor processor = (MsnMessageProcessor)this.Processor;
            aliveMessageTextBox.Text = processor.AliveMessage;
            deadMessageTextBox.Text = processor.DeadMessage;
            accountToTextBox.Text = processor.MsnAccountTo;
        }

        #region Windows Form Designer generated code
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
            this.SuspendLayout();
            // 
            // MsnMessageProcessorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 270);
            this.Name = "MsnMessageProcessorForm";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
