/*
 * Finds the current user's ClickOnce uninstall entry for an assembly and removes that install: its
 * .appref-ms shortcuts on the desktop and in the publisher's start-menu folder, that folder once
 * it is empty, and then the registry entry. The caller gets back the deleted paths and whether the
 * folder was deleted.
 */
using System.Text.RegularExpressions;
using zaldeRia.Setup.ClickOnce.Steps;
using zaldeRia.Setup.Registry;
using static System.IO.Path;

namespace zaldeRia.Setup.ClickOnce;

public class ClickOnceUninstaller(SetupFileSystem fileSystem) {
	public static IUninstallSection FindUninstallSection(string assemblyName) {
		using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(UninstallSection.UninstallKeyPath)) {
			// Null when the Uninstall key is absent or no entry matches. For example,
			// "rundll32.exe dfshim.dll,ShArpMaintain zaldeRia.application, Culture=neutral"
			// matches assembly zaldeRia, but "...Other.application" does not.
			return key?.GetSubKeyNames().Select(name => new UninstallSection(name)).FirstOrDefault(section =>
				Regex.IsMatch(section.GetValue("UninstallString") ?? "", @"dfshim.*[\s,]" + Regex.Escape(assemblyName) + @"\.application\b", RegexOptions.IgnoreCase));
		}
	}

	public void Uninstall(IUninstallSection uninstallSection, out ClickOnceShortcuts clickOnceShortcuts) {
		var fileName = uninstallSection.GetValue("DisplayName") + ".appref-ms";
		var startMenuFolderPath = Combine(fileSystem.UserProgramsFolderPath, uninstallSection.GetValue("Publisher"));
		var removedPaths = new[] { Combine(fileSystem.UserDesktopFolderPath, fileName), Combine(startMenuFolderPath, fileName) }.Where(File.Exists).ToArray();
		foreach (var path in removedPaths) File.Delete(path);
		var startMenuFolderRemoved = Directory.Exists(startMenuFolderPath) && !Directory.EnumerateFileSystemEntries(startMenuFolderPath).Any();
		if (startMenuFolderRemoved) Directory.Delete(startMenuFolderPath);
		uninstallSection.Delete();
		clickOnceShortcuts = new ClickOnceShortcuts(removedPaths, startMenuFolderRemoved);
	}
}
