using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;

namespace CYVENIA.Meteo
{
	/// <summary>
	/// Summary description for AntiAliasingLabel.
	/// </summary>
	internal class AntiAliasingLabel : System.Windows.Forms.Label
	{
		/// <summary>
		/// Text stays MidnightBlue until Storm is set; StormColor is used only while Storm is
		/// true.
		/// </summary>
		Color DefaultColor = Color.MidnightBlue;
		Color StormColor = Color.FromArgb(245,10,0);
		private System.ComponentModel.IContainer components;

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			base.OnPaint(e);
		}

		/// <summary>
		/// A non-null value changes only Text and keeps the current ForeColor, so the storm colour
		/// stays. Null shows "----" and resets the colour to the default.
		/// </summary>
		public void SetValue(int? value)
		{
			if (value != null)
			{
				this.Text = value.ToString();
			}
			else
			{
				this.ForeColor = this.DefaultColor;
				this.Text = "----";
			}
		}

		/// <summary>
		/// Invariant culture always gives a '.' decimal separator, whatever the regional settings
		/// of the station.
		/// </summary>
		public void SetValue(double? value)
		{
			if (value != null)
			{
				this.Text = ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				this.ForeColor = this.DefaultColor;
				this.Text = "----";
			}
		}

		public void SetValue(double? value, string format)
		{
			if (value != null)
			{
				this.Text = ((double)value).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				this.ForeColor = this.DefaultColor;
				this.Text = "----";
			}
		}

		/// <summary>
		/// Write-only: it picks the text colour and does not touch Text, so it can be set before or
		/// after SetValue.
		/// </summary>
		public bool Storm
		{
			set
			{
				this.ForeColor = value ? StormColor : DefaultColor;
			}
		}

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
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
