/*
 * Reads the Windows product name and display version from the CurrentVersion registry key. It
 * falls back to Environment.OSVersion when a value is missing or is not a string.
 */
namespace zaldeRia.Setup.Diagnostic;

public class SetupOperationSystemInfoProvider : ISetupOperationSystemInfoProvider {
	const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

	public string FriendlyName => Microsoft.Win32.Registry.GetValue(CurrentVersionKey, "ProductName", null) as string ?? Environment.OSVersion.VersionString;
	public string VersionName => Microsoft.Win32.Registry.GetValue(CurrentVersionKey, "DisplayVersion", null) as string ?? Environment.OSVersion.Version.ToString();
}
