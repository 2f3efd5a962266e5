/*
 * Shared steps that concrete scenarios combine: download the version's zip and unpack it into a
 * version-named folder, copy the launcher and uninstaller up into the product folder, install
 * WebView2 when absent, write the uninstall entry, manage shortcuts, prune old version folders and
 * offer a launch. Methods named Safe log and swallow any exception, so a shortcut or cleanup
 * failure never aborts setup. The others let exceptions reach the engine's Run, which turns them
 * into a SetupError.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using IWshRuntimeLibrary;
using zaldeRia.Setup.Diagnostic;
using zaldeRia.Setup.Engines;
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Metadata;
using zaldeRia.Setup.Progress;
using zaldeRia.Setup.Properties;
using static System.IO.Path;

namespace zaldeRia.Setup.Scenarios;

public abstract class SetupScenarioBase(ISetupContext setupContext, ISetupEngine setupEngine) : ISetupScenario {
	protected ISetupContext Context { get; } = setupContext;
	protected ISetupEngine Engine { get; } = setupEngine;
	protected ISetupLogger Logger => SetupLoggerFactory.GetClassLogger(GetType().Name);
	/// <summary>
	/// Built with the manifest version, so SafeRemovePreviousVersions never deletes the folder just
	/// installed.
	/// </summary>
	protected ProductFolderManager ProductFolderManager { get; } = new(setupContext.FileSystem.ProductFolderPath, setupContext.Manifest.GetVersion());
	Manifest Manifest => Context.Manifest;
	SetupFileSystem FileSystem => Context.FileSystem;
	string VersionFolderPath => Combine(FileSystem.ProductFolderPath, Manifest.Version);

	public abstract void Prepare();
	public abstract void Run();

	protected void RestoreProjectWithProgress(Version previousVersion) {
		// Fetched from UrlPrefix plus a name such as "2.1.zip" into the temp folder.
		var zipPath = Download(Manifest.Version + ".zip");
		try {
			using (var progress = Engine.CreateProgress(previousVersion == null ? SetupStrings.Action_Installing : SetupStrings.Action_Updating))
			using (var zip = ZipFile.OpenRead(zipPath)) {
				for (int i = 0; i < zip.Entries.Count; i++) {
					// Checked before each entry; cancelling leaves the entries already extracted
					// in place.
					if (Engine.IsCancelled) throw new SetupException(SetupError.Cancelled);
					var path = Combine(VersionFolderPath, zip.Entries[i].FullName);
					Directory.CreateDirectory(GetDirectoryName(path));
					// Entries with an empty Name are folders, which the line above has already
					// created; files overwrite existing ones.
					if (zip.Entries[i].Name != "") zip.Entries[i].ExtractToFile(path, true);
					// An integer percent after each entry: with 3 entries, 33, 66, then 100.
					progress.Percent = (i + 1) * 100 / zip.Entries.Count;
				}
			}
		} finally {
			// The zip is deleted on success, cancel and failure alike.
			File.Delete(zipPath);
		}
	}

	string Download(string name) {
		var path = Combine(GetTempPath(), name);
		using (var client = new WebClient()) client.DownloadFile(Manifest.UrlPrefix + name, path);
		return path;
	}

	protected void RestoreLauncher() => File.Copy(Combine(VersionFolderPath, "Launcher.exe"), FileSystem.LauncherPath, true);

	protected void RestoreUninstaller() => File.Copy(Combine(VersionFolderPath, "Uninstall.exe"), Combine(FileSystem.ProductFolderPath, "Uninstall.exe"), true);

	protected void DownloadAndInstallWebView2IfNeeded(SetupProgress progress) {
		const string clientKey = @"Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
		// Skipped when either registry root already has a pv value under the client key.
		if (new[] { @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\", @"HKEY_CURRENT_USER\Software\" }.Any(root => Microsoft.Win32.Registry.GetValue(root + clientKey, "pv", null) != null)) return;
		using (var process = Process.Start(Download("MicrosoftEdgeWebview2Setup.exe"), "/silent /install")) process.WaitForExit();
	}

	protected void RegisterApplication() {
		var section = Context.UninstallSection;
		section.SetValue("DisplayName", Manifest.ProductName);
		section.SetValue("DisplayVersion", Manifest.Version);
		section.SetValue("Publisher", Manifest.BrokerName);
		section.SetValue("InstallLocation", FileSystem.ProductFolderPath);
		section.SetValue("DisplayIcon", FileSystem.LauncherPath);
		section.SetValue("UninstallString", Combine(FileSystem.ProductFolderPath, "Uninstall.exe"));
	}

	protected void RemoveApplicationRegistration() => Context.UninstallSection.Delete();

	protected void SetIsNetworkDeployed() => Context.UninstallSection.SetValue("IsNetworkDeployed", 1);

	protected void SafeCreateDefaultShortcut(string folderPath) => SafeRestoreShortcut(Combine(folderPath, Manifest.ProductName + ".lnk"));

	protected void SafeRestoreShortcut(string shortcutPath) => Safe(() => {
		// Accepts any extension, so a removed ClickOnce path such as ".../Corp/Old.appref-ms"
		// becomes ".../Corp/Old.lnk", recreating a folder that was deleted with it.
		var path = ChangeExtension(shortcutPath, ".lnk");
		Directory.CreateDirectory(GetDirectoryName(path));
		var shortcut = new WshShell().CreateShortcut(path);
		shortcut.TargetPath = FileSystem.LauncherPath;
		shortcut.Save();
	});

	protected string[] SafeRemoveAllShortcuts(string folderPath) {
		string[] removed = [];
		Safe(() => {
			// Only shortcuts whose target lies inside the product folder are deleted; the result
			// is empty if listing failed.
			removed = Directory.GetFiles(folderPath, "*.lnk").Where(FileSystem.IsProductShortcut).ToArray();
			foreach (var path in removed) File.Delete(path);
		});
		return removed;
	}

	protected void SafeRenameExistingLegacyShortcut(string folderPath) => Safe(() => {
		// A product shortcut named after the simplified application name is renamed after
		// ProductName. If that name already exists, Move throws and Safe skips the step.
		var legacyPath = Combine(folderPath, Manifest.ImmutableSimplifiedApplicationName + ".lnk");
		if (FileSystem.IsProductShortcut(legacyPath)) File.Move(legacyPath, Combine(folderPath, Manifest.ProductName + ".lnk"));
	});

	protected void SafeRemovePreviousVersions() {
		// Each folder is removed under its own Safe, so one locked folder does not stop the rest.
		foreach (var version in ProductFolderManager.GetExistingVersions()) Safe(() => ProductFolderManager.RemoveVersion(version));
	}

	protected void RunApplicationIfNeeded(string description = null) =>
		Engine.EnableLaunch(string.Format(SetupStrings.Launch_Start, Manifest.ProductName), description, () => Process.Start(FileSystem.LauncherPath));

	void Safe(Action action) {
		try {
			action();
		} catch (Exception e) {
			Logger.Error("A step failed and is skipped", e);
		}
	}
}
