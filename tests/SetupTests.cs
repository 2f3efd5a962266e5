/*
 * End-to-end tests of the setup against the real current-user registry and a temp folder that the
 * XDG variables make the user's desktop and data folders. Each test starts from a wiped state, and
 * a local HTTP listener serves a package whose programs contain their own names. Assertions read a
 * shortcut's target as its text and identify program copies by their content.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Windows.Forms;
using Xunit;
using zaldeRia.Setup.Engines;
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Install;
using zaldeRia.Setup.Install.Scenarios;
using zaldeRia.Setup.Metadata;
using zaldeRia.Setup.Scenarios;
using static System.IO.Path;

namespace zaldeRia.Setup.Tests;

using Registry = Microsoft.Win32.Registry;

// One class, so that the tests never run at once.
public class SetupTests : IDisposable {
	/// <summary>
	/// Product matches the key that UninstallSection.OfProduct builds; Lnk is the default shortcut
	/// name the tests expect.
	/// </summary>
	const string Hkcu = @"HKEY_CURRENT_USER\", Key = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\", Product = Key + "zaldeRia_7c3f09a2", Lnk = "/zaldeRia Trader.lnk";
	static readonly string Home = GetTempPath() + "zaldeRia.Setup.Tests", Log = GetTempPath() + "zaldeRia.Setup.log", Programs = Home + "/Microsoft/Windows/Start Menu/Programs";
	static readonly string Folder = Home + "/zaldeRia/7c3f09a2", Launcher = Folder + "/zaldeRia.exe";
	static readonly string[] Silent = { "/silent" };
	static ISetupContext Context => new SetupContext(Manifest.GetFromExecutingAssembly(), null, null);

	public SetupTests() {
		// Mono reads the user's folders from these variables.
		foreach (var name in new[] { "XDG_DESKTOP_DIR", "XDG_CONFIG_HOME", "XDG_DATA_HOME" }) Environment.SetEnvironmentVariable(name, Home);
		Dispose();
		// A pv value under the client key makes the setup skip the WebView2 download.
		Registry.SetValue(Hkcu + @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", "pv", "1");
	}

	public void Dispose() {
		// Missing keys are ignored, so Dispose also works before any test has run.
		foreach (var key in new[] { Product, Key + "Old", Key + "Other", @"Software\Microsoft\EdgeUpdate" }) Registry.CurrentUser.DeleteSubKeyTree(key, false);
		if (Directory.Exists(Home)) Directory.Delete(Home, true);
		File.Delete(Log);
	}

	static string Registered(string name) => Registry.GetValue(Hkcu + Product, name, null)?.ToString();

	static string Read(string path) => File.ReadAllText(path);

	static void Write(string path, string text = "") {
		Directory.CreateDirectory(GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	// Every request gets the package, whose programs hold their names.
	static HttpListener Serve() {
		foreach (var name in new[] { "zaldeRia.exe", "Launcher.exe", "Uninstall.exe" }) Write(Home + "/package/" + name, name);
		ZipFile.CreateFromDirectory(Home + "/package", Home + "/2.1.zip");
		var listener = new HttpListener();
		listener.Prefixes.Add("http://localhost:8125/");
		listener.Start();
		// Every request, whatever its URL, gets the same zip.
		Task.Run(() => {
			while (true) listener.GetContext().Response.Close(File.ReadAllBytes(Home + "/2.1.zip"), false);
		});
		return listener;
	}

	// Nothing serves the package, so the install fails.
	[Fact]
	public void ExeAloneLogsAndReturnsTheScenarioCode() {
		var exe = Home + "/setup.exe";
		Write(exe);
		// Runs the assembly holding Runner as a standalone setup.exe. With nothing listening on
		// the port, the download fails and the exit code is 1, Unknown.
		File.Copy(typeof(Runner).Assembly.Location, exe, true);
		var process = Process.Start(exe, "/silent");
		process.WaitForExit();
		Assert.Equal(1, process.ExitCode);
		Assert.Matches(@"\[0\]: /silent(.|\n)*UrlPrefix: http://localhost:8125/", Read(Log));
		Assert.Null(Registered("DisplayName"));
	}

	[Fact]
	public void SecondSetupIsRefused() {
		// The engine held here owns the lock file, so Runner returns 3, SetupInProgress.
		using (new SilentEngine(Context)) Assert.Equal(3, Runner.Run(Silent));
	}

	[Fact]
	public void UnknownArgumentIsRefused() {
		// The exception escapes Runner instead of becoming a code, after being logged.
		Assert.Throws<ArgumentException>(() => Runner.Run(new[] { "/bogus" }));
		Assert.Contains("Unknown argument: /bogus", Read(Log));
	}

	[Fact]
	public void FreshInstall() {
		using (Serve()) Assert.Equal(0, Runner.Run(Silent));
		// The launcher and uninstaller come from the package, and the entry records version 2.1
		// and IsNetworkDeployed.
		Assert.Equal(new[] { "Launcher.exe", "Uninstall.exe", "2.1", "1" }, new[] { Read(Launcher), Read(Folder + "/Uninstall.exe"), Registered("DisplayVersion"), Registered("IsNetworkDeployed") });
		Assert.Equal(new[] { Launcher, Launcher }, new[] { Read(Home + Lnk), Read(Programs + Lnk) });
	}

	[Fact]
	public void UpdateFixesShortcuts() {
		// Simulates version 2.0 installed, with a legacy-named desktop shortcut and a pinned one
		// targeting the 2.0 executable.
		Registry.SetValue(Hkcu + Product, "DisplayVersion", "2.0");
		Write(Home + "/zaldeRia.lnk", Launcher);
		var pinned = Home + "/Microsoft/Internet Explorer/Quick Launch/User Pinned/TaskBar";
		Write(pinned + "/zaldeRia.lnk", Folder + "/2.0/zaldeRia.exe");
		Write(Folder + "/2.0/zaldeRia.exe");
		using (Serve()) Assert.Equal(0, Runner.Run(Silent));
		Assert.Equal(new[] { "2.1", Launcher, Launcher }, new[] { Registered("DisplayVersion"), Read(Home + Lnk), Read(pinned + Lnk) });
		// The update removes the old version folder and adds no start-menu shortcut.
		Assert.False(Directory.Exists(Folder + "/2.0") || File.Exists(Programs + Lnk));
	}

	[Fact]
	public void OwnClickOnceInstallationIsReplaced() {
		// A ClickOnce entry for another assembly, which must survive.
		Registry.SetValue(Hkcu + Key + "Other", "UninstallString", "dfshim.dll,ShArpMaintain Other.application");
		var old = Hkcu + Key + "Old";
		// Matches the dfshim pattern for zaldeRia.application, so this entry is removed.
		Registry.SetValue(old, "UninstallString", "rundll32.exe dfshim.dll,ShArpMaintain zaldeRia.application, Culture=neutral");
		Registry.SetValue(old, "DisplayName", "Old");
		Registry.SetValue(old, "Publisher", "Corp");
		Write(Home + "/Old.appref-ms");
		Write(Programs + "/Corp/Old.appref-ms");
		using (Serve()) Assert.Equal(0, Runner.Run(Silent));
		Assert.Null(Registry.CurrentUser.OpenSubKey(Key + "Old"));
		Assert.NotNull(Registry.CurrentUser.OpenSubKey(Key + "Other"));
		// Each .appref-ms is replaced by a .lnk at the same place, and the default shortcut goes
		// only to the start menu.
		Assert.Equal(new[] { Launcher, Launcher, Launcher }, new[] { Read(Programs + "/Corp/Old.lnk"), Read(Home + "/Old.lnk"), Read(Programs + Lnk) });
		Assert.False(File.Exists(Home + "/Old.appref-ms") || File.Exists(Programs + "/Corp/Old.appref-ms") || File.Exists(Home + Lnk));
	}

	[Fact]
	public void SameVersionRepairAndHigherVersion() {
		using (Serve()) {
			Assert.Equal(0, Runner.Run(Silent));
			// A second install of the same version returns 5.
			Assert.Equal(5, Runner.Run(Silent));
			File.Move(Home + Lnk, Home + "/My.lnk");
			File.Delete(Launcher);
			using (var engine = new ActionEngine()) {
				// Repair reports SameVersionInstalled yet offers a launch action, which in turn
				// offers a new one. Afterwards the launcher is back and the default desktop
				// shortcut exists beside the renamed one.
				Assert.Equal(SetupError.SameVersionInstalled, engine.Execute(new RepairScenario(Context, engine)));
				var repair = engine.Action;
				repair();
				Assert.NotEqual(repair, engine.Action);
			}
		}
		Assert.Equal(new[] { "Launcher.exe", Launcher, Launcher, "2.1" }, new[] { Read(Launcher), Read(Home + "/My.lnk"), Read(Home + Lnk), Registered("DisplayVersion") });
		Registry.SetValue(Hkcu + Product, "DisplayVersion", "3.0");
		// A higher registered version makes setup return 4.
		Assert.Equal(4, Runner.Run(Silent));
	}

	class ActionEngine() : SilentEngine(Context) {
		public Action Action;
		public override void EnableLaunch(string title, string description, Action action) => Action = action;
	}

	[Fact]
	public void WindowShowsTheError() {
		var error = SetupError.HigherVersionInstalled;
		string shown = null;
		var context = Context;
		using (var engine = new InteractiveEngine(context))
		using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true }) {
			// Runs on the UI thread every 100 ms until Close is enabled, which happens once the
			// scenario has finished.
			timer.Tick += (s, e) => {
				var controls = Application.OpenForms[0].Controls;
				var close = (Button)controls.Find("close", true)[0];
				if (!close.Enabled) return;
				shown = controls.Find("message", true)[0].Text;
				close.PerformClick();
			};
			Assert.Equal(error, engine.Execute(new ErrorScenario(error, context, engine)));
		}
		Assert.Equal(error.Message, shown);
	}
}
