/*
 * Runs a scenario without UI. It takes an exclusive lock file in the temp folder, runs Prepare
 * then Run, turns any exception into a SetupError and logs the result. UI hooks do nothing; a
 * launch offer or a progress caption is only logged.
 */
using zaldeRia.Setup.Diagnostic;
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Progress;
using zaldeRia.Setup.Scenarios;

namespace zaldeRia.Setup.Engines;

public class SilentEngine : ISetupEngine {
	readonly FileStream lockFile;

	public SilentEngine(ISetupContext context) {
		Logger = SetupLoggerFactory.GetClassLogger(GetType().Name);
		try {
			// FileShare.None keeps out a second holder in this process, Lock one in another.
			lockFile = new FileStream(Path.Combine(Path.GetTempPath(), "zaldeRia.Setup.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			lockFile.Lock(0, 1);
		} catch (IOException) {
			lockFile?.Dispose();
			lockFile = null;
		}
	}

	protected ISetupLogger Logger { get; }
	public bool IsSingleInstanceRunning => lockFile != null;
	public bool IsCancelled { get; protected set; }

	public virtual SetupError Execute(ISetupScenario scenario) => Run(() => {
		scenario.Prepare();
		scenario.Run();
	});

	/// <summary>
	/// A SetupException yields its own error; anything else is logged with its stack and becomes
	/// Unknown, code 1.
	/// </summary>
	protected SetupError Run(Action action) {
		var error = SetupError.Success;
		try {
			action();
		} catch (SetupException e) {
			error = e.Error;
		} catch (Exception e) {
			Logger.Error("Setup failed", e);
			error = SetupError.Unknown;
		}
		Logger.Info($"Result {error.Code}: {error.Message}");
		return error;
	}

	public virtual void EnableCancel() { }
	public virtual void DisableCancel() { }
	public virtual void EnableLaunch(string title, string description, Action action) => Logger.Info("Not offered: " + title);
	public virtual void DisableLaunch() { }

	public virtual SetupProgress CreateProgress(string caption) {
		Logger.Info(caption);
		return new SetupProgress();
	}

	public virtual void Dispose() => lockFile?.Dispose();
}
