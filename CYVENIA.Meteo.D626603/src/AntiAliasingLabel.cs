/*
 * Label that draws its text with anti-aliased, grid-fitted rendering and shows a single numeric
 * reading. Each SetValue overload writes the number, or four dashes when the reading is null, and
 * a null also returns the colour to midnight blue. The write-only Storm property switches the
 * colour between that blue and red.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CYVENIA.Meteo
{
    internal partial class AntiAliasingLabel : Label
    {
        private Color DefaultColor = Color.MidnightBlue;
        private Color StormColor = Color.FromArgb(245, 10, 0);

        public AntiAliasingLabel()
            : base()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Set before base.OnPaint so that the label's own text drawing uses this hint.
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            base.OnPaint(e);
        }

        public void SetValue(int? value)
        {
            if (value.HasValue)
                Text = value.ToString();
            else
            {
                // A missing reading resets the colour so a stale storm red is not left on the
                // dashes; a present value keeps whatever colour Storm last set.
                ForeColor = DefaultColor; 
                Text = "----";
            }
        }

        public void SetValue(double? value)
        {
            // Invariant culture keeps a point as the decimal separator whatever the system locale,
            // so 2.5 never shows as 2,5.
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
                Text = value.Value.ToString(format, CultureInfo.InvariantCulture);
            else
            {
                ForeColor = DefaultColor;
                Text = "----";
            }
        }

        public bool Storm
        {
            set
            {
                ForeColor = value ? StormColor : DefaultColor;
            }
        }
    }
}
