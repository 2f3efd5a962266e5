/*
 * The reporting engine interface; it declares no members.
 */
namespace zaldeRia.Setup.Statistics;

public interface ISetupReportEngine {
}
