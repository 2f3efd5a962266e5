/*
 * Computes the user's desktop and start-menu folders and the per-product folder under local
 * application data, with the launcher inside it named after the application.
 */
using IWshRuntimeLibrary;
using static System.Environment;

namespace zaldeRia.Setup;

public class SetupFileSystem(string applicationName, string brokerNameHash) {
	public string UserDesktopFolderPath => GetFolderPath(SpecialFolder.DesktopDirectory);
	public string UserProgramsFolderPath => Path.Combine(GetFolderPath(SpecialFolder.ApplicationData), "Microsoft", "Windows", "Start Menu", "Programs");
	public string ProductFolderPath { get; } = Path.Combine(GetFolderPath(SpecialFolder.LocalApplicationData), applicationName, brokerNameHash);
	public string LauncherPath => Path.Combine(ProductFolderPath, applicationName + ".exe");

	/// <summary>
	/// A case-insensitive prefix with a trailing separator: ".../7c3f09a2/2.0/x.exe" matches, but
	/// the folder itself and ".../7c3f09a2x/..." don't.
	/// </summary>
	public bool IsInProductFolder(string path) => path.StartsWith(ProductFolderPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);

	public bool IsProductShortcut(string path) => File.Exists(path) && IsInProductFolder(new WshShell().CreateShortcut(path).TargetPath);
}
