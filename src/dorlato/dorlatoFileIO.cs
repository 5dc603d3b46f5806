/*
 * Declares interop and helper types that carry no logic: a shell file-information struct laid out
 * for unmanaged marshaling, and enums for button icon placement, registry value kinds, mouse and
 * modifier key flags, and the predefined registry root key handles.
 */
namespace dorlato
{
	using System;
	using System.Runtime.InteropServices;

    internal struct SHFILEINFO
    {
        public IntPtr hIcon;
        public IntPtr iIcon;
        public uint dwAttributes;

        /// <summary>
        /// ByValTStr with SizeConst marshals the string as an inline fixed-length character buffer,
        /// so the struct keeps the unmanaged size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    };

    public enum GfxButtonIconPos
    {
        Left = 0,
        Centered = 1
    }

    public enum RegistryValueKind
    {
        Unknown = 0,
        String = 1,
        ExpandString = 2,
        Binary = 3,
        DWord = 4,
        MultiString = 7
    }

    [Flags]
    public enum MK : int
    {
        LBUTTON = 1,
        RBUTTON = 2,
        SHIFT = 4,
        CONTROL = 8,
        MBUTTON = 16,
    }

    internal enum RootKeys : uint
    {
        ClassesRoot = 0x80000000,
        CurrentUser = 0x80000001,
        LocalMachine = 0x80000002,
        Users = 0x80000003
    }
}
