using System;
using System.Linq;
using System.Collections.Generic;
using log4net;
using System.Diagnostics.CodeAnalysis;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// Basic information about the ELO plugin.
    /// </summary>
    public class ELOPlugin : IEquatable<ELOPlugin>
    {
        // Properties

        /// <summary>
        /// Gets or sets the name of the ELO plugin.
        /// </summary>
        /// <value>
        /// The name of the plugin
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the versions.
        /// </summary>
        /// <value>
        /// The versions.
        /// </value>
        public Dictionary<string,string> Versions { get; set; } = new Dictionary<string,string>(StringComparer.CurrentCultureIgnoreCase);
        // Methods
        
        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(ELOPlugin other)
        {
            if (other != null && !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(other.Name))
                return string.Compare(Name, other.Name) == 0;
            return false;
        }

        /// <summary>
        /// Gets the maximum version of the plugin
        /// </summary>
        /// <returns></returns>
        public string GetMaxVersion()
        {
            if (Versions.Count > 0)
            {
                List<Version> versions = Versions.Keys.Select(i => new Version(i)).ToList();
                versions.Sort();
                return versions[versions.Count-1].ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
