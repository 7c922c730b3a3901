namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Relative humidity in percent.
	/// </summary>
	public class Humidity : Measuring
	{
		private readonly double relative;
		public double Relative { get { return relative; } }
		internal Humidity(double relative) { this.relative = relative; }
	}
}
