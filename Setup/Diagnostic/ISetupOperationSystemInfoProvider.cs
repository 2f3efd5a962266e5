/*
 * Supplies the operating system's display name and version text.
 */
namespace zaldeRia.Setup.Diagnostic;

public interface ISetupOperationSystemInfoProvider {
	string FriendlyName { get; }
	string VersionName { get; }
}
