/*
 * Holds a visibility range and derives from it a rounded value and a runway visual range. The
 * runway range comes from background luminance and light intensity by iterating a log equation.
 */
using System;

namespace CYVENIA.Meteo.Service {
	public class Visibility : Measuring {
		protected double range;

		public double MVR {
			get { return range; }
		}

		public int RoundingIAW824 {
			get {
				int v = Convert.ToInt32(range);

				// Rounds down to a step of 50 below 800, 100 below 5000 and 1000 above, so 1234
				// gives 1200.
				if (v < 800)
					return v - (v % 50);
				else
					if (v < 5000)
						return v - (v % 100);
					else
						return v - (v % 1000);
			}
		}

		public int RVR(double background) {
			return RVR(background, 1000);
		}

		public int RVR(double background, double intensity) {
			if (background < 1) throw new ArgumentOutOfRangeException("Luminance");

			double Lo = Math.Pow(10, 0.887 * Math.Log10(background) - 6.95);
			double I = intensity;
			double ln005 = Math.Log(0.05);
			double MVR = this.MVR;

			double RVR = MVR / ln005 * Math.Log(MVR * MVR * Lo / I);
			// The equation is iterated ten times only when the first estimate exceeds MVR;
			// otherwise MVR itself is returned.
			if (RVR > MVR) {
				for (int i = 0; i < 10; i++) {
					RVR = MVR / ln005 * Math.Log(RVR * RVR * Lo / I);
				}

				return Convert.ToInt32(RVR);
			} else {
				return (int)MVR;
			}
		}

		internal Visibility(double range) { this.range = range; }

		public override string ToString() {
			return string.Format("Visibility: {0}",Custom.GetString((int)range, 5));
		}
	}
}
