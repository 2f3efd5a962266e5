// Stand-in for the Windows Script Host shortcut: a text file holding its target.
namespace IWshRuntimeLibrary;

public interface IWshShortcut {
	string TargetPath { get; set; }
	void Save();
}

public class WshShell {
	public IWshShortcut CreateShortcut(string path) => new Shortcut(path);

	class Shortcut(string path) : IWshShortcut {
		public string TargetPath { get; set; } = File.Exists(path) ? File.ReadAllText(path) : "";
		public void Save() => File.WriteAllText(path, TargetPath);
	}
}
