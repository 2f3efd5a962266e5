/*
 * Repairs the current user's pinned taskbar shortcuts. TryFixPinned points every pinned shortcut
 * whose target lies inside the product folder, such as a version folder's executable, at the
 * launcher. TryFixLegacyShortcutNames renames one named after the application to the uninstall
 * entry's DisplayName. Both log any exception and return false.
 */
using IWshRuntimeLibrary;
using zaldeRia.Setup.Diagnostic;
using zaldeRia.Setup.Registry;
using static System.IO.Path;

namespace zaldeRia.Setup.TaskBar;

public static class TaskBarShortcut {
	static readonly string pinnedFolderPath = Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Internet Explorer", "Quick Launch", "User Pinned", "TaskBar");

	public static bool TryFixPinned(string applicationName, string brokerNameHash) => Try(() => {
		var fileSystem = new SetupFileSystem(applicationName, brokerNameHash);
		foreach (var path in Directory.Exists(pinnedFolderPath) ? Directory.GetFiles(pinnedFolderPath, "*.lnk") : []) {
			var shortcut = new WshShell().CreateShortcut(path);
			// An exact, case-sensitive match; a target that is already correct is left unsaved.
			if (!fileSystem.IsInProductFolder(shortcut.TargetPath) || shortcut.TargetPath == fileSystem.LauncherPath) continue;
			shortcut.TargetPath = fileSystem.LauncherPath;
			shortcut.Save();
		}
	});

	public static bool TryFixLegacyShortcutNames(string applicationName, string brokerNameHash) => Try(() => {
		var legacyPath = Combine(pinnedFolderPath, applicationName + ".lnk");
		if (!new SetupFileSystem(applicationName, brokerNameHash).IsProductShortcut(legacyPath)) return;
		// DisplayName comes from the registry, so the new name follows what setup last registered.
		File.Move(legacyPath, Combine(pinnedFolderPath, UninstallSection.OfProduct(applicationName, brokerNameHash).GetValue("DisplayName") + ".lnk"));
	});

	static bool Try(Action action) {
		try {
			action();
			return true;
		} catch (Exception e) {
			SetupLoggerFactory.GetClassLogger(nameof(TaskBarShortcut)).Error("Fixing a pinned shortcut failed", e);
			return false;
		}
	}
}
