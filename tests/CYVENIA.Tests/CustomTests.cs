/*
 * Checks the checksum helpers against fixed expected values for the ASCII digits one to nine,
 * including the offset-and-length overload and CRC08Wrong.
 */
using System.Text;
using Xunit;

namespace CYVENIA.Tests
{
	public class CustomTests
	{
		[Fact]
		public void ChecksumsGiveTheirCheckValues()
		{
			byte[] data = Encoding.ASCII.GetBytes("123456789");
			Assert.Equal(0xA1, Custom.CRC08(data));
			Assert.Equal(0x4B37, Custom.CRC16(data));
			Assert.Equal(Custom.CRC16(data, 3), Custom.CRC16(Encoding.ASCII.GetBytes("0123"), 1, 3));
			Assert.Equal((0x31 + 0x32 + 0x33) & 0xFF, Custom.CRC08Wrong(data, 0, 3));
		}
	}
}
