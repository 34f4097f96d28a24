/*
 * Kinds of configuration file folder on the server; each maps to one folder name.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum ConfigFileType
    {
        Script,
    }
}
