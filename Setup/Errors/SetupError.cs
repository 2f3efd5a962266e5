/*
 * A fixed set of setup results, codes 0 to 6, each with a message from the string resources. No
 * equality is defined, so results compare by reference against these static instances.
 */
using zaldeRia.Setup.Properties;

namespace zaldeRia.Setup.Errors;

public class SetupError(int code, string message) {
	public static readonly SetupError
		Success = new(0, SetupStrings.Error_Success),
		Unknown = new(1, SetupStrings.Error_Unknown),
		Cancelled = new(2, SetupStrings.Error_Cancelled),
		SetupInProgress = new(3, SetupStrings.Error_SetupInProgress),
		HigherVersionInstalled = new(4, SetupStrings.Error_HigherVersionInstalled),
		SameVersionInstalled = new(5, SetupStrings.Error_SameVersionInstalled),
		AnotherZaldeRiaInstanceIsRunning = new(6, SetupStrings.Error_AnotherZaldeRiaInstanceIsRunning);

	public int Code { get; } = code;
	public string Message { get; } = message;
}
