/*
 * Static helpers for device packets. It computes two CRCs by bit-by-bit shift loops and also an
 * 8-bit byte sum. It joins byte arrays and drops bytes from the front of one. It parses and
 * formats numbers as ASCII with the invariant culture, orders serial port names by their trailing
 * number, and finds a type by name through reflection. The methods share no state; each shorter
 * overload forwards to the fullest one with index 0 or the whole array.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace CYVENIA
{
	public static class Custom
	{
		// CRC-8/MAXIM: polynomial 0x31 reflected (0x8C), initial value 0.
		public static int CRC08(byte[] data)
		{
			return CRC08(data, data.Length);
		}

		public static int CRC08(byte[] data, int count)
		{
			int crc = 0;
			// Reads count bytes from index 0, so count must not exceed data.Length.
			for (int i = 0; i < count; i++)
			{
				crc ^= data[i];
				// Each bit shifts right, and the reflected polynomial is XORed in only when the
				// bit shifted out was 1.
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8C : crc >> 1;
			}
			return crc;
		}

		// 8-bit sum of count bytes from index.
		public static int CRC08Wrong(byte[] data, int index, int count)
		{
			int sum = 0;
			// The range runs from index to index + count - 1, and all of it must lie inside data.
			for (int i = index; i < index + count; i++)
				sum += data[i];
			// Only the low 8 bits of the sum are kept: bytes 0xFF and 0x02 sum to 0x101 and give
			// 0x01.
			return sum & 0xFF;
		}

		// CRC-16/MODBUS: polynomial 0x8005 reflected (0xA001), initial value 0xFFFF.
		public static int CRC16(byte[] data)
		{
			return CRC16(data, 0, data.Length);
		}

		public static int CRC16(byte[] data, int count)
		{
			return CRC16(data, 0, count);
		}

		public static int CRC16(byte[] data, int index, int count)
		{
			int crc = 0xFFFF;
			// There is no final XOR, and the result always stays within 0..0xFFFF.
			for (int i = index; i < index + count; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
			}
			return crc;
		}

		public static byte[] Concat(params byte[][] arrays)
		{
			int length = 0;
			// Every element must be non-null, because its Length is read here.
			foreach (byte[] a in arrays)
				length += a.Length;
			byte[] result = new byte[length];
			int offset = 0;
			foreach (byte[] a in arrays)
			{
				Array.Copy(a, 0, result, offset, a.Length);
				offset += a.Length;
			}
			return result;
		}

		// Drops the first count bytes.
		public static void Truncate(ref byte[] array, int count)
		{
			// A count equal to the length leaves an empty array, and a larger count gives a
			// negative size, which throws.
			byte[] result = new byte[array.Length - count];
			Array.Copy(array, count, result, 0, result.Length);
			// Only the caller's variable gets the new array; other references still see the old
			// bytes.
			array = result;
		}

		// COM2 before COM10, /dev/ttyS2 before /dev/ttyS10, then by name.
		public static int ComparePortNames(string a, string b)
		{
			// A name with no trailing digits gets -1, so it sorts before numbered names. When the
			// numbers are equal, as for COM3 and /dev/ttyS3, the ordinal comparison of the whole
			// names decides.
			int result = TrailingNumber(a).CompareTo(TrailingNumber(b));
			return result != 0 ? result : string.CompareOrdinal(a, b);
		}

		private static long TrailingNumber(string name)
		{
			int start = name.Length;
			// Walks back from the end over digit characters to find where the trailing number
			// starts.
			while (start > 0 && char.IsDigit(name[start - 1]))
				start--;
			// At most the first 18 trailing digits are parsed so the value fits in a long; a name
			// with 20 trailing digits is compared by its first 18.
			return start < name.Length ? long.Parse(name.Substring(start, Math.Min(18, name.Length - start))) : -1;
		}

		public static int GetInteger(byte[] packet, int index, int count)
		{
			// Spaces are stripped because only a leading sign is allowed: "  -42" parses as -42,
			// while a decimal point throws FormatException.
			return Int32.Parse(Encoding.ASCII.GetString(packet, index, count).Replace(" ", ""), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		public static double GetDouble(byte[] packet, int index, int count)
		{
			return GetDouble(packet, index, count, 0);
		}

		// Text with a '.' is read as written; digits alone carry the implied decimals.
		public static double GetDouble(byte[] packet, int index, int count, int decimals)
		{
			string text = Encoding.ASCII.GetString(packet, index, count).Replace(" ", "");
			double value = Double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			// "1234" with decimals 2 gives 12.34, "12.34" gives 12.34 whatever decimals is, and
			// decimals 0 divides by 1.
			return text.Contains(".") ? value : value / Math.Pow(10, decimals);
		}

		public static string GetString(double value, string format, int width)
		{
			// PadLeft only widens: 3.14159 with "f2" and width 6 gives "  3.14", and longer text
			// is not cut.
			return value.ToString(format, CultureInfo.InvariantCulture).PadLeft(width);
		}

		public static string GetString(int value, int width)
		{
			return value.ToString(CultureInfo.InvariantCulture).PadLeft(width);
		}

		public static void Beep()
		{
			Console.Beep();
		}

		// The type whose Name or FullName is name, from the loaded assemblies and the .dll files
		// in the program's folder.
		public static Type GetType(string name)
		{
			// Already loaded assemblies are searched first, so a loaded type wins over a
			// same-named one in a folder DLL.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = FindType(assembly, name);
				if (type != null)
					return type;
			}
			foreach (Assembly assembly in GetFolderAssemblies())
			{
				Type type = FindType(assembly, name);
				if (type != null)
					return type;
			}
			return null;
		}

		private static Assembly[] GetFolderAssemblies()
		{
			var list = new System.Collections.Generic.List<Assembly>();
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				// Files that fail to load are skipped silently.
				try { list.Add(Assembly.LoadFrom(file)); }
				catch (Exception) { }
			}
			return list.ToArray();
		}

		private static Type FindType(Assembly assembly, string name)
		{
			Type[] types;
			try { types = assembly.GetTypes(); }
			catch (ReflectionTypeLoadException ex) { types = ex.Types; }
			catch (Exception) { return null; }
			// Returns the first match on either the short Name or the FullName, so a short name
			// shared across namespaces gives whichever is met first.
			foreach (Type type in types)
				if (type != null && (type.Name == name || type.FullName == name))
					return type;
			return null;
		}
	}
}
