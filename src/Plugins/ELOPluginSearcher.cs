using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using log4net;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// This class can be used to search ELO plugins
    /// </summary>
    public class ELOPluginSearcher
    {
        // Fields        
        private string m_inputPath = null;
        private List<ELOPlugin> m_plugins = new List<ELOPlugin>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ELOPluginSearcher" /> class.
        /// </summary>
        /// <param name="inputPath">The input path.</param>
        public ELOPluginSearcher(string inputPath)
        {
            m_inputPath = inputPath;            
            this.Refresh();
        }
        /// <summary>
        /// Gets or sets the input path.
        /// </summary>
        /// <value>
        /// The input path.
        /// </value>
        public string InputPath
        {
            get { return m_inputPath; }
            set { m_inputPath = value; }
        }

        /// <summary>
        /// Gets the plugins.
        /// </summary>
        /// <value>
        /// The plugins.
        /// </value>
        public List<ELOPlugin> Plugins
        {
            get { return m_plugins; }
        }
        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            this.m_plugins.Clear();
            if (!string.IsNullOrEmpty(m_inputPath))
            {
                DirectoryInfo iDir = new DirectoryInfo(m_inputPath);
                if (iDir.Exists)
                {
                    
                    var files = iDir.GetFiles("*.jar").Where(i => i.Name.Contains("_"));
                    foreach (var f in files)
                    {
                        string[] parts = System.IO.Path.GetFileNameWithoutExtension(f.Name).Split(new char[] { '_' }, 2);
                        Version version;
                        if (Version.TryParse(parts[1],out version))           
                        {                 
                            if  (parts.Length == 2)
                            {
                                var existing = m_plugins.SingleOrDefault(i => string.Compare(i.Name, parts[0],true) == 0);
                                if  (existing == null)
                                {
                                    existing = new ELOPlugin() { Name = parts[0] };
                                    m_plugins.Add(existing);
                                }
                                existing.Versions.Add(version.ToString(), f.FullName);
                            }
                        }
                    }
                }
            }
        }
    }
}
