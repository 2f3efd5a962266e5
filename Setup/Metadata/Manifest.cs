/*
 * Product metadata deserialized by XmlSerializer from an XML resource embedded in the executing
 * assembly. GetVersion parses the Version field and throws if it is not a valid version.
 */
using System.Reflection;
using System.Xml.Serialization;

namespace zaldeRia.Setup.Metadata;

public class Manifest {
	public string ProductName, Version, BrokerName, UrlPrefix, ClickOnceAssemblyName, ImmutableSimplifiedApplicationName, ImmutableSimplifiedBrokerNameHash;

	public System.Version GetVersion() => System.Version.Parse(Version);

	public static Manifest GetFromExecutingAssembly() =>
		(Manifest)new XmlSerializer(typeof(Manifest)).Deserialize(Assembly.GetExecutingAssembly().GetManifestResourceStream("zaldeRia.Setup.Metadata.Manifest.xml"));
}
