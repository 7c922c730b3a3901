/*
 * Two-component value with addition and division by a number; for example, (a + b) / 2 is the
 * midpoint of a and b.
 */
namespace CYVENIA.Meteo.Service
{
	internal struct Vector
	{
		public double X;
		public double Y;

		public Vector(double x, double y)
		{
			X = x;
			Y = y;
		}

		public static Vector operator +(Vector a, Vector b)
		{
			return new Vector(a.X + b.X, a.Y + b.Y);
		}

		public static Vector operator /(Vector a, double b)
		{
			return new Vector(a.X / b, a.Y / b);
		}
	}
}
