/*
 * Declares the native ALS library's entry points and the string-only structs passed to them by
 * value, which describe the parties to a license and what it permits.
 */
using System;
using System.Runtime.InteropServices;

namespace ToolsCollection.GenerateUnit
{
    /// <summary>
    /// Structs use sequential layout by default, so the order of fields here sets the native
    /// layout, and reordering them changes what the library reads.
    /// </summary>
    public struct Assignee
    {
        public String strMacCode;
        public String strName;
        public String strOrganization;
        public String strSession;
        public String strSN;
    }

    /// <summary>
    /// Sent with an Assignee to ALS_AddPartyInfo for a given licenseID.
    /// </summary>
    public struct Assignor
    {
        public String strOrganization;
        public String strName;
        public String strURI;
    }

    /// <summary>
    /// Asset and Constraint go together with a rights string to ALS_AddPermissionInfo.
    /// </summary>
    public struct Asset
    {
        public String strName;
        public String strUID;
        public String strVersion;
    }

    public struct Constraint
    {
        public String strExpireTime;
        public String strLastUpdateTime;
        public String strUpdateRate;
        public String strUpdateTime;
    }

    public class LicenseModule
    {
        /// <summary>
        /// The runtime resolves the name ALS using each platform's library naming, for example
        /// ALS.dll or libALS.so.
        /// </summary>
        [DllImport("ALS")] public static extern int ALS_Initialize(int mode);
        /// <summary>
        /// Text results come back through a ref IntPtr, so the caller must marshal the native
        /// string from that pointer.
        /// </summary>
        [DllImport("ALS")] public static extern int ALS_GetMachineCode(ref IntPtr machineCode);
        /// <summary>
        /// String arguments use the default DllImport charset, which is ANSI.
        /// </summary>
        [DllImport("ALS")] public static extern int ALS_GetStatusEx(String softID);
        [DllImport("ALS")] public static extern int ALS_GetErrorMessage(int errorNo, ref IntPtr message);
        [DllImport("ALS")] public static extern int ALS_ImportLicense(String licenseFile, String softID);
        [DllImport("ALS")] public static extern int ALS_CreateLicense(String version, int mode);
        [DllImport("ALS")] public static extern int ALS_AddPartyInfo(int licenseID, Assignor assignor, Assignee assignee);
        [DllImport("ALS")] public static extern int ALS_AddPermissionInfo(int licenseID, Asset asset, Constraint constraint, String rights);
        [DllImport("ALS")] public static extern int ALS_GetLicense(int licenseID, ref IntPtr license);
    }
}
