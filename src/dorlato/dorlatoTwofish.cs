using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace dorlato
{
	/// <summary>
	/// Twofish-256 on single 16-byte blocks under the licence key, for the registration codes.
	/// A code is 32 hex digits, one block. Its plain block is laid out as:
	/// bytes 0-1 Prefix (ASCII), 2-3 Count (little endian), 4 Month, 5 Year after 2000,
	/// 6-7 Version (ASCII), 8-15 PLZ, the product code (ASCII, zero-padded).
	/// </summary>
	public class Twofish
	{
		private static readonly byte[] gabLicenseKey = Encoding.ASCII.GetBytes("dorlato-visCrypt-license-key-v3!");

		private bool gyDecrypt;

		public Twofish(bool yDecrypt)
		{
			gyDecrypt = yDecrypt;
		}

		/// <summary>
		/// A code that is not 32 hex digits gives an empty licence. Valid is left to the caller,
		/// who compares PLZ with the product code.
		/// </summary>
		public dorlatoLicense DecryptLicense(string sRegCode)
		{
			dorlatoLicense xLicense = new dorlatoLicense();
			byte[] abBlock = new byte[16];
			if (sRegCode == null || sRegCode.Length != 32) return xLicense;
			try
			{
				for (int i = 0; i < 16; i++)
				{
					abBlock[i] = Convert.ToByte(sRegCode.Substring(2 * i, 2), 16);
				}
			}
			catch (FormatException)
			{
				return xLicense;
			}

			TwofishEngine xEngine = new TwofishEngine();
			xEngine.Init(!gyDecrypt, new KeyParameter(gabLicenseKey));
			byte[] abPlain = new byte[16];
			xEngine.ProcessBlock(abBlock, 0, abPlain, 0);

			xLicense.Prefix = Encoding.ASCII.GetString(abPlain, 0, 2);
			xLicense.Count = abPlain[2] + (abPlain[3] << 8);
			xLicense.Month = abPlain[4];
			xLicense.Year = 2000 + abPlain[5];
			xLicense.Version = Encoding.ASCII.GetString(abPlain, 6, 2);
			xLicense.PLZ = Encoding.ASCII.GetString(abPlain, 8, 8).TrimEnd('\0');
			xLicense.RegCode = sRegCode;
			return xLicense;
		}
	}
}
