/*
 * Enumerations shared by the wrapper; most number from 0 by default, while ESearchSearchIn is
 * long-based with Fulltext = 1, DocMaskDataOrg numbers its members explicitly, and IndexValueType
 * is a set of bit flags.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum ELOMapName
    {
        Objekte,
    }

    public enum EmptyFolderBehavior
    {
        Keep,
        Ignore,
        IgnoreIfNull,
        SkipLevel,
        ThrowError,
    }

    public enum ESearchSearchIn : long
    {
        Fulltext = 1,
    }

    public enum ExportNameFormat
    {
        Guid,
        Id,
        Name,
    }

    public enum FilterMode
    {
        Include,
        Exclude,
    }

    [Flags]
    public enum IndexValueType
    {
        ObjKeys = 1,
        AspectValues = 2,
        ResolveKeywordLists = 4,
        ExpandRelations = 8,
        OmitAspectName = 16,
        /// <summary>
        /// All combines the first four flags and leaves out OmitAspectName, so All is 15 and All |
        /// OmitAspectName is 31.
        /// </summary>
        All = ObjKeys | AspectValues | ResolveKeywordLists | ExpandRelations,
    }
}

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public enum DocMaskDataOrg
    {
        ObjKeys = 0,
        Aspects = 1,
        Table = 2,
    }
}
