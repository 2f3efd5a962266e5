/*
 * Runs a scenario and gives it the hooks the user sees: cancel state, progress bars, and an
 * optional launch action offered after setup.
 */
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Progress;
using zaldeRia.Setup.Scenarios;

namespace zaldeRia.Setup.Engines;

public interface ISetupEngine : IDisposable {
	bool IsSingleInstanceRunning { get; }
	bool IsCancelled { get; }
	SetupError Execute(ISetupScenario scenario);
	void EnableCancel();
	void DisableCancel();
	void EnableLaunch(string title, string description, Action action);
	void DisableLaunch();
	SetupProgress CreateProgress(string caption);
}
