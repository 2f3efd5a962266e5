/*
 * Accepts only "/silent", in any case, which sets IsSilent; any other argument is logged and
 * throws ArgumentException.
 */
using zaldeRia.Setup.Diagnostic;

namespace zaldeRia.Setup;

public class SetupArgs {
	public SetupArgs(string[] args, ISetupLogger logger) {
		foreach (var arg in args) {
			if (!string.Equals(arg, "/silent", StringComparison.OrdinalIgnoreCase)) {
				var message = "Unknown argument: " + arg;
				logger.Info(message);
				throw new ArgumentException(message);
			}
			IsSilent = true;
		}
	}

	public bool IsSilent { get; }
}
