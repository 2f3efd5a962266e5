/*
 * Repairs an installation of the same version, but only on demand: Run registers a repair launch
 * action and then fails with a same-version error, and OnRepair is the method that action is
 * given. OnRepair refuses while the product runs from its folder, removes shortcuts, every
 * installed version and the registration, then reinstalls and puts the removed shortcuts back.
 */
using System;
using System.Diagnostics;
using System.Linq;
using zaldeRia.Setup.Engines;
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Properties;
using zaldeRia.Setup.Scenarios;
using zaldeRia.Setup.TaskBar;

namespace zaldeRia.Setup.Install.Scenarios {
    public class RepairScenario : SetupScenarioBase {

        public RepairScenario(ISetupContext setupContext, ISetupEngine setupEngine)
            : base(setupContext, setupEngine) {
        }

        public override void Prepare() {
            Logger.Info("Prepare RepairScenario...");
            Engine.EnableCancel();
        }

        public override void Run() {
            Logger.Info("Starting RepairScenario");
            EnableRepairLaunch();
            // Run never finishes normally; this error ends it after the repair launch action has
            // been registered.
            throw new SetupException(SetupError.SameVersionInstalled);
        }

        private void OnRepair() {
            // A process counts only if its main module lies under the product folder. A trailing
            // backslash is trimmed and one appended, so "X\App" and "X\App\" give the same prefix
            // and "X\AppOld\a.exe" does not match. Processes whose module can't be read count as
            // not running.
            if (Process.GetProcessesByName(Context.Manifest.ImmutableSimplifiedApplicationName).Any(p => { try { return p.MainModule != null && p.MainModule.FileName.StartsWith(Context.FileSystem.ProductFolderPath.TrimEnd('\\') + "\\"); } catch { return false; } })) {
                // The repair action is registered again before failing, so it can be retried after
                // the application is closed.
                EnableRepairLaunch();
                throw new SetupException(SetupError.AnotherZaldeRiaInstanceIsRunning);
            }

            // Files are removed from here on, so cancel and launch are both turned off.
            Engine.DisableCancel();
            Engine.DisableLaunch();

            string[] desktopShortcutPaths, startMenuShortcutPaths;
            using (var progress = Engine.CreateProgress(SetupStrings.Action_Uninstalling)) {
                progress.SetIndeterminate();
                // The removed paths are kept so they can be put back if version removal fails, or
                // recreated after reinstall.
                desktopShortcutPaths = SafeRemoveAllShortcuts(Context.FileSystem.UserDesktopFolderPath);
                startMenuShortcutPaths = SafeRemoveAllShortcuts(Context.FileSystem.UserProgramsFolderPath);
                try {
                    foreach (var version in ProductFolderManager.GetExistingVersions()) {
                        ProductFolderManager.RemoveVersion(version, enforce: true);
                    }
                } catch {
                    // Undo removal of shortcuts
                    foreach (var shortcut in desktopShortcutPaths) SafeRestoreShortcut(shortcut);
                    foreach (var shortcut in startMenuShortcutPaths) SafeRestoreShortcut(shortcut);
                    throw;
                }
                // Registration is removed only after every version was removed without error.
                RemoveApplicationRegistration();
            }

            // Reinstalls with no previous version, as in a first install.
            RestoreProjectWithProgress(previousVersion: null);
            RestoreUninstaller();
            RestoreLauncher();

            using (var progress = Engine.CreateProgress(SetupStrings.InstallingWebView2)) {
                progress.SetIndeterminate();
                DownloadAndInstallWebView2IfNeeded(progress);
            }

            using (var progress = Engine.CreateProgress(SetupStrings.Action_Completing)) {
                progress.SetIndeterminate();
                RegisterApplication();
                SetIsNetworkDeployed();

                // Default shortcuts are created first, and the shortcuts removed earlier are
                // restored afterwards.
                SafeCreateDefaultShortcut(Context.FileSystem.UserDesktopFolderPath);
                SafeCreateDefaultShortcut(Context.FileSystem.UserProgramsFolderPath);
                foreach (var shortcut in desktopShortcutPaths) SafeRestoreShortcut(shortcut);
                foreach (var shortcut in startMenuShortcutPaths) SafeRestoreShortcut(shortcut);
                TaskBarShortcut.TryFixPinned(Context.Manifest.ImmutableSimplifiedApplicationName, Context.Manifest.ImmutableSimplifiedBrokerNameHash);
                SafeRemovePreviousVersions();
            }

            // Unlike an update, no message is passed when starting the application.
            RunApplicationIfNeeded();
        }

        private void EnableRepairLaunch() {
            Engine.EnableLaunch(SetupStrings.Launch_Repair,
                string.Format(SetupStrings.Launch_Repair_Description, Context.Manifest.ProductName),
                OnRepair);
        }
    }
}
