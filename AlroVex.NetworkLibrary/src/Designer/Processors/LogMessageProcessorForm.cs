/*
 * Edit dialog for a LogMessageProcessor, adding one multiline message box to each of the base
 * form's alive and dead pages. The constructor sets Processor, creates the boxes and then calls
 * LoadData. LoadData and SaveChanges handle the name and hook flags through the base before the
 * two messages.
 */
using System;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    public class LogMessageProcessorForm : MessageProcessorForm
    {
        private TextBox aliveMessageTextBox;
        private TextBox deadMessageTextBox;
        private System.ComponentModel.IContainer components = null;

        public LogMessageProcessorForm(LogMessageProcessor processor)
        {
            InitializeComponent();
            this.Processor = processor;
            InitChildrenControls();
            this.LoadData();
            this.Text = "Windows log message processor";
        }

        private void InitChildrenControls()
        {
            // Top 61 places both boxes below the base check boxes at y 20, and their height of 60
            // ends them at 121.
            aliveMessageTextBox = AddTextBox(aliveTabPage, "Message", 61, true);
            deadMessageTextBox = AddTextBox(deadTabPage, "Message", 61, true);
        }

        public override void SaveChanges()
        {
            // The base writes the name and hook flags first, then the two messages are copied
            // through the cast Processor.
            base.SaveChanges();
            ((LogMessageProcessor)this.Processor).AliveMessage = aliveMessageTextBox.Text;
            ((LogMessageProcessor)this.Processor).DeadMessage = deadMessageTextBox.Text;
        }

        public override void LoadData()
        {
            base.LoadData();
            aliveMessageTextBox.Text = ((LogMessageProcessor)this.Processor).AliveMessage;
            deadMessageTextBox.Text = ((LogMessageProcessor)this.Processor).DeadMessage;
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
            // LogMessageProcessorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 270);
            this.Name = "LogMessageProcessorForm";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
