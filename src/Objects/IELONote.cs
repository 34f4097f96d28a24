/*
 * Properties of one note, either a plain note or a page annotation as chosen by Type; the position
 * and size fields place an annotation on a page, and Update is the only operation.
 */
using System;
using System.Runtime.InteropServices;
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    /// <summary>
    /// A note attached to a document.
    /// </summary>
    public interface IELONote
    {
        /// <summary>
        /// Color is a plain int, and this interface gives no layout for its channels.
        /// </summary>
        int Color
        {
            get;
            set;
        }

        DateTime Date
        {
            get;
            set;
        }

        Guid GUID
        {
            get;
            set;
        }

        int Height
        {
            get;
            set;
        }

        int ID
        {
            get;
            set;
        }

        /// <summary>
        /// Lock and Status are ints whose values this interface does not define.
        /// </summary>
        int Lock
        {
            get;
            set;
        }

        int PageIndex
        {
            get;
            set;
        }

        int ParentID
        {
            get;
            set;
        }

        int Status
        {
            get;
            set;
        }

        string Text
        {
            get;
            set;
        }

        /// <summary>
        /// TimeStamp is a string kept beside the DateTime Date, and the interface ties no
        /// conversion between them.
        /// </summary>
        string TimeStamp
        {
            get;
            set;
        }

        /// <summary>
        /// Type uses NoteType, so annotation kinds have values of 10 and up, while Normal, Personal
        /// and Stamp are 1 to 3.
        /// </summary>
        NoteType Type
        {
            get;
            set;
        }

        int UserID
        {
            get;
            set;
        }

        int Width
        {
            get;
            set;
        }

        int XPos
        {
            get;
            set;
        }

        int YPos
        {
            get;
            set;
        }

        void Update();
    }
}
