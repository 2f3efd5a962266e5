/*
 * A two-step scenario; SilentEngine.Execute calls Prepare, then Run.
 */
namespace zaldeRia.Setup.Scenarios;

public interface ISetupScenario {
	void Prepare();
	void Run();
}
