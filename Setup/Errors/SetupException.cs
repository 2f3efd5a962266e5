/*
 * Carries a SetupError out of a scenario; SilentEngine.Run unwraps it into a result.
 */
namespace zaldeRia.Setup.Errors;

public class SetupException(SetupError error) : Exception(error.Message) {
	public SetupError Error { get; } = error;
}
