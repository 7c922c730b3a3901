/*
 * Shows a string in a label filling the whole form; the presenter's ShowMessage opens it as a
 * modal dialog. The text sits left-aligned and vertically centred.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace CYVENIA.Meteo.D6448
{
	public class MyMessage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelMessage = new System.Windows.Forms.Label();

		public MyMessage(string input)
		{
			// Layout stays suspended while the label is set up and added, then resumes without
			// forcing an immediate layout.
			this.SuspendLayout();

			this.labelMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelMessage.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelMessage.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			
			this.labelMessage.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = input;
			this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			
			this.Controls.Add(this.labelMessage);

			this.ResumeLayout(false);
			
		}
	}
}
