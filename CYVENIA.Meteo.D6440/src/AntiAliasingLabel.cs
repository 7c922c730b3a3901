/*
 * A label that draws its text anti-aliased and shows nullable numbers, with "----" in the default
 * colour when a value is missing. The Storm setter switches the text colour between red and the
 * default.
 */
#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using Timer = System.Windows.Forms.Timer;

#endregion

namespace CYVENIA.Meteo
{
class AntiAliasingLabel :
Label
{
protected override void OnPaint(PaintEventArgs e)
{
// Set before base.OnPaint so the base drawing uses grid-fitted anti-aliasing.
e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
base.OnPaint(e);
}

public void SetValue(int? value)
{
if(value.HasValue)
this.Text = value.ToString();
else
{
// Only a missing value resets the colour; a present value keeps whatever colour Storm last set.
this.ForeColor = DefaultColor;
this.Text = "----";
}
}

public void SetValue(double? value)
{
// Invariant culture keeps a dot as the decimal separator, so 12.5 shows as "12.5" whatever the
// system locale.
if(value.HasValue)
this.Text = value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
else
{
this.ForeColor = DefaultColor;
this.Text = "----";
}
}

public void SetValue(double? value, string format)
{
if(value.HasValue)
this.Text = value.Value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
else
{
this.ForeColor = DefaultColor;
this.Text = "----";
}
}

public bool Storm
{
// Write-only: true selects red, false restores the default colour.
set { this.ForeColor = value ? StormColor : DefaultColor; }
}

protected override void Dispose(bool disposing)
{
if(disposing && components != null)
components.Dispose();

base.Dispose(disposing);
}

private void InitializeComponent()
{
components = new System.ComponentModel.Container();
}

private System.ComponentModel.IContainer components;
private Color DefaultColor = Color.MidnightBlue;
private Color StormColor = Color.FromArgb(245, 10, 0);
}
}
