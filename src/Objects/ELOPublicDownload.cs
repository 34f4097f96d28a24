/*
 * Wraps an index-server PublicDownload record so callers read and write its fields through
 * PascalCase properties with descriptions attached. The wrapper stores no values of its own: every
 * getter and setter goes straight to the wrapped instance. Either build one around a fresh, empty
 * record, or pass in a record obtained elsewhere and edit it in place.
 */
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [System.ComponentModel.Description("Eine Freigabe")]
    public class ELOPublicDownload
    {
        /// <summary>
        /// Holds the wrapper's only state. It starts null, but both constructors replace it before
        /// any property can run.
        /// </summary>
        private EloixClient.IndexServer.PublicDownload m_innerDownload = null;

        public ELOPublicDownload()
        {
            m_innerDownload = new EloixClient.IndexServer.PublicDownload();
        }

        /// <summary>
        /// Keeps the given reference instead of building a new record, so edits made through this
        /// wrapper show up on the caller's instance. Passing null leaves the field null, and every
        /// property access afterwards throws NullReferenceException.
        /// </summary>
        public ELOPublicDownload(EloixClient.IndexServer.PublicDownload innerDownload)
        {
            m_innerDownload = innerDownload;
        }

        private EloixClient.IndexServer.PublicDownload InnerDownload { get => m_innerDownload; set => m_innerDownload = value; }

        [System.ComponentModel.Description("ist ein Download-Code zum herunterladen des angehangenen Dokuments/Attachments. Im Unterschied zur einfachen Dokument-Freigabe (docid) wird hier nur ein bestimmter Anhang freigegeben.")]
        public virtual string AttachmentCode { get { return m_innerDownload.attachmentCode; } set { m_innerDownload.attachmentCode = value; } }

        [System.ComponentModel.Description("ist die ID des freigegebenen Dokuments.")]
        public virtual int DocId { get { return m_innerDownload.docId; } set { m_innerDownload.docId = value; } }

        /// <summary>
        /// Passed through as a raw string with no parsing or format check, unlike the nullable
        /// DateTime used for Expiration on the options wrapper.
        /// </summary>
        [System.ComponentModel.Description("ist das Verfallsdatum und die -uhrzeit als 14-stellige Zahl im Format yyyyMMddHHmmss (z.B. '20170715140000'), 0 wenn die Freigabe nicht verfällt.")]
        public virtual string Expiration { get { return m_innerDownload.expiration; } set { m_innerDownload.expiration = value; } }

        [System.ComponentModel.Description("ist der Dateiname des freigegebenen Dokuments. Ist der Dateiname leer, so wird als Dateiname der Schlagwort-Inhalt 1 des Dokuments verwendet.")]
        public virtual string FileName { get { return m_innerDownload.fileName; } set { m_innerDownload.fileName = value; } }

        [System.ComponentModel.Description("ist der 'GUID:Code'-String. Dieser wird vom PublicDownloadController.downloadFile-Aufruf benötigt.")]
        public virtual string Id { get { return m_innerDownload.id; } set { m_innerDownload.id = value; } }

        /// <summary>
        /// Reads and writes the same id field as Id, so setting either one changes what both
        /// return.
        /// </summary>
        [System.ComponentModel.Description("ist der 'GUID:Code'-String. Dieser wird vom PublicDownloadController.downloadFile-Aufruf benötigt.")]
        public virtual string GUID { get { return m_innerDownload.id; } set { m_innerDownload.id = value; } }

        [System.ComponentModel.Description("ist die ID des freigegebenen Archivobjekts (Verzeichnis/Ordner)")]
        public virtual int ObjId { get { return m_innerDownload.objId; } set { m_innerDownload.objId = value; } }

        [System.ComponentModel.Description("ist die ID des Benutzers, welcher die Freigabe erstellt hat")]
        public virtual int UserId { get { return m_innerDownload.userId; } set { m_innerDownload.userId = value; } }

        [System.ComponentModel.Description("der eigentliche Link. Beispiel: http://eloserver:80/ix-Beispiel/dl/xxx")]
        public virtual string Url { get { return m_innerDownload.url; } set { m_innerDownload.url = value; } }
    }
}
