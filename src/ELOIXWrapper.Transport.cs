/*
 * ELOIXWrapper: notes and transport to another server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        /// <summary>
        /// Marks the notes deleted by checking them out with a lock, setting the flag on each one
        /// and checking the whole batch back in, so the notes are flagged rather than removed by a
        /// separate call.
        /// </summary>
        public override void DeleteNotes(string[] noteIds)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::DeleteNotes({0}) entering", string.Join(",", noteIds));
            try
            {
                // Locking on the index server connection makes the checkout and checkin one step
                // against other wrapper calls that lock the same object.
                lock (IndexServer)
                {
                    Note[] notes = m_eloix.checkoutNotes(null, noteIds, NoteC.mbAll, LockC.YES);
                    foreach (Note note in notes)
                        note.deleted = true;
                    m_eloix.checkinNotes(null, notes, NoteC.mbAll, LockC.YES);
                }
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled) log.Error("DeleteNotes() error occured: ", ex);
                checkException(ex);
                // The caught exception is rethrown unchanged after logging and checkException, so
                // callers still see the failure.
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::DeleteNotes() leaving");
        }

        /// <summary>Copies a mask with its lines to the target, keeping its name and GUID; a mask of that name there is replaced.</summary>
        public void TransportMask(string maskId, ELOIXWrapper targetWrapper)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::TransportMask({0}) entering", maskId);
            try
            {
                DocMask docMask;
                lock (IndexServer)
                {
                    docMask = m_eloix.checkoutDocMask(maskId, DocMaskC.mbAll, LockC.NO);
                }
                // The id from the source checkout is replaced by the target's lookup result for
                // the same mask name before the mask is checked in there.
                docMask.id = targetWrapper.LookupMaskName(docMask.name);
                lock (targetWrapper.IndexServer)
                {
                    targetWrapper.IndexServer.checkinDocMask(docMask, DocMaskC.mbAll, LockC.NO);
                }
                // The target's mask cache is cleared so later lookups reload it and find the mask
                // just checked in; TransportObject looks the mask up again right after calling
                // this.
                targetWrapper.MaskCache.Clear();
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled) log.Error("TransportMask() error occured: ", ex);
                checkException(ex);
                throw;
            }
        }

        /// <summary>
        /// The id of the folder on the target that has the source's repository path (its first character is
        /// the delimiter); missing folders are created. Null for an empty path.
        /// </summary>
        public string EnsureRepositoryPathOnTarget(ELOIXWrapper targetWrapper, string arcPath, ELOTransportContext ctx)
        {
            if (string.IsNullOrEmpty(arcPath))
                return null;
            // Holding the context lock across the cache check, lookup and cache write stops
            // transports that share the context from resolving or creating the same path twice at
            // once.
            lock (ctx.SyncObject)
            {
                string id;
                if (ctx.EnablePathCache && ctx.PathCache.TryGetValue(arcPath, out id))
                    return id;
                // The first character of the path is used as the delimiter, e.g. "¶Admin¶Scripts"
                // splits on "¶" into two folders.
                id = targetWrapper.LookupRepositoryPath(arcPath, arcPath.Substring(0, 1), true, null, null, null);
                if (ctx.EnablePathCache)
                    ctx.PathCache[arcPath] = id;
                return id;
            }
        }

        /// <summary>
        /// Checks in the document on the target with each source version (oldest first) that the target does not
        /// hold yet (same MD5); only the sord when there is none. Gives back the stored target document.
        /// </summary>
        private void TransportDocVersions(ELOIXWrapper targetWrapper, IXConnIXServicePortIF_2 dest, EditInfo einfoSrc, ref EditInfo einfoDst, ref Sord dstSord, EditInfoZ editInfoZ, SordZ sordZ, ELOTransportObjectResult result, bool versioned, bool intermediateSave, ELOTransportContext ctx)
        {
            // A missing document or version list counts as no versions, so the loop does nothing
            // and only the sord is checked in below.
            DocVersion[] srcDocs = einfoSrc.document != null && einfoSrc.document.docs != null ? einfoSrc.document.docs : new DocVersion[0];
            List<string> dstMD5s = new List<string>();
            if (einfoDst.document != null && einfoDst.document.docs != null)
            {
                foreach (DocVersion dv in einfoDst.document.docs)
                    dstMD5s.Add(dv.md5);
            }
            // Index 0 is the work version, so walking from the end checks versions in from oldest
            // to newest and leaves the work version last.
            for (int i = srcDocs.Length - 1; i >= 0; i--)
            {
                DocVersion srcVersion = srcDocs[i];
                // Each uploaded MD5 is also added to this list, so duplicate content within the
                // source versions is uploaded only once.
                if (dstMD5s.Contains(srcVersion.md5))
                    continue;
                using (MemoryStream content = new MemoryStream())
                {
                    DownloadFile(srcVersion.url, content);
                    // The stream is rewound after the download so Upload reads the content from
                    // the start.
                    content.Position = 0;
                    DocVersion newVersion = new DocVersion { ext = srcVersion.ext, comment = srcVersion.comment, version = srcVersion.version, createDateIso = srcVersion.createDateIso, updateDateIso = srcVersion.updateDateIso };
                    // Each version takes three calls: checkinDocBegin gives the upload URL, the
                    // content is uploaded there, and checkinDocEnd stores the version together
                    // with the sord.
                    Document document = dest.checkinDocBegin(new Document { docs = new DocVersion[] { newVersion }, atts = new DocVersion[0] });
                    // The upload name is the target sord name plus the source extension, e.g.
                    // "Invoice" and "pdf" give "Invoice.pdf".
                    document.docs[0].uploadResult = targetWrapper.Upload(document.docs[0].url, dstSord.name + "." + srcVersion.ext, content);
                    dest.checkinDocEnd(dstSord, sordZ, document, LockC.YES);
                    dstMD5s.Add(srcVersion.md5);
                    result.DocVersionsCreated++;
                }
            }
            // Without any checkinDocEnd call the sord changes would not be saved, so they are
            // checked in on their own.
            if (result.DocVersionsCreated == 0)
                dest.checkinSord(dstSord, sordZ, LockC.YES);
            // A fresh checkout without a lock passes the stored state back to the caller through
            // both ref parameters.
            einfoDst = dest.checkoutDoc(dstSord.guid, null, editInfoZ, LockC.NO);
            dstSord = einfoDst.sord;
            // The source work version's MD5 and the target work version's GUID are recorded side
            // by side in the result.
            if (srcDocs.Length > 0)
                result.WorkVersionMD5 = srcDocs[0].md5;
            if (einfoDst.document.docs.Length > 0)
                result.WorkVersionGuid = einfoDst.document.docs[0].guid;
        }
    }
}
