/*
 * Per-run data shared by scenarios: the manifest, the uninstall entry and the file paths.
 */
using zaldeRia.Setup.Metadata;
using zaldeRia.Setup.Registry;

namespace zaldeRia.Setup.Scenarios;

public interface ISetupContext {
	Manifest Manifest { get; }
	IUninstallSection UninstallSection { get; }
	SetupFileSystem FileSystem { get; }
}
