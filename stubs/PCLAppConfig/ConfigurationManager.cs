// Stand-in for PCLAppConfig.ConfigurationManager: AppSettings from the <appSettings> of the App.config stream given to
// Initialise; a missing key gives null.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;

namespace PCLAppConfig
{
    public static class ConfigurationManager
    {
        static NameValueCollection appSettings;

        public static NameValueCollection AppSettings =>
            appSettings ?? throw new InvalidOperationException("PCLAppConfig: ConfigurationManager.Initialise n'a pas été appelé.");

        public static void Initialise(Stream appConfig)
        {
            var settings = new NameValueCollection();
            foreach (var add in XDocument.Load(appConfig).Root.Element("appSettings").Elements("add"))
                settings[(string)add.Attribute("key")] = (string)add.Attribute("value");
            appSettings = settings;
        }
    }
}
