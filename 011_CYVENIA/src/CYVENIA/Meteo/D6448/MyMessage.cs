using System;
using System.Windows.Forms;
using System.Drawing;
namespace CYVENIA.Meteo.D6448
{
	public class MyMessage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelVersion = new System.Windows.Forms.Label();

		/// <summary>
		/// The message text fills the whole form. Font charset 204 is the Cyrillic charset, so
		/// Russian text shows correctly.
		/// </summary>
		public MyMessage(string input)
		{
			this.SuspendLayout();

			this.labelVersion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelVersion.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelVersion.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			
			this.labelVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.TabIndex = 0;
			this.labelVersion.Text = input;
			this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			
			this.Controls.Add(this.labelVersion);

			// ResumeLayout(false) adds the label without forcing an immediate layout pass.
			this.ResumeLayout(false);
			
		}
	}
}
