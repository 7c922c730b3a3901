namespace CYVENIA.Meteo.Service {
	/// <summary>
	/// Classifies a packet by its origin.
	/// </summary>
	public enum PacketType {
		/// <summary>
		/// Measuring instruments
		/// </summary>
		BASE,

		/// <summary>
		/// Metheoservice for sending from or to otherservice
		/// </summary>
		SERVICE,

		/// <summary>
		/// Undefine
		/// </summary>
		UNDEFINE
	}
}
