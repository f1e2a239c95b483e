/*
 * Binds the Windows network enumeration functions in Mpr.dll and the NetResource record they pass.
 * A caller opens an enumeration with WNetOpenEnum to get a handle, reads entries into an unmanaged
 * buffer through WNetEnumResource, then frees the handle with WNetCloseEnum.
 */
using System;
using System.Runtime.InteropServices;

namespace AlroVex.NetworkLibrary.Win32 {
  public class winnetwk {
    /// <summary>
    /// Sequential layout keeps the fields in the order the native structure expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class NetResource {
      public ResourceScope      dwScope       = default(ResourceScope);
      public ResourceType       dwType        = ResourceType.RESOURCETYPE_ANY;
      public ResourceDisplayType dwDisplayType = ResourceDisplayType.RESOURCEDISPLAYTYPE_GENERIC;
      public ResourceUsage      dwUsage       = default(ResourceUsage);
      public string             lpLocalName   = null;
      public string             lpRemoteName  = null;
      public string             lpComment     = null;
      public string             lpProvider    = null;
    }

    [DllImport("Mpr.dll", EntryPoint = "WNetOpenEnumA")]
    public static extern ErrorCodes WNetOpenEnum (ResourceScope dwScope, ResourceType dwType, ResourceUsage dwUsage, NetResource p, out IntPtr lphEnum);
    [DllImport("Mpr.dll", EntryPoint = "WNetCloseEnum")]
    public static extern ErrorCodes WNetCloseEnum(IntPtr hEnum);
    /// <summary>
    /// Count and buffer size go by ref because the native call writes updated values back.
    /// </summary>
    [DllImport("Mpr.dll", EntryPoint = "WNetEnumResourceA")]
    public static extern ErrorCodes WNetEnumResource(IntPtr hEnum, ref uint lpcCount, IntPtr buffer, ref uint lpBufferSize);
  }
}
