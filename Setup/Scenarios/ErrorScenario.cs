/*
 * Does nothing but throw the given error, so the engine reports it as the setup's result.
 */
using zaldeRia.Setup.Engines;
using zaldeRia.Setup.Errors;

namespace zaldeRia.Setup.Scenarios;

public class ErrorScenario(SetupError error, ISetupContext setupContext, ISetupEngine setupEngine) : SetupScenarioBase(setupContext, setupEngine) {
	public override void Prepare() { }
	public override void Run() => throw new SetupException(error);
}
