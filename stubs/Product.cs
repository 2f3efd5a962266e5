// Stand-in for the product's programs and the WebView2 bootstrapper: prints its name and arguments.
using System;
using Microsoft.Win32;

static class Product {
	static void Main(string[] args) {
		Console.WriteLine(AppDomain.CurrentDomain.FriendlyName + " " + string.Join(" ", args));
		if (Array.IndexOf(args, "/install") >= 0) {
			Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", "pv", "1.0");
		}
	}
}
