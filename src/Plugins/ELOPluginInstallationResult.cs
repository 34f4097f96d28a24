using log4net;
using System;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// Result of a plugin installation operation.
    /// </summary>
    public class ELOPluginInstallationResult
    {
        /// <summary>
        /// Gets or sets the installed plugins.
        /// </summary>
        /// <value>
        /// The plugins installed.
        /// </value>
        public List<ELOPlugin> PluginsInstalled { get; set; } = new List<ELOPlugin>();

        /// <summary>
        /// Gets or sets the updated plugins.
        /// </summary>
        /// <value>
        /// The plugins updated.
        /// </value>
        public List<ELOPlugin> PluginsUpdated { get; set; } = new List<ELOPlugin>();
        /// <summary>
        /// Gets or sets a value indicating whether a restart of the Index Server is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if restart required; otherwise, <c>false</c>.
        /// </value>
        public bool RestartRequired { get; set; }
    }
}
