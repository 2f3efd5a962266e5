/*
 * Hands out named loggers that all append timestamped lines, with level and name, to one log file
 * in the temp folder. Errors are followed by the exception text, and a shared lock serialises
 * writes from every thread in the process.
 */
namespace zaldeRia.Setup.Diagnostic;

public static class SetupLoggerFactory {
	static readonly string LogFilePath = Path.Combine(Path.GetTempPath(), "zaldeRia.Setup.log");
	static readonly object fileLock = new object();

	public static ISetupLogger GetClassLogger(string name) => new FileLogger(name);

	class FileLogger(string name) : ISetupLogger {
		public void Info(string message) => Write("INFO", message);
		public void Error(string message, Exception exception) => Write("ERROR", message + Environment.NewLine + exception);

		void Write(string level, string message) {
			lock (fileLock) File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {name}: {message}{Environment.NewLine}");
		}
	}
}
