using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
namespace CYVENIA.Meteo.D6257
{
    /// <summary>
    /// Label that paints its text anti-aliased and shows "----" when no value is given; Storm
    /// switches the text to a red warning colour.
    /// </summary>
    class AntiAliasingLabel : Label
    {
        /// <summary>
        /// Alpha 0 marks "not yet captured"; the first paint, or the first change of colour
        /// before it, replaces it with the designer ForeColor so later resets restore that colour.
        /// </summary>
        Color defaultColor = Color.FromArgb(0, 0, 0, 0);
        Color DefaultColor { get { return defaultColor.A == 0 ? (defaultColor = ForeColor) : defaultColor; } }
        Color StormColor = Color.FromArgb(245, 10, 0);

        protected override void OnPaint(PaintEventArgs e)
        {
            if (defaultColor.A == 0)
            {
                defaultColor = ForeColor;
            }
            // Must be set before base.OnPaint draws the text, or the hint has no effect on this
            // paint.
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            base.OnPaint(e);
        }

        public void SetValue(int? value)
        {
            if (value != null)
            {
                Text = value.ToString();
            }
            else
            {
                // A missing value also clears any warning colour left by Storm.
                ForeColor = DefaultColor;
                Text = "----";
            }
        }
        public void SetValue(double? value)
        {
            if (value != null)
            {
                // Invariant culture keeps a dot as decimal separator whatever the Windows regional
                // settings are.
                Text = value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                ForeColor = DefaultColor;
                Text = "----";
            }
        }
        public void SetValue(double? value,string format)
        {
            if (value != null)
            {
                Text = value.Value.ToString(format,System.Globalization.CultureInfo.InvariantCulture);
            }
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
                Color color = DefaultColor;
                ForeColor = value ? StormColor : color;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
