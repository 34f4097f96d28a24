/*
 * Handlers of the file-system and ZIP export and import.
 */
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// ext is passed by reference, so the handler can change the extension and the caller sees the
    /// new value.
    /// </summary>
    public delegate void HandleFileSystemExport(object item, string fileName, ELOFileSystemExportOptions options, ref string ext);

    public delegate void HandleExportFunction(ELOFileSystemExportOptions options);

    /// <summary>
    /// Called with a repository node; the FilterMode it returns is the handler's choice for that
    /// node.
    /// </summary>
    public delegate FilterMode HandleFilterFunction(ELORepositoryNode node);

    public delegate void HandleImportFunction(ELOFileSystemImportOptions options);
}
