/*
 * Builds the setup context from the manifest. The uninstall registry entry and the product folder
 * both derive from the same application name and broker hash, so they refer to the same
 * installation.
 */
using zaldeRia.Setup.Metadata;
using zaldeRia.Setup.Registry;
using zaldeRia.Setup.Statistics;

namespace zaldeRia.Setup.Scenarios;

public class SetupContext : ISetupContext {
	public SetupContext(Manifest manifest, SetupArgs setupArgs, ISetupReportEngine reportEngine) {
		string name = manifest.ImmutableSimplifiedApplicationName, hash = manifest.ImmutableSimplifiedBrokerNameHash;
		Manifest = manifest;
		UninstallSection = Registry.UninstallSection.OfProduct(name, hash);
		FileSystem = new(name, hash);
	}

	public Manifest Manifest { get; }
	public IUninstallSection UninstallSection { get; }
	public SetupFileSystem FileSystem { get; }
}
