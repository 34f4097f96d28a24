/*
 * Note and annotation kinds: plain notes take 0 to 3, and the annotation kinds run on from 10.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum NoteType
    {
        Unknown,
        Normal,
        Personal,
        Stamp,
        /// <summary>
        /// Values 4 to 9 are unused; counting on from 10 gives Annotation_Text 17 and
        /// Annotation_Stamp2 23.
        /// </summary>
        Annotation_Marker = 10,
        Annotation_Note,
        Annotation_Freehand,
        Annotation_Rectangle,
        Annotation_FilledRectangle,
        Annotation_HollowRectangle,
        Annotation_Line,
        Annotation_Text,
        Annotation_Filetext,
        Annotation_Stamp,
        Annotation_Note_WithFont,
        Annotation_Horizontal_Line,
        Annotation_Strikeout,
        Annotation_Stamp2,
    }
}
