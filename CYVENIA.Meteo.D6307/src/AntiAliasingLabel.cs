/*
 * Shows numeric readings in a Label whose text is drawn anti-aliased. Missing values show as
 * "----" and the colour goes back to the default, and the Storm setter switches between the
 * default and the storm colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;

namespace CYVENIA.Meteo
{
    class AntiAliasingLabel : Label
    {
        private IContainer components;

        private Color DefaultColor = Color.MidnightBlue;
        private Color StormColor = Color.FromArgb(245, 10, 0);

        protected override void OnPaint(PaintEventArgs e)
        {
            // The hint is set on each paint, before the base Label draws the text with this
            // Graphics.
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            base.OnPaint(e);
        }

        public void SetValue(Nullable<Int32> value)
        {
            if (value.HasValue)
            {
                // A present value leaves ForeColor unchanged, so a storm colour set earlier stays
                // until Storm is assigned again.
                this.Text = value.ToString();
            }
            else
            {
                // A null reading also clears any storm colour, so "----" is never shown in red.
                this.ForeColor = DefaultColor;
                this.Text = "----";
            }
        }

        public void SetValue(Nullable<Double> value)
        {
            if (value.HasValue)
            {
                // Invariant culture keeps '.' as the decimal separator on every locale, so 2.5
                // shows as "2.5".
                this.Text = ((Double)value).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                this.ForeColor = DefaultColor;
                this.Text = "----";
            }
        }

        public void SetValue(Nullable<Double> value, String format)
        {
            if (value.HasValue)
            {
                // The format string applies under invariant culture, so "F1" turns 3.14159 into
                // "3.1".
                this.Text = ((Double)value).ToString(format, CultureInfo.InvariantCulture);
            }
            else
            {
                this.ForeColor = DefaultColor;
                this.Text = "----";
            }
        }

        public bool Storm
        {
            set
            {
                // ForeColor stays as set here until a null SetValue or another Storm assignment
                // changes it.
                this.ForeColor = value ? StormColor : DefaultColor;
            }
        }
    
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose(true), not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
