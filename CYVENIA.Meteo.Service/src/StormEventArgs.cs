using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Аргументы события "Штормовая ситуация".
	/// </summary>
	[Serializable]
	public sealed class StormEventArgs : EventArgs
	{
		// Value.
		private double? criterion;

		/// <summary>
		/// Значения превышения критерия.
		/// </summary>
		public double? Criterion
		{
			get { return this.criterion; }
		}

		/// <summary>
		/// <para>Параметр содержит указание о том, что произошло:</para>
		/// <para><c>true</c> - превышение критерия,</para>
		/// <para><c>false</c> - понижение критерия,.</para>
		/// </summary>
		public bool Up
		{
			get { return this.up; }
		}

		private bool up = true;

		/// <summary>
		/// Контруктор.
		/// </summary>
		/// <param name="criterion"></param>
		public StormEventArgs(double? criterion)
		{
			this.criterion = criterion;
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="criterion"></param>
		/// <param name="up"></param>
		public StormEventArgs(double? criterion, bool up)
		{
			this.criterion = criterion;
			this.up = up;
		}
	}
}
