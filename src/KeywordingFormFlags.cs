/*
 * Form kinds as power-of-two values that can be ORed together; All is zero, so it adds no bit to a
 * combination.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum KeywordingFormFlags
    {
        All = 0,
        DocumentForm = 1,
        FolderForm = 2,
        SearchForm = 4,
        Aspects = 8,
        ObjKeys = 16,
        Table = 32,
    }
}
