/*
 * Supplies two fixed application names and a configuration folder path under the machine-wide data
 * folder, creating that folder when it is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public class ELOConfigGlobals
    {
        public string[] GetAppNames()
        {
            List<string> appNames = new List<string>();
            appNames.Add("ELO");
            appNames.Add("XPO");
            return appNames.ToArray();
        }

        /// <summary>
        /// The base folder comes from the ProgramData environment variable, or from the user's
        /// ApplicationData folder when that variable is empty. A non-empty appName gives
        /// base\appName instead of base\ECM\Config. Any call can create the folder on disk.
        /// </summary>
        public static string GetConfigPath(string vendorName = null, string appName = null)
        {

            if (string.IsNullOrEmpty(vendorName))
                vendorName = "Belveza";

            string commonAppDataPath = System.Environment.GetEnvironmentVariable("ProgramData");
            if (string.IsNullOrEmpty(commonAppDataPath))
                commonAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            string configPath = Path.Combine(commonAppDataPath, "ECM", "Config");
            if (!string.IsNullOrEmpty(appName))
                configPath = Path.Combine(commonAppDataPath, appName);


            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            return configPath;
        }
    }
}
