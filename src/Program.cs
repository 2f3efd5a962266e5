/*
 * Entry point: hooks embedded-assembly resolution, then returns Runner's exit code.
 */
using System;

namespace zaldeRia.Setup.Install
{
	internal static class Program
	{
		[STAThread]
		public static Int32 Main(String[] args)
		{
			AssemblyResolver.Initialize();
			return Runner.Run(args);
		}
	}
}
