/*
 * An empty implementation of the reporting engine interface.
 */
namespace zaldeRia.Setup.Statistics;

public class SetupReportEngine : ISetupReportEngine {
}
