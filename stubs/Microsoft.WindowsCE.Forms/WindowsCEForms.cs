// Stand-in for the Pocket PC platform assembly Microsoft.WindowsCE.Forms: only the members that
// visCrypt calls. This host has no soft input panel and no native message windows.
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// The soft keyboard. There is none here: Enabled only remembers its value, and the panel
	/// takes no room.
	/// </summary>
	public class InputPanel
	{
		private bool gyEnabled;

		public bool Enabled
		{
			get { return gyEnabled; }
			set { gyEnabled = value; }
		}

		public Rectangle Bounds
		{
			get { return Rectangle.Empty; }
		}
	}

	/// <summary>
	/// A window message as the device delivers it.
	/// </summary>
	public struct Message
	{
		public int Msg;
	}

	/// <summary>
	/// A hidden window that receives messages. This host sends none, so WndProc is never called.
	/// </summary>
	public class MessageWindow
	{
		protected virtual void WndProc(ref Message m)
		{
		}
	}
}
