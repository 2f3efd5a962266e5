/*
 * A log sink with an information level and an error level that carries the exception.
 */
namespace zaldeRia.Setup.Diagnostic;

public interface ISetupLogger {
	void Info(string message);
	void Error(string message, Exception exception);
}
