/*
 * Runs LicenseGenerate against the native library: licenses are created for a machine code,
 * written to temp files and imported, and their states checked for several expire times. Fresh
 * GUID software IDs keep one test's imports from affecting another.
 */
using System;
using System.IO;
using Xunit;

namespace ToolsCollection.GenerateUnit
{
    public class LicenseGenerateTests
    {
        /// <summary>
        /// Read once when the class is first used and shared by every test.
        /// </summary>
        private static readonly String machineCode = LicenseGenerate.GetMachineCode();

        /// <summary>
        /// A null forMachine targets this machine's code. A null expireTime leaves the default to
        /// CreateLicense. Returns the import message.
        /// </summary>
        private static String Import(String softID, String expireTime = null, String forMachine = null)
        {
            String file = Path.GetTempFileName();
            File.WriteAllText(file, LicenseGenerate.CreateLicense(forMachine ?? machineCode, softID, "read", expireTime));
            return LicenseGenerate.ImportLicense(file, softID);
        }

        [Fact]
        public void GetMachineCodeIsNotEmpty()
        {
            Assert.NotEmpty(machineCode);
        }

        [Fact]
        public void CreateLicenseCarriesItsValues()
        {
            String[] license = LicenseGenerate.CreateLicense("mac", "soft", "read", "2030-01-02 03:04:05", "组织").Split('\n');
            String other = LicenseGenerate.CreateLicense("mac", "soft", "read", null);
            // With no expire time given, a year from now is expected, checked only down to the
            // hour.
            String inAYear = "=" + DateTime.Now.AddYears(1).ToString("yyyy-MM-dd HH");
            // UpdateTime is expected to equal the given expire time.
            Assert.All(new[] { "MacCode=mac", "SoftID=soft", "Rights=read", "Organization=组织", "ExpireTime=2030-01-02 03:04:05", "UpdateTime=2030-01-02 03:04:05" }, line => Assert.Contains(line, license));
            Assert.Contains("\nExpireTime" + inAYear, other);
            Assert.Contains("\nUpdateTime" + inAYear, other);
            // Two licenses made from the same inputs must carry different SN lines.
            Assert.DoesNotContain(Array.Find(license, line => line.StartsWith("SN=")), other);
        }

        [Fact]
        public void ImportLicenseAcceptsOnlyOneForThisMachine()
        {
            Assert.Equal("导入成功！", Import(Guid.NewGuid().ToString()));
            // A license made for another machine code must be refused on import.
            Assert.Equal("证书与本机不符", Import("soft", forMachine: "other"));
        }

        [Fact]
        public void GetLicenseStateFollowsTheExpireTime()
        {
            String valid = Guid.NewGuid().ToString(), yesterday = Guid.NewGuid().ToString(), yearsAgo = Guid.NewGuid().ToString();
            Import(valid);
            // An expiry of yesterday should still be in the retention period. One in 2000 should
            // be past it, and an ID that was never imported reports no license.
            Import(yesterday, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            Import(yearsAgo, "2000-01-01 00:00:00");
            Assert.Equal("证书合法", LicenseGenerate.GetLicenseState(valid));
            Assert.Equal("证书到期，但仍在保留期内", LicenseGenerate.GetLicenseState(yesterday));
            Assert.Equal("证书到期，并超出保留期", LicenseGenerate.GetLicenseState(yearsAgo));
            Assert.Equal("未导入证书", LicenseGenerate.GetLicenseState(Guid.NewGuid().ToString()));
        }
    }
}
