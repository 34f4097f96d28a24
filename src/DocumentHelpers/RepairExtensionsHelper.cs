/*
 * Looks at the documents up to ten levels below a parent entry, in pages of 200. For each one it
 * downloads the file to a temporary path and detects its type from the content through
 * DocumentHelpers. When that type differs from the stored extension, it stores a new version under
 * the detected one. All the work runs in the constructor: the search is paged with findFirstSords,
 * findNextSords and a running offset, then closed with findClose.
 */
using System;
using System.IO;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.DocumentHelpers
{
    public class RepairExtensionsHelper
    {
        public RepairExtensionsHelper(ELOIXWrapper ixWrapper, string parentId, string searchExtension = null) {
            FindChildren pFindChildrenPara = new FindChildren();
            // Finde nach Type
            FindByType pFindByType = new FindByType();

            FindInfo pFindInfo = new FindInfo();

            pFindChildrenPara.parentId = parentId;
            pFindChildrenPara.endLevel = 10;

            pFindInfo.findByType = pFindByType;
            pFindInfo.findChildren = pFindChildrenPara;

            pFindByType.typeDocuments = true;

            FindResult result = ixWrapper.IndexServer.findFirstSords(pFindInfo, 200, SordC.mbLean);
            int nPosition = 0;

            while (true)
            {
                foreach (Sord pChildSord in result.sords)
                {
                    // a PDF or MSG document stored under another extension gets a new version under its own
                    // (searchExtension, when given, is the only one repaired)
                    string tempFile = Path.GetTempFileName(), ext = null;
                    try
                    {
                        using (FileStream fs = File.Create(tempFile)) ixWrapper.DownloadDocument(pChildSord.guid, fs, ref ext);
                        string realExt = DocumentHelpers.IsPDFFile(tempFile) ? ".pdf" : DocumentHelpers.IsMSGFile(tempFile) ? ".msg" : null;
                        // The stored extension is normalised to one leading dot and compared
                        // ignoring case, so "PDF" or ".pdf" against ".pdf" skips the entry; the
                        // finally block still deletes the temp file.
                        if (realExt == null || string.Compare(realExt, "." + (ext ?? "").TrimStart('.'), true) == 0) continue;
                        if (searchExtension != null && string.Compare(realExt, "." + searchExtension.TrimStart('.'), true) != 0) continue;
                        string fileName = Path.ChangeExtension(tempFile, realExt);
                        // Renaming and then pointing tempFile at the new name lets the finally
                        // block delete the renamed file.
                        File.Move(tempFile, fileName);
                        tempFile = fileName;
                        ixWrapper.StoreDocumentVersion(pChildSord.guid, fileName, null);
                    }
                    finally
                    {
                        File.Delete(tempFile);
                    }
                }
                // The offset adds up page sizes, e.g. 200 then 400, and is the start index for the
                // next page.
                nPosition = nPosition + result.sords.Length;

                if (!result.moreResults) break;
                result = ixWrapper.IndexServer.findNextSords(result.searchId, nPosition, 200, SordC.mbLean);
            }
            ixWrapper.IndexServer.findClose(result.searchId);
        }
    }
}
