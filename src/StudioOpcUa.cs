/*
 * Declares three entry points of the native StudioOpcUa.dll. Input strings go in as wide strings.
 * Each StringBuilder is a buffer that the native code writes a result into, so callers size it
 * first, as they do here with capacity 1025.
 */
using System.Text;
using System.Runtime.InteropServices;

// C# wrapper for using the StudioOpcUa dll.
namespace OpcUaTagProvider
{
    public class StudioOpcUa
    {
        [DllImport("StudioOpcUa.dll", CharSet = CharSet.Auto)]
        public static extern void RootBrowse([MarshalAs(UnmanagedType.LPWStr)]string config, [MarshalAs(UnmanagedType.LPWStr)]string server, StringBuilder browsePath, StringBuilder nodeId);

        [DllImport("StudioOpcUa.dll", CharSet = CharSet.Auto)]
        public static extern void LoadUaConfigServer([MarshalAs(UnmanagedType.LPWStr)]string config, [MarshalAs(UnmanagedType.LPWStr)]string server,
            StringBuilder url, StringBuilder userName, StringBuilder password, StringBuilder securityPolicy, StringBuilder messageSecurity, StringBuilder trustList, StringBuilder issuerList);
        
        /// <summary>
        /// FormConfig calls this, then re-lists the .uas files in the same folder.
        /// </summary>
        [DllImport("StudioOpcUa.dll", CharSet = CharSet.Auto)]
        public static extern void CreateUaConfigServer([MarshalAs(UnmanagedType.LPWStr)]string config);

    }
}
