/*
 * Turns an IPv4 address and port into a code that can be shared, and back again, in two forms: a
 * 15-digit decimal string and a shorter Base32 string. Both forms XOR every byte with the same
 * constant through Whip. Because XOR with a fixed value undoes itself, the parse methods call Whip
 * again to get the original bytes back.
 */
using System;
using System.Net;

namespace Common.Network.Simplification
{
	/// <summary>
	/// Class to simplify IP/Port entry. Allows the saving of IP and port into a single number.
	/// </summary>
	public class ConnectNumber
	{
		public static String Create(IPAddress address, UInt16 port)
		{
			String result = null;

			Byte[] addressbytes = address.GetAddressBytes();
			Byte[] portbytes = BitConverter.GetBytes(port);

			Whip(ref addressbytes);
			Whip(ref portbytes);

			// The scrambled address bytes are read as a UInt32 and padded to 10 digits, the width
			// of the largest UInt32, and the port is padded to 5 digits. For example, 12345
			// becomes 0000012345, so the string always splits at position 10.
			result = BitConverter.ToUInt32(addressbytes, 0).ToString().PadLeft(10, '0');
			result += BitConverter.ToUInt16(portbytes, 0).ToString().PadLeft(5, '0');

			return result;
		}

		public static String CreateShort(IPAddress address, UInt16 port)
		{
			String result = null;

			Byte[] addressbytes = address.GetAddressBytes();
			Byte[] portbytes = BitConverter.GetBytes(port);

			// Holds the address bytes followed by the two port bytes. For an IPv4 address that is
			// 6 bytes, the length TryParseShort requires.
			Byte[] buffer = new Byte[addressbytes.Length + portbytes.Length];
			
			Buffer.BlockCopy(addressbytes, 0, buffer, 0, addressbytes.Length);
			Buffer.BlockCopy(portbytes, 0, buffer, addressbytes.Length, portbytes.Length);

			Whip(ref buffer);

			result = Helpers.Base32.ToBase32String(buffer);

			return result;
		}

		private static void Whip(ref byte[] bytes)
		{
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = (byte)(bytes[i] ^ 0XD3);
			}
		}

		public static Boolean TryParse(String connectNumber, ref IPAddress address, ref UInt16 port)
		{
			Boolean result = true;
			try
			{
				// Substring throws on strings shorter than 15 characters, and the catch turns that
				// into a false result.
				String ipaddress = connectNumber.Substring(0, 10).TrimStart('0');
				String portnumber = connectNumber.Substring(10, 5).TrimStart('0');

				UInt32 ipuint = 0;
				UInt16 portint = 0;

				// A part that is all zeros is empty after trimming and stands for 0.
				if ((ipaddress.Length > 0 && !UInt32.TryParse(ipaddress, out ipuint)) ||
					(portnumber.Length > 0 && !UInt16.TryParse(portnumber, out portint)))
				{
					return false;
				}

				Byte[] addressbytes = BitConverter.GetBytes(ipuint);
				Byte[] portbytes = BitConverter.GetBytes(portint);

				Whip(ref addressbytes);
				Whip(ref portbytes);

				address = new IPAddress(addressbytes);
				port = BitConverter.ToUInt16(portbytes, 0);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public static Boolean TryParseShort(String connectNumber, ref IPAddress address, ref UInt16 port)
		{
			Boolean result = true;
			try
			{
				Byte[] buffer = Helpers.Base32.FromBase32String(connectNumber);
				// Any other decoded length is rejected, and address and port are left as they
				// were.
				if (buffer.Length == 6)
				{
					Whip(ref buffer);
					
					Byte[] addressbytes = new Byte[4];
					Byte[] portbytes = new Byte[2];
					Buffer.BlockCopy(buffer, 0, addressbytes, 0, 4);
					Buffer.BlockCopy(buffer, 4, portbytes, 0, 2);
					
					address = new IPAddress(addressbytes);
					port = BitConverter.ToUInt16(portbytes, 0);
				}
				else
				{
					result = false;
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public static bool IsValidShort(string connectNumber)
		{
			IPAddress address = null;
			UInt16 port = 0;

			if (String.IsNullOrEmpty(connectNumber))
			{
				return false;
			}

			// The code is valid only when parsing succeeds and the port is at least 1024.
			return TryParseShort(connectNumber, ref address, ref port) && (port >= 1024 && port <= UInt16.MaxValue);
		}
	}
}
