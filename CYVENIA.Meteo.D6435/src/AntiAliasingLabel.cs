using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;

namespace CYVENIA.Meteo
{
    /// <summary>
    /// Label that draws its text anti-aliased and shows "----" for a missing value; storm
    /// highlighting goes through Storm.
    /// </summary>
    class AntiAliasingLabel : Label
    {
        private IContainer components;
        Color DefaultColor = Color.MidnightBlue;
        Color StormColor = Color.FromArgb(245, 10, 00);
        protected override void OnPaint(PaintEventArgs e)
        {
            // Set before base.OnPaint so the base text drawing uses this hint.
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            base.OnPaint(e);
        }

        public void SetValue(int? value)
        {
            // A missing value also drops any storm colour; a present value keeps whatever colour
            // Storm last set.
            if (!value.HasValue) { ForeColor = DefaultColor; Text = "----"; }
            else { Text = value.ToString(); }
        }
        public void SetValue(double? value)
        {
            if (!value.HasValue) { ForeColor = DefaultColor; Text = "----"; }
            else { Text = value.Value.ToString(CultureInfo.InvariantCulture); }
        }
        public void SetValue(double? value, string format)
        {
            if (!value.HasValue) { ForeColor = DefaultColor; Text = "----"; }
            else { Text = value.Value.ToString(format, CultureInfo.InvariantCulture); }
        }
        /// <summary>
        /// Write-only: only recolours the text, so set it after SetValue for a present value.
        /// </summary>
        public bool Storm { set { this.ForeColor = value ? StormColor : DefaultColor; } }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
