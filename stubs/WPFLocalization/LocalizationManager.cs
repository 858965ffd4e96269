// Stand-in for WPFLocalization, which no registry serves here: the UI culture and the strings of
// the program's Properties/Resources.resx (and its culture variants).
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace WPFLocalization
{
    public static class LocalizationManager
    {
        private static ResourceManager resourceManager;

        /// <summary>
        /// The culture the strings are looked up in; setting it also sets the UI thread's
        /// CurrentUICulture.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set { Thread.CurrentThread.CurrentUICulture = value; }
        }

        /// <summary>
        /// The entry assembly's Properties.Resources.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    resourceManager = new ResourceManager(entry.GetName().Name + ".Properties.Resources", entry);
                }
                return resourceManager;
            }
        }
    }
}
