/*
 * Lists and deletes the version-named subfolders of the product folder. Names that don't parse as
 * a version are skipped, and the manifest's version is kept unless removal is enforced.
 */
namespace zaldeRia.Setup;

public class ProductFolderManager(string productFolderPath, Version manifestVersion) {
	public Version[] GetExistingVersions() {
		if (!Directory.Exists(productFolderPath)) return [];
		return Directory.GetDirectories(productFolderPath)
			.Select(path => Version.TryParse(Path.GetFileName(path), out var version) ? version : null)
			.Where(version => version != null).ToArray();
	}

	public void RemoveVersion(Version version, bool enforce = false) {
		if (!enforce && version == manifestVersion) return;
		Directory.Delete(Path.Combine(productFolderPath, version.ToString()), true);
	}
}
