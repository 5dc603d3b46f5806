using System;
using System.Runtime.InteropServices;
using System.Text;

namespace dorlato
{
	/// <summary>
	/// System facts that the device's coredll reports.
	/// </summary>
	public class dorlatoSystemInfo
	{
		public enum SystemParametersInfoAction : uint
		{
			GetPlatformType = 257
		}

		[DllImport("coredll", EntryPoint = "SystemParametersInfo")]
		public static extern int SystemParametersInfo(SystemParametersInfoAction uiAction, int uiParam, byte[] pvParam, int fWinIni);

		[DllImport("coredll", EntryPoint = "GetDeviceUniqueID")]
		private static extern int GetDeviceUniqueID(byte[] abAppData, int cbAppData, int dwDeviceIDVersion, byte[] abDeviceID, ref uint cbDeviceID);

		/// <summary>
		/// The device id as upper-case hex digits, or "" when the device gives none.
		/// </summary>
		public static string GetDeviceID()
		{
			byte[] abAppData = Encoding.ASCII.GetBytes(dorlatoUtil.ApplicationName);
			byte[] abDeviceID = new byte[20];
			uint nSize = (uint)abDeviceID.Length;
			if (GetDeviceUniqueID(abAppData, abAppData.Length, 1, abDeviceID, ref nSize) != 0) return "";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < nSize; i++)
			{
				sb.Append(abDeviceID[i].ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
