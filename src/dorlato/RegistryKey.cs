namespace dorlato
{
	/// <summary>
	/// A registry key of the device's registry API, kept in the .NET registry. The root keys of
	/// Registry are made from their predefined handle values.
	/// </summary>
	public sealed class RegistryKey
	{
		private Microsoft.Win32.RegistryKey gxKey;

		public RegistryKey(uint hKey, string sName, bool yWritable, bool yRoot) : this(GetRoot((RootKeys)hKey))
		{
		}

		private RegistryKey(Microsoft.Win32.RegistryKey xKey)
		{
			gxKey = xKey;
		}

		private static Microsoft.Win32.RegistryKey GetRoot(RootKeys xRoot)
		{
			switch (xRoot)
			{
				// the user's classes, which Mono keeps under HOME with the rest of the user's registry
				case RootKeys.ClassesRoot: return Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Classes");
				case RootKeys.CurrentUser: return Microsoft.Win32.Registry.CurrentUser;
				case RootKeys.LocalMachine: return Microsoft.Win32.Registry.LocalMachine;
				default: return Microsoft.Win32.Registry.Users;
			}
		}

		/// <summary>
		/// Opens the subkey for writing; null when it does not exist.
		/// </summary>
		public RegistryKey OpenSubKey(string sName)
		{
			Microsoft.Win32.RegistryKey xKey = gxKey.OpenSubKey(sName, true);
			return (xKey == null) ? null : new RegistryKey(xKey);
		}

		/// <summary>
		/// Opens the subkey, creating it when it is missing.
		/// </summary>
		public RegistryKey CreateSubKey(string sName)
		{
			Microsoft.Win32.RegistryKey xKey = gxKey.CreateSubKey(sName);
			return (xKey == null) ? null : new RegistryKey(xKey);
		}

		/// <summary>
		/// The value, or null when it does not exist. "" names the key's default value.
		/// </summary>
		public object GetValue(string sName)
		{
			return gxKey.GetValue(sName);
		}

		public void SetValue(string sName, object xValue)
		{
			gxKey.SetValue(sName, xValue);
		}

		public void Close()
		{
			gxKey.Close();
		}
	}
}
