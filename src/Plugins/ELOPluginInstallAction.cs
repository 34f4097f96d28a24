/*
 * What to do with a plugin: nothing (0), install (1) or update (2).
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public enum ELOPluginInstallAction
    {
        NoAction,
        Install,
        Update
    }

}
