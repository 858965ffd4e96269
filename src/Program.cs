/*
 * Starts the WPF application after hooking assembly resolution, so dependent DLLs embedded as
 * manifest resources can be loaded from memory when they are not found on disk.
 */
using System;
using System.IO;
using System.Reflection;

namespace TELTENO
{
    class Program
    {
        [STAThread]
        public static void Main()
        {
            // The handler is attached before App.Main, so assembly loads requested during startup
            // already reach it.
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
            App.Main();
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = new AssemblyName(args.Name);

            var path = assemblyName.Name + ".dll";
            // A culture-specific request, for example name Foo with culture de, looks for the
            // resource de\Foo.dll. Neutral requests look for Foo.dll.
            if (assemblyName.CultureInfo != null && assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture) == false)
            {
                path = String.Format(@"{0}\{1}", assemblyName.CultureInfo, path);
            }

            using (Stream stream = executingAssembly.GetManifestResourceStream(path))
            {
                // Returning null lets the load fail as it would without the handler.
                if (stream == null)
                    return null;

                byte[] assemblyRawBytes = new byte[stream.Length];
                stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
                return Assembly.Load(assemblyRawBytes);
            }
        }
    }
}
