/*
 * Shows a read-only help window whose rich text box fills the form; InitializeComponent hooks the
 * Load handler, so the manual is put into the box only when the form first loads, not in the
 * constructor.
 */
namespace CYVENIA.Chart
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;
    using CYVENIA.Chart.Properties;

    public class HelpForm : Form 
    {
        public HelpForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the manual from the Help resource bytes each time the form opens; LoadFile in
        /// RichText mode expects RTF and throws on non-RTF data.
        /// </summary>
        private void HelpForm_Load(object sender, EventArgs e)
        {
            var ms = new MemoryStream(Resources.Help);
            richTextBox1.LoadFile(ms, RichTextBoxStreamType.RichText);
        }

        protected override void Dispose(bool disposing)
        {
            // No shown code assigns components, so it stays null; richTextBox1 is disposed by
            // base.Dispose through the Controls collection.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.RichTextBox richTextBox1;

        private void InitializeComponent()
        {
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ShowSelectionMargin = true;
            this.richTextBox1.Size = new System.Drawing.Size(784, 562);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.richTextBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HelpForm";
            this.Text = "Справка";
            this.Load += new System.EventHandler(this.HelpForm_Load);
            this.ResumeLayout(false);
        }
    }
}
