/*
 * Replaces the process-wide allowed protocols for later web requests with TLS 1.2 and 1.3.
 */
using System.Net;

namespace zaldeRia.Setup.Web;

public static class TlsProtocolsSettings {
	public static void SetSupportedTlsProtocols() {
		ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
	}
}
