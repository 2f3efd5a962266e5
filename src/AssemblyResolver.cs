/*
 * Resolves assemblies the runtime cannot find by loading them from resources embedded in the
 * executing assembly, once Initialize has hooked the domain's resolve event. The resource name is
 * built from the requested assembly name and culture. Each loaded assembly is cached under that
 * name.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;

namespace zaldeRia.Setup.Install
{
    public static class AssemblyResolver
    {
        /// <summary>
        /// Keyed by resource name, not full assembly name, so requests that differ only in version
        /// share one entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Assembly>
            _assembliesDictionary = new ConcurrentDictionary<string, Assembly>();

        public static void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            AssemblyName name = new AssemblyName(args.Name);
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            string resourceName = name.Name + ".dll";

            // Non-neutral culture assembly
            if (name.CultureInfo != null && !name.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture))
            {
                // A neutral culture such as "de" becomes the current culture name, e.g. "de-DE",
                // giving "de-de\Foo.resources.dll" for Foo.resources.
                string cultureString = name.CultureInfo.IsNeutralCulture
                    ? System.Globalization.CultureInfo.CurrentCulture.Name
                    : name.CultureInfo.Name;

                resourceName = cultureString.ToLower() + "\\" + resourceName;
            }

            // Is in cache?
            Assembly assembly;
            if (_assembliesDictionary.TryGetValue(resourceName, out assembly))
            {
                return assembly;
            }

            // Not in cache, load embedded assembly and store in cache
            using (Stream stream = executingAssembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    // Null tells the runtime this handler has no match.
                    return null;
                }

                // Read and load assembly
                byte[] assemblyData = new byte[ stream.Length ];
                stream.Read(assemblyData, 0, assemblyData.Length);

                assembly = Assembly.Load(assemblyData);

                // If another thread cached first, its instance is returned so callers share one
                // assembly.
                return (_assembliesDictionary.TryAdd(resourceName, assembly) == false)
                    ? _assembliesDictionary[resourceName]
                    : assembly;
            }
        }
    }
}
