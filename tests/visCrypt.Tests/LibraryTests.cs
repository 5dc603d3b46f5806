/*
 * Checks library pieces that need no login: typed config values, loaded language texts, trial and
 * licence checks, and the centred, aspect-keeping rectangle that visCryptUtil.GetDestRect computes
 * for pictures.
 */
using System;
using System.Drawing;
using dorlato;
using Xunit;

namespace visCrypt.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void ConfigValuesSurviveARoundTrip()
		{
			dorlatoConfig xConfig = new dorlatoConfig("visCryptTest");
			DateTime dt = new DateTime(2020, 5, 17, 8, 30, 0);
			xConfig.SetValue("s", "text");
			xConfig.SetValue("n", 42);
			xConfig.SetValue("y", true);
			xConfig.SetValue("dt", dt);
			xConfig.SetValue("pt", new Point(12, -5));
			Assert.Equal("text", xConfig.GetValue("s", ""));
			Assert.Equal(42, xConfig.GetValue("n", 0));
			Assert.True(xConfig.GetValue("y", false));
			Assert.Equal(dt, xConfig.GetValue("dt", DateTime.MinValue));
			Assert.Equal(new Point(12, -5), xConfig.GetValue("pt", Point.Empty));
			// The default passed in chooses the type that is read back. A key never set returns
			// that default.
			Assert.Equal("default", xConfig.GetValue("missing", "default"));
		}

		[Fact]
		public void EnglishTextsLoadAndLocalizeAForm()
		{
			// Texts must be loaded before a form is built, because the form picks up its captions
			// when it is constructed.
			dorlatoLocalization.LoadTextResources(new Config(), "en");
			Assert.Equal("Program closed", dorlatoLocalization.Get("ProgramQuit"));
			frmSelectColor frm = new frmSelectColor();
			Assert.Equal("visCrypt - Colour", frm.Text);
			Assert.Equal("Cancel", TestUtil.Field<System.Windows.Forms.MenuItem>(frm, "miCancel").Text);
		}

		[Fact]
		public void TrialHoldsAndAWrongCodeIsNoLicence()
		{
			Assert.True(dorlatoUtil.ValidTrialVersion("0815"));
			// Asked twice, so the second check still holds after the first.
			Assert.True(dorlatoUtil.ValidTrialVersion("0815"));

			dorlatoLicense xLicense = new Twofish(true).DecryptLicense("0123456789ABCDEF0123456789ABCDEF");
			Assert.Equal("0123456789ABCDEF0123456789ABCDEF", xLicense.RegCode);
			// A hex code of the right length gives back its RegCode, but not the PLZ value
			// "VCRYPT". Arbitrary text gives an empty PLZ.
			Assert.NotEqual("VCRYPT", xLicense.PLZ);
			Assert.Equal("", new Twofish(true).DecryptLicense("not a registration code at all!!").PLZ);
		}

		[Fact]
		public void DestRectKeepsThePictureProportions()
		{
			Rectangle xFrame = new Rectangle(0, 0, 100, 100);
			// A 200 by 100 picture in a 100 by 100 frame is halved to 100 by 50 and centred at y
			// 25. The next line is the same case turned on its side.
			Assert.Equal(new Rectangle(0, 25, 100, 50), visCryptUtil.GetDestRect(xFrame, 200, 100));
			Assert.Equal(new Rectangle(25, 0, 50, 100), visCryptUtil.GetDestRect(xFrame, 100, 200));
			Assert.Equal(xFrame, visCryptUtil.GetDestRect(xFrame, 300, 300));
			// wide frames and pictures, tall frames and pictures
			Assert.Equal(new Rectangle(75, 0, 150, 100), visCryptUtil.GetDestRect(new Rectangle(0, 0, 300, 100), 150, 100));
			// Pictures are scaled up as well. 150 by 100 fits the 100-high frame at scale 1,
			// centred at x 75. 80 by 100 is widened to 100 by 125, and (200 - 125) / 2 = 37.5 is
			// cut to 37.
			Assert.Equal(new Rectangle(0, 37, 100, 125), visCryptUtil.GetDestRect(new Rectangle(0, 0, 100, 200), 80, 100));
		}
	}
}
