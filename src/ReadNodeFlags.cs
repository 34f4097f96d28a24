/*
 * Bits choosing which parts of an archive entry are read along with it.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [Flags]
    public enum ReadNodeFlags
    {
        None = 0,
        DocVersions = 1,
        Notes = 2,
        Memo = 4,
        ACLItems = 8,
        Localized = 16,
        ReferencePaths = 32,
        Links = 64,
        Lock = 128,
        Attachment = 256,
        AspectData = 512,
        /// <summary>
        /// All is 751, which is every bit except Localized (16) and Attachment (256);
        /// ReadKeywording 556 is AspectData, ReferencePaths, ACLItems and Memo, and EditKeywording
        /// 684 adds Lock (128).
        /// </summary>
        All = 751,
        ReadKeywording = 556,
        EditKeywording = 684
    }
}
