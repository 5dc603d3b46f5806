using System;
using System.Security.Cryptography;

namespace dorlato.TwofishLib {
	/// <summary>
	/// Enum for possible padding modes.
	/// </summary>
	public enum PaddingMode {
		/// <summary>
		/// Inside this namespace, PaddingMode, CipherMode and ICryptoTransform hide the
		/// System.Security.Cryptography types of the same names.
		/// </summary>
		None = 1,
		PKCS7 = 2,
		Zeros = 3
	};

	/// <summary>
	/// Enum for possible cipher modes.
	/// </summary>
	public enum CipherMode {
		CBC = 1,
		ECB = 2,
		OFB = 3,
		CFB = 4,
		CTS = 5
	};

	/// <summary>
	/// ICryptoTransform interface.
	/// </summary>
	public interface ICryptoTransform : IDisposable {
		bool CanReuseTransform { get;}
		bool CanTransformMultipleBlocks { get;}
		int InputBlockSize { get;}
		int OutputBlockSize { get;}

		int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
		}
	}
