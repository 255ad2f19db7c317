/*
 * Wraps a native license module, reached through LicenseModule, in static helpers that return
 * strings: reading the machine code, checking and importing a license, and building new license
 * text. Each helper that uses the module calls ALS_Initialize(2) itself first, so callers need no
 * setup call. The module reports results as integer codes, and its text comes back as unmanaged
 * UTF-16 pointers that are read with Marshal.PtrToStringUni. Failure codes are turned into text
 * through ALS_GetErrorMessage.
 */
using System;
using System.Runtime.InteropServices;

namespace ToolsCollection.GenerateUnit
{
    public class LicenseGenerate
    {
        /// <summary>
        /// Returns the machine code as text. It returns an empty string when the module gives a
        /// nonzero code or any call throws, because the exception is caught and machineCode keeps
        /// its initial value.
        /// </summary>
        public static String GetMachineCode()
        {
            String machineCode = string.Empty;
            try
            {
                IntPtr ptr1 = IntPtr.Zero;
                LicenseModule.ALS_Initialize(2);
                int nRet = LicenseModule.ALS_GetMachineCode(ref ptr1);
                if (nRet == 0)
                {
                    machineCode = Marshal.PtrToStringUni(ptr1);
                }
            }
            catch (Exception)
            {

            }
            return machineCode;
        }

        public static String GetLicenseState(String softID)
        {
            String strErrorMsg = string.Empty;
            LicenseModule.ALS_Initialize(2);
            int nErrorNo = LicenseModule.ALS_GetStatusEx(softID);
            // Positive codes 1 to 3 map to fixed Chinese messages: valid, expired but still within
            // the grace period, and expired beyond it. Any other positive code gives the
            // invalid-license message.
            if (nErrorNo > 0)
            {
                switch (nErrorNo)
                {
                    case 1:
                        strErrorMsg = "证书合法";
                        break;
                    case 2:
                        strErrorMsg = "证书到期，但仍在保留期内";
                        break;
                    case 3:
                        strErrorMsg = "证书到期，并超出保留期";
                        break;
                    default:
                        strErrorMsg = "证书不合法";
                        break;
                }
            }
            else
            {
                // Codes of zero or less are passed back to the module, which supplies the message
                // text through the pointer.
                IntPtr ptr1 = IntPtr.Zero;
                LicenseModule.ALS_GetErrorMessage(nErrorNo, ref ptr1);
                strErrorMsg = Marshal.PtrToStringUni(ptr1);
            }
            return strErrorMsg;
        }

        public static void OpenLicense()
        {
        }

        /// <summary>
        /// Returns a fixed success message when the import code is 0, and otherwise the module's
        /// message for that code.
        /// </summary>
        public static String ImportLicense(string strLicenseFile, string strSoftID)
        {
            LicenseModule.ALS_Initialize(2);
            int nRet = LicenseModule.ALS_ImportLicense(strLicenseFile, strSoftID);
            String str = "导入成功！";
            if (nRet != 0)
            {
                IntPtr ptr1 = IntPtr.Zero;
                LicenseModule.ALS_GetErrorMessage(nRet, ref ptr1);
                str = Marshal.PtrToStringUni(ptr1);
            }
            return str;
        }

        /// <summary>
        /// Builds a license for the given machine code, software ID and rights and returns its
        /// text. It returns an empty string when ALS_CreateLicense gives an ID of zero or less.
        /// </summary>
        public static String CreateLicense(String strMacCode,string softID,string rights,String expireTime,String strOrga="")
        {
            string licenseRet = string.Empty;
            LicenseModule.ALS_Initialize(2);
            int licenseID = LicenseModule.ALS_CreateLicense("1.0", 2);
            if (licenseID > 0)
            {
                Assignee assignee;
                assignee = default(Assignee);
                assignee.strMacCode = strMacCode;
                assignee.strName = "";
                assignee.strOrganization = strOrga;
                assignee.strSession = "";
                // A fresh GUID gives each generated license its own serial number.
                assignee.strSN = Guid.NewGuid().ToString();

                Assignor assignor;
                assignor = default(Assignor);
                assignor.strOrganization = "";
                assignor.strName = "";
                assignor.strURI = "http://license.example/Request/Handle/";//调用授权系统的url地址
                // Party info is attached first, then permission info, and only then does
                // ALS_GetLicense read out the finished license for licenseID.
                LicenseModule.ALS_AddPartyInfo(licenseID, assignor, assignee);
                Asset asset;
                asset = default(Asset);
                asset.strName = "";
                asset.strUID = softID;
                asset.strVersion = "";
                Constraint theconstraint;

                theconstraint = default(Constraint);
                // A null or empty expireTime falls back to one year after the current local time,
                // in yyyy-MM-dd HH:mm:ss form. strUpdateTime below follows the same rule.
                theconstraint.strExpireTime = (!string.IsNullOrEmpty(expireTime) ? expireTime : DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm:ss"));

                // Records the moment of generation in the same format.
                theconstraint.strLastUpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                theconstraint.strUpdateRate = "2时";
                theconstraint.strUpdateTime = (!string.IsNullOrEmpty(expireTime) ? expireTime : DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH:mm:ss"));
                LicenseModule.ALS_AddPermissionInfo(licenseID, asset, theconstraint, rights);
                IntPtr ptr1 = IntPtr.Zero;
                LicenseModule.ALS_GetLicense(licenseID, ref ptr1);
                licenseRet = Marshal.PtrToStringUni(ptr1);
            }
            return licenseRet;
        }
    }
}
