/*
 * Installs or updates the product: it restores the project files, uninstaller and launcher,
 * replaces a legacy ClickOnce install when the product has no uninstall entry yet, ensures
 * WebView2 is present, registers the application and then arranges shortcuts. Prepare allows
 * cancel and turns the launch action off, and Run turns cancel off again once the project files
 * are restored.
 */
using System;
using zaldeRia.Setup.ClickOnce;
using zaldeRia.Setup.ClickOnce.Steps;
using zaldeRia.Setup.Engines;
using zaldeRia.Setup.Properties;
using zaldeRia.Setup.Registry;
using zaldeRia.Setup.Scenarios;
using zaldeRia.Setup.TaskBar;

namespace zaldeRia.Setup.Install.Scenarios {
    public class InstallScenario : SetupScenarioBase {

        public InstallScenario(ISetupContext setupContext, ISetupEngine setupEngine)
            : base(setupContext, setupEngine) {
        }

        public override void Prepare() {
            Logger.Info("Prepare InstallScenario");
            Engine.EnableCancel();
            Engine.DisableLaunch();
        }

        public override void Run() {
            Logger.Info("Starting InstallScenario");

            // A display version in the existing uninstall entry marks the run as an update; null
            // means a first install.
            var previousVersion = Context.UninstallSection.DisplayVersion;
            bool update = previousVersion != null;

            RestoreProjectWithProgress(previousVersion);

            // Cancellation is turned off after the files are restored, since the steps that follow
            // change registration and shortcuts.
            Engine.DisableCancel();

            RestoreUninstaller();
            RestoreLauncher();

            // Starts with an empty list so the shortcut branches below behave the same when no
            // ClickOnce install is found or removed.
            var shortcuts = new ClickOnceShortcuts(new string[0], false);
            // Undo the legacy ClickOnce installation
            IUninstallSection clickOnceUninstallSection;
            // The ClickOnce search runs only when the product's own uninstall entry is absent, so
            // an existing product install is never treated as a ClickOnce leftover.
            if (!Context.UninstallSection.Exists && TryFindClickOnceInstallation(out clickOnceUninstallSection)) {
                Logger.Info("Uninstalling ClickOnce application");
                if (clickOnceUninstallSection == null) {
                    throw new InvalidOperationException();
                }
                UninstallClickOnce(clickOnceUninstallSection, out shortcuts);
            }

            using (var progress = Engine.CreateProgress(SetupStrings.InstallingWebView2)) {
                progress.SetIndeterminate();
                DownloadAndInstallWebView2IfNeeded(progress);
            }

            using (var progress = Engine.CreateProgress(SetupStrings.Action_Completing)) {
                progress.SetIndeterminate();
                RegisterApplication();
                SetIsNetworkDeployed();

                // A first install with nothing carried over gets desktop and Start menu shortcuts.
                // Shortcuts removed with a ClickOnce install are recreated at their old paths plus
                // a Start menu default. An update with no ClickOnce shortcuts only renames legacy
                // ones.
                if (!update && shortcuts.RemovedShortcutPaths.Length == 0) {
                    SafeCreateDefaultShortcut(Context.FileSystem.UserDesktopFolderPath);
                    SafeCreateDefaultShortcut(Context.FileSystem.UserProgramsFolderPath);
                }
                else if (shortcuts.RemovedShortcutPaths.Length != 0) {
                    foreach (var shortcutPath in shortcuts.RemovedShortcutPaths) {
                        SafeRestoreShortcut(shortcutPath);
                    }
                    SafeCreateDefaultShortcut(Context.FileSystem.UserProgramsFolderPath);
                }
                else if (update) {
                    SafeRenameExistingLegacyShortcut(Context.FileSystem.UserDesktopFolderPath);
                    SafeRenameExistingLegacyShortcut(Context.FileSystem.UserProgramsFolderPath);
                }
                // Pinned taskbar entries and legacy shortcut names are fixed in every branch,
                // keyed by the manifest's simplified application name and broker name hash.
                TaskBarShortcut.TryFixPinned(Context.Manifest.ImmutableSimplifiedApplicationName, Context.Manifest.ImmutableSimplifiedBrokerNameHash);
                TaskBarShortcut.TryFixLegacyShortcutNames(Context.Manifest.ImmutableSimplifiedApplicationName, Context.Manifest.ImmutableSimplifiedBrokerNameHash);
                SafeRemovePreviousVersions();
            }
            Logger.Info("Installation completed");

            // Only an update passes a message about starting the new version; a first install
            // passes null.
            RunApplicationIfNeeded(update
                ? SetupStrings.FinishUpdateAndStartNewVersion
                : null);
        }

        private void UninstallClickOnce(IUninstallSection uninstallSection, out ClickOnceShortcuts clickOnceShortcuts) {
            var clickOnceUninstaller = new ClickOnceUninstaller(Context.FileSystem);
            clickOnceUninstaller.Uninstall(uninstallSection, out clickOnceShortcuts);
        }

        /// <summary>
        /// Looks up the ClickOnce uninstall entry by the manifest's ClickOnce assembly name and
        /// returns true only when one was found.
        /// </summary>
        private bool TryFindClickOnceInstallation(out IUninstallSection uninstallSection) {
            uninstallSection = ClickOnceUninstaller.FindUninstallSection(Context.Manifest.ClickOnceAssemblyName);
            return uninstallSection != null;
        }
    }
}
