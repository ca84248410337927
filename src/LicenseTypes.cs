using System;
using System.Runtime.InteropServices;

/// <summary>
/// The plugins the licence grants.
/// </summary>
public enum LicensePlugin
{
}

/// <summary>
/// The operations the licence grants on a plugin.
/// </summary>
public enum PluginOperation
{
}

/// <summary>
/// The answer of the native library to new proxy settings.
/// </summary>
public enum ProxyResult
{
}

/// <summary>
/// The answer of the native library to the question whether the licence is genuine.
/// </summary>
public enum LicenseGenuineResult
{
}

/// <summary>
/// The block the native library returns for displayable details: a count and a pointer to the
/// first of that many entries.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NativeDetailsHeader
{
    public int NumberOfDetails;
    public IntPtr Details;
}

/// <summary>
/// One displayable detail: two ANSI strings owned by the native block.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NativeDetailEntry
{
    [MarshalAs(UnmanagedType.LPStr)]
    public string Name;
    [MarshalAs(UnmanagedType.LPStr)]
    public string Details;
}
