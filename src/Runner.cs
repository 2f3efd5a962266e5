/*
 * Runs one setup session and returns its error code as the process exit code. It logs the
 * arguments and environment, then builds a context from the embedded manifest, the parsed
 * arguments and a report engine. The silent flag picks the engine, and a comparison of installed
 * and manifest versions picks the scenario. The engine executes the scenario and is disposed
 * afterwards.
 */
using System;
using System.Text;
using zaldeRia.Setup.Engines;
using zaldeRia.Setup.Diagnostic;
using zaldeRia.Setup.Errors;
using zaldeRia.Setup.Metadata;
using zaldeRia.Setup.Statistics;
using zaldeRia.Setup.Scenarios;
using zaldeRia.Setup.Install.Scenarios;
using zaldeRia.Setup.Web;
using System.Threading.Tasks;

namespace zaldeRia.Setup.Install
{
	public static class Runner
	{
		public static Int32 Run(String[] args)
		{
			ISetupLogger logger = SetupLoggerFactory.GetClassLogger(nameof(Runner));
			// Logged before parsing, so the raw input is recorded even if SetupArgs rejects it.
			LogRawCommandLineArgs(logger, args);

			SetupArgs setupArgs		= new SetupArgs(args, logger);
			Manifest manifest		= Manifest.GetFromExecutingAssembly();

			TlsProtocolsSettings.SetSupportedTlsProtocols();

			Task task = null;
			try
			{
                LogEnvironmentInfo(logger, manifest);

				ISetupReportEngine setupReportEngine	= new SetupReportEngine();
				ISetupContext setupContext				= new SetupContext(manifest, setupArgs, setupReportEngine);
				// The using block disposes the engine after Execute, after its error code has been
				// read.
				using (ISetupEngine setupEngine = CreateEngine(setupArgs, setupContext))
				{
					ISetupScenario setupScenario	= CreateScenario(setupContext, setupEngine);
					SetupError setupError			= setupEngine.Execute(setupScenario);

                    return setupError.Code;
                }
			}
			finally
			{
				task?.Wait();
			}
		}

		private static void LogRawCommandLineArgs(ISetupLogger logger, String[] args)
		{
			StringBuilder argLog = new StringBuilder("Command line args:");
			for (Int32 i = 0; i < args.Length; i++)
			{
				argLog.AppendLine(string.Format("[{0}]: {1}", i, args[i]));
			}
			logger.Info(argLog.ToString());
		}

        private static void LogEnvironmentInfo(ISetupLogger logger, Manifest manifest)
        {
            DotNetVersionsDetector dotNetVersionsDetector           = new DotNetVersionsDetector();
            ISetupOperationSystemInfoProvider opSystemInfoProvider  = new SetupOperationSystemInfoProvider();

            logger.Info("Starting Installer...");
            logger.Info("Setup version: " + manifest.ProductName + " " + manifest.Version);
            logger.Info(".NET Framework Version: " + dotNetVersionsDetector.GetLatestVersion().Version);
            logger.Info("OS Version: " + opSystemInfoProvider.FriendlyName + " " + opSystemInfoProvider.VersionName);
            logger.Info("BrokerName: " + manifest.BrokerName);
            logger.Info("ImmutableSimplifiedNameHash: " + manifest.ImmutableSimplifiedBrokerNameHash);
            logger.Info("UrlPrefix: " + manifest.UrlPrefix);
        }

        private static ISetupScenario CreateScenario(ISetupContext setupContext, ISetupEngine setupEngine)
		{
			// When the engine reports false, a SetupInProgress error scenario is returned without
			// any version comparison.
			if (!setupEngine.IsSingleInstanceRunning)
			{
				return new ErrorScenario(SetupError.SetupInProgress, setupContext, setupEngine);
			}

			Version manifestVersion = setupContext.Manifest.GetVersion();
            Version installedVersion = setupContext.UninstallSection.DisplayVersion;
            // Example: manifest 1.3.0 with nothing installed (null) or 1.2.0 installed gives
            // install; 1.4.0 installed gives HigherVersionInstalled; 1.3.0 installed gives repair.
            if (installedVersion == null || installedVersion < manifestVersion) // MAN is greater
            {
                return new InstallScenario(setupContext, setupEngine);
            }
            else if (installedVersion > manifestVersion) // Inst is greater
			{
				return new ErrorScenario(SetupError.HigherVersionInstalled, setupContext, setupEngine);
			}
			else // Manifest == Installed
			{
				return new RepairScenario(setupContext, setupEngine);
			}
		}

		private static ISetupEngine CreateEngine(SetupArgs setupArgs, ISetupContext setupContext)
		{
			// Silent mode gets the non-interactive engine; every other run gets the interactive
			// one.
			if (setupArgs.IsSilent)
			{
				return new SilentEngine(setupContext);
			}
			else
			{
				return new InteractiveEngine(setupContext);
			}
		}

    }
}
