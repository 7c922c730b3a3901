using System.Text;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Holds pressure in hectopascals and derives the other units from it.
	/// </summary>
	public class Pressure : Measuring
	{
		private double hectopascal;

		/// <summary>
		/// Давление в гектопаскалях.
		/// </summary>
		public double Hectopascal
		{
			get { return this.hectopascal; }
		}

		/// <summary>
		/// Давление в паскалях.
		/// </summary>
		public double Pascal
		{
			get { return this.hectopascal * 100; }
		}

		/// <summary>
		/// Давление в миллиметрах ртутного столба.
		/// </summary>
		public double mmHg
		{
			// Example: 1013.25 hPa gives about 760.0 mmHg.
			get { return this.hectopascal * 0.75006; }
		}

		internal Pressure(double hectopascal)
		{
			this.hectopascal = hectopascal;
		}

		public override string ToString()
		{
			string str = string.Format("Hectopascal: {0}", Custom.GetString(hectopascal, "f1", 5));
			return str;
		}
	}
}
