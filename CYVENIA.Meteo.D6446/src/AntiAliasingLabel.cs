/*
 * A Windows Forms label that draws its text anti-aliased and shows nullable readings. A missing
 * value prints four dashes and restores the default colour, and the write-only Storm setter
 * switches between the default and storm colours.
 */
using System.Drawing;
using System.Windows.Forms;
using ComponentModel=System.ComponentModel;
namespace CYVENIA.Meteo {
	internal class AntiAliasingLabel : Label {
		ComponentModel.IContainer components;
		Color DefaultColor=Color.MidnightBlue;
		Color StormColor=Color.FromArgb(245,10,0);
		protected override void OnPaint(PaintEventArgs e) {
			// The hint is set on every paint before the base class draws, so each repaint is
			// anti-aliased.
			e.Graphics.TextRenderingHint=System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			base.OnPaint(e);
		}
		public void SetValue(int? value) {
			if(value==null) {
				ForeColor=DefaultColor;
				Text="----";
			} else Text=value.ToString();
		}
		/// <summary>
		/// A non-null value leaves ForeColor unchanged, so a colour set through Storm stays until a
		/// null arrives.
		/// </summary>
		public void SetValue(double? value) {
			if(value==null) {
				ForeColor=DefaultColor;
				Text="----";
			} else Text=value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		public void SetValue(double? value,string format) {
			if(value==null) {
				ForeColor=DefaultColor;
				Text="----";
			} else Text=value.Value.ToString(format,System.Globalization.CultureInfo.InvariantCulture);
		}
		public bool Storm { set { ForeColor=value?StormColor:DefaultColor; } }
		protected override void Dispose(bool disposing) {
			if(disposing&&components!=null) components.Dispose();
			base.Dispose(disposing);
		}
		void InitializeComponent() {
			components=new ComponentModel.Container();
		}
	}
}
