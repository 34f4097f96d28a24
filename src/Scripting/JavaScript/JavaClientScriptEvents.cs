/*
 * Client script events with values 0 to 14 in declared order, with CheckoutDocumentAvailable as 0.
 * The numbering follows the listing, not the order in which events happen: DocVersionsCompareEnd
 * is 2, before its start at 3, and IntrayOcrEnd and TreeSelectEnd likewise come before their
 * starts.
 */
using Belveza.Forms.Attributes;
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript
{
    [Flags]
    public enum JavaClientScriptEvents
    {
        CheckoutDocumentAvailable = 0,
        DocumentPreviewAvailable = 1,
        DocVersionsCompareEnd = 2,
        DocVersionsCompareStart = 3,
        ExpandRibbon = 4,
        IndexDialogStart = 5,
        IndexDialogSetDocMask = 6,
        IntrayOcrEnd = 7,
        IntrayOcrStart = 8,
        PreviewDone = 9,
        ScriptsReloaded = 10,
        TreeSelectEnd = 11,
        TreeSelectStart = 12,
        WorkspaceStarted = 13,
        WorkspaceClosing = 14
    }
}
