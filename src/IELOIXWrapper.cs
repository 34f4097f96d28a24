/*
 * What the library's classes need of a wrapper: nodes, masks, map data, searches and downloads.
 */
using System.IO;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// Implementations are handed to the library's classes, which reach nodes, masks, map data,
    /// searches and downloads only through these members.
    /// </summary>
    public interface IELOIXWrapper
    {
        int ActiveUserId { get; }
        ELODocMaskCache MaskCache { get; }

        string GetIXVersion();
        ELORepositoryNode ReadNode(string objectId);
        ELORepositoryNode ReadNode(string objectId, ReadNodeFlags flags);
        void WriteNode(ELORepositoryNode node);
        ELODocMask ReadMask(string maskId);
        int LookupMaskName(string maskName);
        string LookupMaskNumber(int maskId);
        ELOMapData GetMapData(string objectId);
        ELOMapData GetMapData(string objectId, ELOMapName mapName);
        void WriteMap(ELOMapData mapData);
        /// <summary>
        /// The three find methods share one ELOFindResult: FindFirstSords produces it,
        /// FindNextSords takes it back with an index and a count, and FindClose takes it when the
        /// search is done.
        /// </summary>
        ELOFindResult FindFirstSords(ELOFindOptions options);
        ELOFindResult FindNextSords(ELOFindResult result, int index, int count);
        void FindClose(ELOFindResult result);
        /// <summary>
        /// The extension is passed by reference, so an implementation can hand back a different
        /// extension from the one the caller passed in.
        /// </summary>
        void DownloadDocument(string objectId, Stream stream, ref string extension);
        void DownloadFile(string url, Stream stream);
    }

    /// <summary>Gives the raw index-server interface of a session.</summary>
    public interface IELOHasIxInterface
    {
        /// <summary>
        /// ELODocMask locks on this object around its calls to it, so code sharing one session can
        /// serialize its index-server calls the same way.
        /// </summary>
        IXConnIXServicePortIF_2 IndexServer { get; }
    }
}
