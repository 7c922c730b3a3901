/*
 * An argument exception for a packet that does not come from the expected device. It can carry a
 * numeric device type, which is appended to the message in hex and saved through serialization as
 * a hex string.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace CYVENIA.Meteo.Service
{
	[Serializable]
	public sealed class ArgumentOtherDeviceException : ArgumentException, ISerializable
	{
		private int m_device_type = 0;

		public int DeviceType
		{
			get { return m_device_type; }
		}

		public override string Message
		{
			get
			{
				// Zero means no type was given, so the plain message is returned unchanged. For
				// example, type 10 gives the suffix " (Device Type = 0x0A)" followed by a newline.
				if (m_device_type == 0)
					return base.Message;

				StringBuilder sb = new StringBuilder(base.Message);
				sb.AppendFormat(" (Device Type = {0}){1}", "0x" + m_device_type.ToString("X2"), Environment.NewLine);
				return sb.ToString();
			}
		}

		public ArgumentOtherDeviceException() : base("The packet is not appropriate.")
		{
		}

		public ArgumentOtherDeviceException(string message) : base(message)
		{
		}

		public ArgumentOtherDeviceException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ArgumentOtherDeviceException(string message, int type) : this(message)
		{
			this.m_device_type = type;
		}

		public ArgumentOtherDeviceException(string message, int type, Exception innerException) : this(message, innerException)
		{
			this.m_device_type = type;
		}

		private ArgumentOtherDeviceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// GetObjectData stores the type as hex text, so it must be parsed with HexNumber
			// rather than as a decimal number.
			this.m_device_type = Int32.Parse(info.GetString("DeviceType"), NumberStyles.HexNumber);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

            info.AddValue("DeviceType", m_device_type.ToString("X2"));
		}
	}
}
