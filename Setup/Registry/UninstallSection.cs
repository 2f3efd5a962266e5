/*
 * Works on one subkey of the current user's Uninstall key, opening it afresh for each call. Reads
 * give null when the key or value is missing, SetValue creates the key, and Delete ignores a
 * missing one.
 */
using Microsoft.Win32;

namespace zaldeRia.Setup.Registry;

public class UninstallSection(string key) : IUninstallSection {
	public const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
	static readonly RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
	readonly string keyPath = UninstallKeyPath + @"\" + key;

	/// <summary>
	/// For example, "zaldeRia" and "7c3f09a2" give the key "zaldeRia_7c3f09a2".
	/// </summary>
	public static UninstallSection OfProduct(string applicationName, string brokerNameHash) => new(applicationName + "_" + brokerNameHash);

	public bool Exists => Read(key => key != null);
	public Version DisplayVersion => Version.TryParse(GetValue("DisplayVersion"), out var version) ? version : null;
	public string GetValue(string name) => Read(key => key?.GetValue(name)?.ToString());

	T Read<T>(Func<RegistryKey, T> read) {
		using (var key = currentUser.OpenSubKey(keyPath)) return read(key);
	}

	public void SetValue(string name, object value) {
		using (var key = currentUser.CreateSubKey(keyPath)) key.SetValue(name, value);
	}

	public void Delete() => currentUser.DeleteSubKeyTree(keyPath, false);
}
