/*
 * A WinForms label that draws its text anti-aliased and shows optional numeric readings. A missing
 * value is shown as "----" in the default color, while the write-only Storm property switches the
 * text between the storm color and the default color.
 */
using System.ComponentModel;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;


namespace CYVENIA.Meteo
{
    class AntiAliasingLabel:Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            // The hint is set before base.OnPaint so that the base label draws its text with
            // anti-aliasing and grid fitting.
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            base.OnPaint(e);
        }

        Color DefaultColor=Color.MidnightBlue;
        Color StormColor = Color.FromArgb(0xF5,0x0A,0x00);

        public void SetValue(int? value)
        {
            
            // A non-null value changes only the text, so the color set earlier by Storm or by a
            // null value stays in place.
            if (value != null)
                this.Text = value.ToString();
            else
            {
                this.ForeColor = DefaultColor;
                this.Text = "----";
            }
            
        }
        public void SetValue(double? value)
        {

            // Invariant culture keeps a period as the decimal separator on any locale, so 3.5 is
            // shown as "3.5".
            if (value != null)
                this.Text = value.Value.ToString( CultureInfo.InvariantCulture );
            else
            {
                this.ForeColor = DefaultColor;
                this.Text = "----";
            }
            
        }
        public void SetValue(double? value, string format)
        {

            // The format string is applied in invariant culture, so "F1" turns 12.345 into "12.3".
            if (value != null)
                this.Text = value.Value.ToString(format, CultureInfo.InvariantCulture);
            else
            {
                this.ForeColor = DefaultColor;
                this.Text = "----";
            }

        }
        
        public bool Storm
        {
            // True shows the storm color and false restores the default color. A later null
            // SetValue also resets the color to the default.
            set { this.ForeColor = value ? this.StormColor : this.DefaultColor; }
        }

        #region Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion
    }
}
