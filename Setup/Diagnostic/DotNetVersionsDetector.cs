/*
 * Maps the .NET Framework 4 Release registry value to the highest known version at or below it, so
 * 528049 gives (528040, "4.8"). Below every known release it returns the raw value, or 0 if there
 * is none, with the runtime version.
 */
namespace zaldeRia.Setup.Diagnostic;

public class DotNetVersionsDetector {
	static readonly (int Release, string Version)[] releases = { (533320, "4.8.1"), (528040, "4.8"), (461808, "4.7.2") };

	public (int Release, string Version) GetLatestVersion() {
		var release = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", null) as int?;
		foreach (var known in releases) if (release >= known.Release) return known;
		return (release ?? 0, Environment.Version.ToString());
	}
}
