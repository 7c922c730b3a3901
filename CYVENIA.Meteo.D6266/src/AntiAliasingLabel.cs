/*
 * A Label that draws its text anti-aliased and shows nullable numbers as invariant-culture text,
 * or as four dashes in the default colour when no value is present. The write-only Storm property
 * switches the text colour between red and the default colour, and the colour stays until Storm is
 * set again or a null value arrives.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing.Text;


namespace CYVENIA.Meteo
{
	internal class AntiAliasingLabel : Label
	{
		private Color DefaultColor = Color.MidnightBlue;
		private Color StormColor = Color.FromArgb(245,10,0);

		protected override void OnPaint(PaintEventArgs e)
		{
			// The hint must be set before base.OnPaint, because the base call draws the text with
			// this Graphics.
			e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			base.OnPaint(e);
		}
		
		/// <summary>
		/// A present value keeps the colour last set through Storm; only null resets it to the
		/// default and shows dashes.
		/// </summary>
		public void SetValue(int? value)
		{
			if (value.HasValue)
				Text = value.ToString();
			else
			{
				ForeColor = DefaultColor;
				Text = "----";
			}
		}
		public void SetValue(double? value)
        {
            if (value.HasValue)
                Text = value.Value.ToString(CultureInfo.InvariantCulture);
            else
            {
                ForeColor = DefaultColor;
                Text = "----";
            }
        }
		public void SetValue(double? value, string format)
		{
			if (value.HasValue)
				Text = value.Value.ToString(format,CultureInfo.InvariantCulture);
			else
			{
				ForeColor = DefaultColor;
				Text = "----";
			}
		}
		public bool Storm
		{
			// This property has no getter, so callers cannot read back the current storm state.
			set		{ ForeColor = value ? StormColor : DefaultColor; }
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}
		
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
