/*
 * Edit dialog for an EmailMessageProcessor, built on MessageProcessorForm. It adds a subject box
 * and a multiline message box to the alive and dead pages, plus an Addresses page with from and to
 * boxes. LoadData and SaveChanges call the base first, for the name and hook flags, then copy the
 * six text fields between the boxes and the processor.
 */
using System;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    class EmailMessageProcessorForm : MessageProcessorForm
    {
        private TextBox aliveSubjectTextBox;
        private TextBox aliveMessageTextBox;
        private TextBox deadSubjectTextBox;
        private TextBox deadMessageTextBox;
        /// <summary>
        /// The page is created during field initialization but joins tabControl only in
        /// InitChildrenControls, which puts it after the base form's alive and dead pages.
        /// </summary>
        private TabPage addressTabPage = new TabPage("Addresses");
        private TextBox fromEmailTextBox;
        private TextBox toEmailTextBox;
        private System.ComponentModel.IContainer components = null;

        public EmailMessageProcessorForm(EmailMessageProcessor processor)
        {
            InitializeComponent();
            // Processor has to be set before LoadData, since the base LoadData reads its Name and
            // HookMessages. InitChildrenControls has to run first as well, because LoadData writes
            // into the boxes it creates.
            this.Processor = processor;
            InitChildrenControls();
            this.LoadData();
            this.Text = "E-mail message processor";
        }

        private void InitChildrenControls()
        {
            // Top 61 keeps the box below the base check box at y 20. The multiline message box at
            // 87 is 60 pixels high, so it spans 87 to 147.
            aliveSubjectTextBox = AddTextBox(aliveTabPage, "Subject", 61, false);
            aliveMessageTextBox = AddTextBox(aliveTabPage, "Message", 87, true);
            deadSubjectTextBox = AddTextBox(deadTabPage, "Subject", 61, false);
            deadMessageTextBox = AddTextBox(deadTabPage, "Message", 87, true);
            // The addresses serve both messages, so they have a page of their own.
            tabControl.TabPages.Add(addressTabPage);
            // The Addresses page has no check box, so its boxes start higher, at 20 and 46.
            fromEmailTextBox = AddTextBox(addressTabPage, "From", 20, false);
            toEmailTextBox = AddTextBox(addressTabPage, "To", 46, false);
        }

        public override void SaveChanges()
        {
            base.SaveChanges();
            // The cast throws InvalidCastException if Processor has been set to another kind of
            // processor.
            EmailMessageProcessor processor = (EmailMessageProcessor)this.Processor;
            processor.AliveMessageSubject = aliveSubjectTextBox.Text;
            processor.AliveMessage = aliveMessageTextBox.Text;
            processor.DeadMessageSubject = deadSubjectTextBox.Text;
            processor.DeadMessage = deadMessageTextBox.Text;
            processor.FromEmail = fromEmailTextBox.Text;
            processor.ToEmail = toEmailTextBox.Text;
        }

        public override void LoadData()
        {
            base.LoadData();
            EmailMessageProcessor processor = (EmailMessageProcessor)this.Processor;
            aliveSubjectTextBox.Text = processor.AliveMessageSubject;
            aliveMessageTextBox.Text = processor.AliveMessage;
            deadSubjectTextBox.Text = processor.DeadMessageSubject;
            deadMessageTextBox.Text = processor.DeadMessage;
            fromEmailTextBox.Text = processor.FromEmail;
            toEmailTextBox.Text = processor.ToEmail;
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

        /// <summary>
        /// Only the size and name are set here. The shared controls already exist, because the base
        /// constructor runs before this constructor's body.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EmailMessageProcessorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 270);
            this.Name = "EmailMessageProcessorForm";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
