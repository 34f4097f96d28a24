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
        public override void DeleteNotes(string[] noteIds)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::DeleteNotes({0}) entering", string.Join(",", noteIds));
            try
            {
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
                throw;
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::DeleteNotes() leaving");
        }

        public void TransportMask(string maskId, ELOIXWrapper targetWrapper)
        {
            throw new NotImplementedException();
        }

        public string EnsureRepositoryPathOnTarget(ELOIXWrapper targetWrapper, string sourceId, ELOTransportContext ctx)
        {
            throw new NotImplementedException();
        }

        private void TransportDocVersions(ELOIXWrapper targetWrapper, IXConnIXServicePortIF_2 dest, EditInfo einfoSrc, ref EditInfo einfoDst, ref Sord dstSord, EditInfoZ editInfoZ, SordZ sordZ, ELOTransportObjectResult result, bool exists, bool replaceVersions, ELOTransportContext ctx)
        {
            throw new NotImplementedException();
        }
    }
}
