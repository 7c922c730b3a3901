/*
 * Wind measurement stored as a speed in metres per second and a direction held both in radians and
 * as a unit Vector, with degrees and knots derived on read. Static helpers average two winds, take
 * their difference or pick the faster one, working on directions in degrees.
 */
using System;

namespace CYVENIA.Meteo.Service {
	public class Wind : Measuring {
		Vector direction;
		double metres_per_second;
		double radians;

		internal Vector Vector { get { return direction; } }
		public double Direction {  get { return (radians * 180 / Math.PI); } }
		public double Speed { get { return metres_per_second; } }
		public double Knots { get { return 1.945 * metres_per_second; } }

		internal Wind(double direction, double speed) {
			// Degrees become radians wrapped below 2π by %, but a negative angle stays negative.
			this.radians = (direction * Math.PI / 180) % (2 * Math.PI);
			this.direction = new Vector(Math.Cos(radians), Math.Sin(radians));
			this.metres_per_second = speed;
		}

		internal Wind(Vector direction, double speed) {
			this.direction = direction;
			this.metres_per_second = speed;
			this.radians = Math.Atan2(direction.Y, direction.X);
			// Atan2 gives a value from -π to π, and adding 2π to negatives keeps Direction within
			// 0..360.
			this.radians = radians < 0 ? radians += 2 * Math.PI : radians;
		}

		public override string ToString() { return String.Format("Speed: {0}, Angle: {1}", Custom.GetString(Speed, "f1", 4), Custom.GetString(Direction, "f1", 5)); }

		/// <summary>
		/// When the angles are more than 180 apart, 360 is added before halving so the mean crosses
		/// north, so 350 and 10 give 0.
		/// </summary>
		public static double Average(double a, double b) { return ((Math.Abs(a - b) > 180) ? (a + b + 360) : (a + b)) / 2 % 360; }
		public static Wind Average(Wind a, Wind b) {
			if (a == null) throw new ArgumentNullException("Wind A");
			if (b == null) throw new ArgumentNullException("Wind B");

			double direction = Average(a.Direction, b.Direction);
			double speed = 0.5 * (a.Speed + b.Speed);
			return new Wind(direction, speed);
		}

		public static double Difference(double a, double b) {
			double difference = b - a;

			// Brings b minus a into -180..180, so a of 10 and b of 350 give -20.
			if (difference > 180) { difference -= 360; }
			if (difference < -180) { difference += 360; }

			return difference;
		}

		public static Wind Difference(Wind a, Wind b) {
			if (a == null) throw new ArgumentNullException("Wind A");
			if (b == null) throw new ArgumentNullException("Wind B");

			double direction = Difference(a.Direction, b.Direction);
			double speed = Math.Abs(b.Speed - a.Speed);

			return new Wind(direction, speed);
		}


		public static Wind Max(Wind a, Wind b) {
			if (a == null) throw new ArgumentNullException("Wind A");
			if (b == null) throw new ArgumentNullException("Wind B");

			return a.Speed > b.Speed ? a : b;
		}
	}
}
