/*
 * Discovers and writes IX connection profiles in two directories. The first is a fixed subfolder
 * of the common application-data folder; the second is ELOConfigGlobals.GetConfigPath, whose
 * profiles take their app name from their parent folder. GetProfiles scans both recursively and
 * keeps .xml and .json files whose config loads and names an absolute http or https Index Server
 * URL. NewProfile binds a profile to this manager, and WriteProfile saves into the first directory
 * flagged as holding app names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public class ELOIXProfileManager
    {
        /// <summary>
        /// The order matters: GetProfileDir returns the first entry, and WriteProfile uses the
        /// first entry that has ContainsAppNames set.
        /// </summary>
        List<ELOIXProfileDir> m_profileDirs = new List<ELOIXProfileDir>();

        public ELOIXProfileManager()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            m_profileDirs.Add(new ELOIXProfileDir { FullName = Path.Combine(folder, "Belveza", "SylerixPS4ELO", "Profiles")});
            m_profileDirs.Add(new ELOIXProfileDir { FullName = ELOConfigGlobals.GetConfigPath(), ContainsAppNames = true });
        }

        public string GetProfileDir()
        {
            if (m_profileDirs.Count > 0)
                return m_profileDirs[0].FullName;

            return null;
        }

        public List<ELOIXProfile> GetProfiles()
        {
            List<ELOIXProfile> profileList = new List<ELOIXProfile>();

            foreach (ELOIXProfileDir profileDirItem in m_profileDirs)
            {
                DirectoryInfo di = new DirectoryInfo(profileDirItem.FullName);

                if (di.Exists)
                {
                    // Includes every subfolder. An unreadable subfolder makes GetFiles throw, and
                    // that aborts the whole scan.
                    FileInfo[] files = di.GetFiles("*.*", SearchOption.AllDirectories);
                    foreach (FileInfo fi in files)
                    {
                        if (!IsSupportedProfileFile(fi))
                        {
                            continue;
                        }

                        string appName = "ELO";
                        if (profileDirItem.ContainsAppNames)
                        {
                            // Uses the immediate parent folder's name: "<configPath>/Sales/a.xml"
                            // gets "Sales", and a profile directly in the root gets the root
                            // folder's name.
                            appName = Path.GetFileName(fi.DirectoryName);
                        }

                        ELOIXProfile profile = new ELOIXProfile();
                        profile.FileName = fi.FullName;
                        profile.AppName = appName;

                        if (IsValidProfile(profile))
                            profileList.Add(profile);
                    }
                }
            }

            return profileList;
        }

        private static bool IsSupportedProfileFile(FileInfo file)
        {
            // The extension check ignores case, so "A.XML" is accepted, while ".xml.bak" is not.
            return file != null &&
                (String.Equals(file.Extension, ".xml", StringComparison.OrdinalIgnoreCase) ||
                 String.Equals(file.Extension, ".json", StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsValidProfile(ELOIXProfile profile)
        {
            try
            {
                IELOIXConfig config = profile == null ? null : profile.GetConfig();
                Uri indexServerUri;

                // Rejects profiles whose config is null, has a relative URL or uses another scheme
                // such as ftp. Any exception thrown while loading also counts as invalid.
                return config != null &&
                    Uri.TryCreate(config.IndexServerURL, UriKind.Absolute, out indexServerUri) &&
                    (indexServerUri.Scheme == Uri.UriSchemeHttp || indexServerUri.Scheme == Uri.UriSchemeHttps);
            }
            catch
            {
                return false;
            }
        }

        public ELOIXProfile NewProfile(string appName = null)
        {
            // A null or empty app name falls back to "ELO".
            if (String.IsNullOrEmpty(appName))
                appName = "ELO";

            ELOIXProfile newProfile = new ELOIXProfile(this);
            newProfile.AppName = appName;

            return newProfile;
        }

        public void WriteProfile(ELOIXProfile profile, object configObj)
        {
            // Picks the config-path directory; if no directory is flagged, nothing is written.
            ELOIXProfileDir profileDir = (from i in m_profileDirs where i.ContainsAppNames select i).FirstOrDefault();
            if (profileDir != null)
            {
                profile.SaveConfig(configObj, profileDir);
            }
        }
    }
}
