/*
 * Wraps an Index Server PackageData, exposing its fields as properties and adding helpers that
 * build namespaced aspect names and resolve package levels. BuildAspectName feeds NewAspect, which
 * prefixes a name with Namespace and derives a translation key from it. The level helpers read the
 * levels list of the wrapped data and turn a level given by number, name or GUID into its GUID.
 */
using EloixClient.IndexServer;
using System;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOPackage
    {
        private PackageData m_packageData = null;
        private ELOIXWrapper m_ixWrapper = null;

        public ELOPackage(PackageData innerPackage = null, ELOIXWrapper ixWrapper = null)
        {
            // A null package is replaced by an empty PackageData, so the properties work on a
            // fresh wrapper.
            if (innerPackage != null)
                m_packageData = innerPackage;
            else
                m_packageData = new PackageData();
            m_ixWrapper = ixWrapper;
        }

        public string Description
        {
            get
            {
                return m_packageData.description;
            }
            set
            {
                m_packageData.description = value;
            }
        }
        public string Name
        {
            get
            {
                return m_packageData.name;
            }
            set
            {
                m_packageData.name = value;
            }
        }
        public string Guid
        {
            get
            {
                return m_packageData.guid;
            }
            set
            {
                m_packageData.guid = value;
            }
        }
        public string Maintainer
        {
            get
            {
                return m_packageData.maintainer;
            }
            set
            {
                m_packageData.maintainer = value;
            }
        }
        public string Namespace
        {
            get
            {
                return m_packageData.@namespace;
            }
            set
            {
                m_packageData.@namespace = value;
            }
        }

        public PackageData InnerPackage
        {
            get
            {
                return m_packageData;
            }
            set
            {
                m_packageData = value;
            }
        }

        public bool HasLevelData
        {
            get
            {
                if (m_packageData != null)
                {
                    if (m_packageData.levels != null && m_packageData.levels.Count > 0)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Upper-cases the name and adds "Namespace." unless it is already present, so with
        /// Namespace "CRM" both "order" and "crm.order" give "CRM.ORDER". The prefix test runs on
        /// the upper-cased name, so an existing prefix is recognised only when Namespace is in
        /// upper case.
        /// </summary>
        public string BuildAspectName(string aspectName)
        {
            aspectName = aspectName.ToUpper();
            if (!aspectName.StartsWith(Namespace + "."))
            {
                aspectName = Namespace + "." + aspectName;
            }
            return aspectName;
        }
        public ELOAspect NewAspect(string aspectName = null)
        {
            var result = new ELOAspect(null, null);
            if (!string.IsNullOrEmpty(aspectName))
            {
                aspectName = BuildAspectName(aspectName);
                result.Name = aspectName;
                // The translation key inserts ".ASPECT." after the namespace, so "CRM.ORDER" gives
                // "CRM.ASPECT.ORDER".
                result.TranslationKey = Namespace + ".ASPECT." + aspectName.Substring(Namespace.Length + 1);
            }
            // Package is set even when no name was given.
            result.Package = this;
            return result;
        }
        public string[] GetLevelIdList()
        {
            if (HasLevelData)
            {
                // Returns the level numbers as strings; a package without levels throws
                // ArgumentException.
                return m_packageData.levels.Select(i => i.level.ToString()).ToArray();
            }
            else
            {
                throw new ArgumentException("No level data present in this package");
            }
        }

        public string GetLevelId(string level, bool throwErrorOnMissing = true)
        {
            string result = null;
            if (m_packageData.levels != null && m_packageData.levels.Count > 0)
            {
                var idNameAndGuid = new IdNameGuid(level);
                PackageLevelData data = null;
                // IdNameGuid decides which field to match, tried in the order ID, name, GUID;
                // names compare case-sensitively. The GUID of the first matching level is
                // returned.
                if (idNameAndGuid.HasID) data = m_packageData.levels.FirstOrDefault(i => i.level == idNameAndGuid.ID);
                else if (idNameAndGuid.HasName) data = m_packageData.levels.FirstOrDefault(i => i.name == idNameAndGuid.Name);
                else if (idNameAndGuid.HasGUID) data = m_packageData.levels.FirstOrDefault(i => i.guid == idNameAndGuid.GUID);
                if (data != null)
                {
                    result = data.guid;
                }
                else
                {
                    // A miss yields null when throwErrorOnMissing is false, but an empty or
                    // missing levels list throws ArgumentNullException whatever the flag.
                    if (throwErrorOnMissing)
                        throw new ArgumentException("Cannot resolve level by name/id/guid --> " + level + " (Package: " + m_packageData.name + ", LevelCount: " + m_packageData.levels.Count.ToString() + ")");
                }
            }
            else
            {
                throw new ArgumentNullException("m_packageData::levels is empty. Cannot resolve level GUID because of empty list");
            }
            return result;
        }
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Compares only level GUIDs, ignoring case, so a level number or name never matches; false
        /// comes back when there are no levels.
        /// </summary>
        public bool HasLevelId(string levelIdOrGuid)
        {
            bool result = false;
            if (HasLevelData)
            {
                PackageLevelData data = null;
                // Look for a level whose GUID matches levelIdOrGuid
                data = m_packageData.levels.FirstOrDefault(i => string.Compare(i.guid, levelIdOrGuid, true) == 0);
                if (data != null)
                    result = true;
            }
            return result;
        }
    }
}
