/*
 * Checks FileCryptor end to end on real files in a fresh folder: encryption writes a header and a
 * scrambled body, decryption brings the bytes back, and bad input is refused with one message box.
 * Config is static and shared by every test, so each test sets the switches it relies on, such as
 * deleting the original after a crypt. A Form is passed to each FileCryptor as the window it works
 * in. Refusals are run through TestUtil.WithMessageBoxes, whose return value is checked as the
 * number of boxes shown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace visCrypt.Tests
{
	public class FileCryptorTests
	{
		private const string PASSWORD = "secret crypt password";

		private static byte[] Content(int nLength)
		{
			byte[] ab = new byte[nLength];
			// The fixed seed 7 gives the same bytes on every run, so a failure can be repeated.
			new Random(7).NextBytes(ab);
			return ab;
		}

		[Fact]
		public void EncryptsIntoTheHeaderAndDecryptsBack()
		{
			Config.DeleteOrgFileAfterCrypt = true;
			string sDir = TestUtil.NewFolder();
			// 65,636 bytes: two full 32,768-byte chunks plus a 100-byte tail, so both the
			// full-chunk path and the remainder path are used.
			byte[] abPlain = Content(2 * 32768 + 100);
			File.WriteAllBytes(Path.Combine(sDir, "a.txt"), abPlain);
			Form frm = new Form();

			// encrypt returns the path of the new file, which is the plain name with ".VCY" added.
			// That is why decrypt below is handed "a.txt.VCY".
			string sCrypted = new FileCryptor(PASSWORD, frm, Config.ConfFile, 4711).encrypt(sDir, "a.txt");
			Assert.False(File.Exists(Path.Combine(sDir, "a.txt")));
			byte[] abCrypted = File.ReadAllBytes(sCrypted);
			Assert.Equal("VCY", System.Text.Encoding.ASCII.GetString(abCrypted, 0, 3));
			// The plain length, 65,636, is stored as a 32-bit integer at offset 4, and the key
			// identifier 4711 at offset 8.
			Assert.Equal(abPlain.Length, BitConverter.ToInt32(abCrypted, 4));
			Assert.Equal(4711, BitConverter.ToInt32(abCrypted, 8));
			// 16 header bytes, plus 65,536 for the two full chunks, plus 128 for the 100-byte
			// tail, give 65,680 bytes.
			Assert.Equal(16 + 2 * 32768 + 128, abCrypted.Length);
			Assert.NotEqual(abPlain[0], abCrypted[16]);

			// the key is the password's first 32 characters, what stands past them is cut off
			string sPlain = new FileCryptor(PASSWORD.PadRight(32) + "past the key", frm, Config.ConfFile, 4711).decrypt(sDir, "a.txt.VCY");
			// Equal bytes prove that the longer password, cut to 32 characters, gives the same key
			// as the padded original.
			Assert.Equal(abPlain, File.ReadAllBytes(sPlain));
			Assert.False(File.Exists(sCrypted));
		}

		[Fact]
		public void TheBarDocksAtTheBottomOfTheWindowUnderItsMenu()
		{
			frmMain frm = new frmMain();
			frm.Show();
			FileCryptor xCrypt = new FileCryptor(PASSWORD, frm, Config.ConfFile, 1);
			// Bottom equal to the client height and Width equal to the client width mean the bar
			// spans the full width along the lower edge.
			xCrypt.DockBottom();
			Assert.Equal(frm.ClientSize.Height, xCrypt.Bottom);
			Assert.Equal(frm.ClientSize.Width, xCrypt.Width);
			frm.Close();
		}

		[Fact]
		public void RefusesWhatItMustNotTouch()
		{
			Config.DeleteOrgFileAfterCrypt = true;
			string sDir = TestUtil.NewFolder();
			Form frm = new Form();
			File.WriteAllBytes(Path.Combine(sDir, "b.txt"), Content(500));
			string sCrypted = new FileCryptor(PASSWORD, frm, Config.ConfFile, 1).encrypt(sDir, "b.txt");

			// another key identifier: the code's own check refuses and keeps the file
			string sResult = "x";
			// sResult starts as "x", so the empty result checked next must come from decrypt
			// itself. A leftover default could not pass this check.
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => sResult = new FileCryptor(PASSWORD, frm, Config.ConfFile, 2).decrypt(sDir, "b.txt.VCY")));
			Assert.Equal("", sResult);
			Assert.True(File.Exists(sCrypted));

			// an empty file
			File.WriteAllBytes(Path.Combine(sDir, "empty.txt"), new byte[0]);
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => sResult = new FileCryptor(PASSWORD, frm, Config.ConfFile, 1).encrypt(sDir, "empty.txt")));
			Assert.Equal("", sResult);

			// the settings file, handed as the exclusion
			string sConf = Path.Combine(sDir, "visCrypt.conf");
			File.WriteAllBytes(sConf, Content(50));
			// The exclusion is the full path of the file being encrypted, so the file is refused.
			// The message starts with its name followed by a space.
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => sResult = new FileCryptor(PASSWORD, frm, sDir + "\\visCrypt.conf", 1).encrypt(sDir, "visCrypt.conf")));
			Assert.Equal("", sResult);
			Assert.StartsWith("visCrypt.conf ", TestUtil.LastMessageText);
			Assert.True(File.Exists(sConf));

			// a file past the header's 32-bit size (sparse, so it takes no room)
			string sLarge = Path.Combine(sDir, "large.bin");
			// 3L << 30 is 3,221,225,472 bytes, more than Int32.MaxValue (2,147,483,647), so the
			// size cannot fit the header field at offset 4.
			using (FileStream xStream = File.Create(sLarge)) xStream.SetLength(3L << 30);
			Assert.Equal(1, TestUtil.WithMessageBoxes(() => sResult = new FileCryptor(PASSWORD, frm, Config.ConfFile, 1).encrypt(sDir, "large.bin")));
			Assert.Equal("", sResult);
			Assert.Equal(3L << 30, new FileInfo(sLarge).Length);
			File.Delete(sLarge);
		}
	}
}
