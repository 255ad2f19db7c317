/*
 * Creates a license for this machine from the software ID in the first argument, saves it as a
 * temp file, imports it and prints each result.
 */
using System;
using System.IO;
using ToolsCollection.GenerateUnit;

String softID = args[0];
String machineCode = LicenseGenerate.GetMachineCode();
Console.WriteLine("Machine code: " + machineCode);
// An optional second argument is passed as the expire time.
String license = LicenseGenerate.CreateLicense(machineCode, softID, "read,write", args.Length > 1 ? args[1] : null);
Console.WriteLine(license);
String file = Path.Combine(Path.GetTempPath(), softID + ".lic");
File.WriteAllText(file, license);
Console.WriteLine(LicenseGenerate.ImportLicense(file, softID));
Console.WriteLine(LicenseGenerate.GetLicenseState(softID));
