/*
 * Kinds of structure element: Document is 0, Reference 1 and Folder 2.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum StructureElementType
    {
        Document,
        Reference,
        Folder,
    }
}
