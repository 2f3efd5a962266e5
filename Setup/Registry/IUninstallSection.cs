/*
 * Reads, writes and deletes one product's uninstall registry entry.
 */
namespace zaldeRia.Setup.Registry;

public interface IUninstallSection {
	bool Exists { get; }
	Version DisplayVersion { get; }
	string GetValue(string name);
	void SetValue(string name, object value);
	void Delete();
}
