/*
 * Holds the parent id, source path and callback for a file system import.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOFileSystemImportOptions
    {
        public string ParentID { get; set; }
        public string ImportPath { get; set; }

        public HandleImportFunction ImportFunction { get; set; }
    }
}
