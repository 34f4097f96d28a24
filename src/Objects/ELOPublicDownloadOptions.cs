/*
 * Wraps index-server PublicDownloadOptions, the settings for creating share links, behind
 * properties that write through to one inner options object. Most properties pass values straight
 * through. Expiration alone converts, turning the inner 14-character timestamp string into a
 * nullable DateTime and back. InnerOptions exposes the wrapped object, so the configured instance
 * can be retrieved or swapped for another.
 */
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [System.ComponentModel.Description("Parameter zur Erstellung von Freigabelinks")]
    public class ELOPublicDownloadOptions
    {
        private EloixClient.IndexServer.PublicDownloadOptions m_innerOptions = null;

        public ELOPublicDownloadOptions()
        {
            m_innerOptions = new EloixClient.IndexServer.PublicDownloadOptions();
        }

        /// <summary>
        /// Stores the given reference without copying it. If it is null, every property except
        /// InnerOptions throws NullReferenceException until InnerOptions is assigned.
        /// </summary>
        public ELOPublicDownloadOptions(EloixClient.IndexServer.PublicDownloadOptions options)
        {
            m_innerOptions = options;
        }

        [System.ComponentModel.Description("hostet nur für Downloads eine Datei in der Originalgröße/-dateninhalt. Vorschauformate können damit nicht ausgefuehrt werden. default: false")]
        public bool ContentDispositionAttachment { get => m_innerOptions.contentDispositionAttachment; set => m_innerOptions.contentDispositionAttachment = value; }

        [System.ComponentModel.Description("ist das Verfallsdatum und die -uhrzeit als 14-stellige Zahl im Format yyyyMMddHHmmss (z.B. '20170715140000'), Default ist 0, d.h. ohne Verfallsdatum.")]
        public System.Nullable<System.DateTime> Expiration
        {
            get
            {
                // Null and empty both read back as no expiration. Any other stored value must
                // match yyyyMMddHHmmss exactly: a four-digit year, then two digits each for month,
                // day, 24-hour hour, minute and second. Otherwise ParseExact throws
                // FormatException.
                if (!string.IsNullOrEmpty(m_innerOptions.expiration))
                    return System.DateTime.ParseExact(m_innerOptions.expiration, "yyyyMMddHHmmss", null);
                else
                    return null;
            }
            set
            {
                // Formats with the same 14-character pattern, so fractions of a second are
                // dropped: a time of 14:00:00.750 reads back as 14:00:00. Null clears the stored
                // string, and the getter then reports null.
                if (value.HasValue)
                    m_innerOptions.expiration = value.Value.ToString("yyyyMMddHHmmss");
                else
                    m_innerOptions.expiration = null;
            }
        }
        [System.ComponentModel.Description("ist eine Liste von anzuhangenden Downloads, d.h. von Download-Codes der freigegebenen Dokumente. Die Liste der 'Downloads', welche im Ergebnis-Objekt PublicDownloadResult-Antwort zurückgegeben werden.")]
        public string[] DownloadIDs { get => m_innerOptions.downloadIds; set => m_innerOptions.downloadIds = value; }

        [System.ComponentModel.Description("ist eine Liste von Dokumenten-Ids, für welche ein dokumentenbasierender Download-Code codiert wird. Ist die Liste leer, z.B. weil 'objIds' gesetzt ist, werden ohne die Dokument-ID-Liste codierte Download-Codes angehangen. Nachteil des 'docId'-basierten Download-Codes ist, dass der Downloadlink bei jeder Änderung der Dokumentdaten eine neue Download-Code-Codierung ergibt. ")]
        public string DocId { get => m_innerOptions.docId; set => m_innerOptions.docId = value; }

        [System.ComponentModel.Description("ist eine Liste von Archivobjekt (Verzeichnis)-Ids für welche ein 'objBasierter' Download-Code codiert wird.")]
        public string ObjId { get => m_innerOptions.objId; set => m_innerOptions.objId = value; }

        [System.ComponentModel.Description("definiert, ob der Dateiname aus dem Namen des Dokumenten-Records als Dateinamen eingesetzt wird, oder aus dem Inhalt des Schlagworts 'Dateiname' (default: false). Betrifft GET-Download-URLs")]
        public bool FileNameFromSordName { get => m_innerOptions.fileNameFromSordName; set => m_innerOptions.fileNameFromSordName = value; }

        [System.ComponentModel.Description("maximale Anzahl von erlaubten Downloads für die jeweilige Freigabe. default: 1. Der PublicDownloadController wird erst nach diesen 'remaining' Downloads die Freigabe deaktivieren. Ein 'remaining' von 0 bedeutet 'unlimited'/unbegrenzt. ")]
        public int Remaining { get => m_innerOptions.remaining; set => m_innerOptions.remaining = value; }

        /// <summary>
        /// Assigning a new object redirects every other property to it. Values set earlier on the
        /// previous object are not carried over.
        /// </summary>
        public PublicDownloadOptions InnerOptions { get => m_innerOptions; set => m_innerOptions = value; }
    }
}
