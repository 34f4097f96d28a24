/*
 * Where a plugin is installed from: the file system (0) or the index server (1).
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public enum ELOPluginInstallMethod
    {
        FileSystem = 0,
        IndexServer = 1,
    }

}
