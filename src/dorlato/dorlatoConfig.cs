using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace dorlato
{
	/// <summary>
	/// Reads and writes user settings under one key below HKEY_CURRENT_USER. Every call opens the
	/// key, uses it and closes it again, so no handle stays open between calls.
	/// </summary>
	public class dorlatoConfig
	{
		private string gsRootKey;
		private Microsoft.Win32.RegistryKey gxConfigRoot;

		public dorlatoConfig(string sConfigKeyName)
		{
			// Every setting of one instance lives under this subkey. Instances built with
			// different names keep separate settings.
			gsRootKey = @"Software\DORLATO Software GmbH\" + sConfigKeyName;
		}
		
		/// <summary>
		/// Schreibt einen string-Wert in die Konfiguration (überschreibt ändert sie).
		/// </summary>
		/// <param name="sName">String name des Zuweisungsparameters.</param>
		/// <param name="sValue">String gewünschter Wert des Parameters.</param>
		/// <returns>Bool Indiziert ob der Wert zugewiesen wurde.</returns>
		public Boolean SetValue(String sName, String sValue)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			// CreateSubKey opens the key or creates it if it is missing, so a first write works on
			// a fresh device.
			if(gxConfigRoot != null)
			{
				gxConfigRoot.SetValue(sName, sValue);
				// Close right after each write, because the next call reopens the key anyway.
				gxConfigRoot.Close();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Schreibt einen int-Wert in die Konfiguration (überschreibt ändert sie).
		/// </summary>
		/// <param name="sName">String Name des Zuweisungsparameters.</param>
		/// <param name="nValue">int gewünschter Wert des Parameters.</param>
		/// <returns>Bool Indiziert ob der Wert zugewiesen wurde.</returns>
		public Boolean SetValue(String sName, int nValue)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				gxConfigRoot.SetValue(sName, nValue);
				gxConfigRoot.Close();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Schreibt einen bool-Wert in die Konfiguration (überschreibt ändert sie).
		/// </summary>
		/// <param name="sName">String Name des Zuweisungsparameters.</param>
		/// <param name="yValue">bool gewünschter Wert des Parameters.</param>
		/// <returns>Bool Indiziert ob der Wert zugewiesen wurde.</returns>
		public Boolean SetValue(String sName, bool yValue)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				// Booleans are stored as the integer 1 or 0, which is the form the bool GetValue
				// expects to read back.
				if(yValue)
				{
					gxConfigRoot.SetValue(sName, 1);
				}
				else
				{
					gxConfigRoot.SetValue(sName, 0);
				}
				gxConfigRoot.Close();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Schreibt einen DateTime-Wert in die Konfiguration (überschreibt ändert sie).
		/// </summary>
		/// <param name="sName">String Name des Zuweisungsparameters.</param>
		/// <param name="dtValue">DateTime gewünschter Wert des Parameters.</param>
		/// <returns> Bool Indiziert ob der Wert zugewiesen wurde.</returns>
		public Boolean SetValue(String sName, DateTime dtValue)
		{
			// Stored as the tick count in a string, for example "630822816000000000". The DateTime
			// GetValue parses this back with Convert.ToInt64.
			return SetValue(sName, dtValue.Ticks.ToString());
		}

		/// <summary>
		/// Schreibt einen Point-Wert in die Konfiguration (überschreibt ändert sie).
		/// </summary>
		/// <param name="sName">String Name des Zuweisungsparameters.</param>
		/// <param name="ptValue">Point gewünschter Wert des Parameters.</param>
		/// <returns> Bool Indiziert ob der Wert zugewiesen wurde.</returns>
		public Boolean SetValue(String sName, Point ptValue)
		{
			// Stored as "X,Y", for example "12,-5". The Point GetValue splits this on the comma.
			return SetValue(sName, ptValue.X.ToString() + "," + ptValue.Y.ToString());
		}
		
		/// <summary>
		/// Fordert einen string-Wert aus der Konfiguration an . Wird der Wert nicht gefunden wird ein 
		/// Default-Wert zurückgeliefert.
		/// </summary>
		/// <param name="sName">String Name des Requests</param>
		/// <param name="sDefault">String Default-Wert für den Fall, dass der Request ohne Erfolg bleibt</param>
		/// <returns>String Aus der Konfiguration angeforderter Wert bzw. Default-Wert</returns>
		public String GetValue(String sName, String sDefault)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				// The cast expects the stored value to be a string. A missing name yields
				// sDefault.
				String sRetVal = (String)gxConfigRoot.GetValue(sName, sDefault);
				gxConfigRoot.Close();

				return sRetVal;
			}

			return sDefault;
		}

		/// <summary>
		/// Fordert einen int-Wert aus der Konfiguration an . Wird der Wert nicht gefunden wird ein 
		/// Default-Wert zurückgeliefert.
		/// </summary>
		/// <param name="sName">String Name des Requests</param>
		/// <param name="nDefault">int Default-Wert für den Fall, dass der Request ohne Erfolg bleibt</param>
		/// <returns>int Aus der Konfiguration angeforderter Wert bzw. Default-Wert</returns>
		public Int32 GetValue(String sName, int nDefault)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				// The cast expects the stored value to be an integer, which is what
				// SetValue(string, int) writes.
				int nRetVal = (int)gxConfigRoot.GetValue(sName, nDefault);
				gxConfigRoot.Close();

				return nRetVal;
			}

			return nDefault;
		}

		/// <summary>
		/// Fordert einen bool-Wert aus der Konfiguration an. Wird der Wert nicht gefunden wird ein 
		/// Default-Wert zurückgeliefert.
		/// </summary>
		/// <param name="sName">String Name des Requests</param>
		/// <param name="yDefault">bool Default-Wert für den Fall, dass der Request ohne Erfolg bleibt</param>
		/// <returns>bool Aus der Konfiguration angeforderter Wert bzw. Default-Wert</returns>
		public bool GetValue(String sName, bool yDefault)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				int nRetVal = 0;

				// The default goes in as 1 or 0, so a missing value turns back into yDefault
				// below.
				if(yDefault)
				{
					nRetVal = (int)gxConfigRoot.GetValue(sName, 1);
				}
				else
				{
					nRetVal = (int)gxConfigRoot.GetValue(sName, 0);
				}
				gxConfigRoot.Close();

				// Any nonzero value reads as true, not only 1.
				if(nRetVal == 0) return false;
				else return true;
			}

			return yDefault;
		}

		/// <summary>
		/// Fordert einen DateTime-Wert aus der Konfiguration an. Wird der Wert nicht gefunden wird ein 
		/// Default-Wert zurückgeliefert.
		/// </summary>
		/// <param name="sName">String Name des Requests</param>
		/// <param name="dtDefault">DateTime Default-Wert für den Fall, dass der Request ohne Erfolg bleibt</param>
		/// <returns>DateTime Aus der Konfiguration angeforderter Wert bzw. Default-Wert</returns>
		public DateTime GetValue(String sName, DateTime dtDefault)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				String sRetVal = (String)gxConfigRoot.GetValue(sName, dtDefault.Ticks.ToString());
				gxConfigRoot.Close();

				// A missing value falls back to the ticks of dtDefault, so it round-trips to
				// dtDefault itself.
				return new DateTime(Convert.ToInt64(sRetVal));
			}

			return dtDefault;
		}

		/// <summary>
		/// Fordert einen Point-Wert aus der Konfiguration an. Wird der Wert nicht gefunden wird ein 
		/// Default-Wert zurückgeliefert.
		/// </summary>
		/// <param name="sName">String Name des Requests</param>
		/// <param name="ptDefault">Point Default-Wert für den Fall, dass der Request ohne Erfolg bleibt</param>
		/// <returns>Point Aus der Konfiguration angeforderter Wert bzw. Default-Wert</returns>
		public Point GetValue(String sName, Point ptDefault)
		{
			// Get top level configuration registry key
			gxConfigRoot = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(gsRootKey);
			if(gxConfigRoot != null)
			{
				String sRetVal = (String)gxConfigRoot.GetValue(sName, ptDefault.X.ToString() + "," + ptDefault.Y.ToString());
				gxConfigRoot.Close();

				String[] sPoint = sRetVal.Split(',');
				// Only exactly two parts are parsed. Any other layout returns ptDefault.
				if(sPoint.Length == 2)
				{
					return new Point(Convert.ToInt32(sPoint[0]), Convert.ToInt32(sPoint[1]));
				}

				return ptDefault;
			}

			return ptDefault;
		}
	}
}
