namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a field of a formular
    /// </summary>
    public class FormField : IEquatable<FormField>, IComparable<FormField>
    {
        /// <summary>
        /// Specifies the character to be used to navigate to this button/link etc. Use Alt+K to move to a control quickly (ex. Alt+K = English).
        /// </summary>
        public string AccessKey { get; set; }

        /// <summary>
        /// Translate text into multiple languages
        /// Languages can be specified according to ISO 639-3 and can be combined with sublanguages according to ISO 20124 with "-" (minus sign)
        /// </summary>
        public string Caption { get; set; }

        public string CaptionTranslationKey { get; set; }

        /// <summary>
        /// Specifies the number of columns in a Textarea input control. Default is 20.
        /// </summary>
        public int? Cols { get; set; }

        /// <summary>
        /// Style sheet class. There are two different types of Class attributes:
        /// 1. Class="classsyntax" - This attribute specifies the style sheet for a particular element. Different elements can share the same style sheet.
        /// 2. Class="class1, class2, ..." - This attribute specifies the style sheets for a particular element. One or more style sheets may be applied for an element.
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// Specifies whether a field should associated with an existing object when an action (start workflow, open folder, etc.) is executed.
        /// The following options are available:
        /// MapId Stores the node ID of the object selected in the Source object (Src) field.
        /// MapType Stores the object type of the object selected in the Source object (Src) field.
        /// MapGuid: Stores the GUID of the object selected in the Source object (Src) field.
        /// HRef - Stores the path of the object selected in the Source object (Src) field.
        /// NodeId - Stores the node ID of the object selected in the Source object field.
        /// ParentId - Stores the node ID the parent object of the object selected in the Source object (Src) field.
        /// ObjKeys[nn] - Stores the object index values of the object selected in the Source object (Src) field. The index values ​​are saved in the fields of the data entry mask from ObjKeys[01] to ObjKeys[30].
        /// ObjKeysN[nn] - Stores the object index value names of the object selected in the Source object field. The names of the index values ​​are stored in the fields of the data entry mask from ObjKeysN[01] to ObjKeysN[30].
        /// </summary>
        public string EloCompl { get; set; }

        /// <summary>
        /// Specifies whether existing object data should be retrieved when a workflow, folder, etc. is opened.
        /// The following options are available:
        /// SHOWMASK="TRUE"	Specifies whether the data entry masks for folders, documents, workflows, etc. should be opened in read/write mode or read-only mode when objects are called via the main form.
        ///  			 SHOWMASK="FALSE" - Opens the data entry masks for folders, documents, workflows, etc. when objects are called via the main form, not in read/write mode, but in read-only mode (analogous to manual call of the data entry masks via the context menu in the ELOas client).
        /// LOADMASK="TRUE"	Specifies whether the data entry masks for folders, workflows, etc are opened, and whether, e.g. in the case of folders and workflow steps, additional actions (such as starting structure and filters) are executed.
        ///  			 LOADMASK="FALSE" - Object data entry masks are not opened, and additional actions (such as starting structure and filters) are not executed.
        /// </summary>
        public string EloNodeName { get; set; }

        /// <summary>
        /// Specifies whether information is also displayed from binary data attached to the metadata during the import of metadata (JDBC fields only in the ib_blob column).
        /// For example, this information may be used to import file name and file path too. Possible input values ​​are TRUE and FALSE.
        /// If TRUE is specified, when the connection to the data source is created via ODBC, the BLOB columns are information displayed too.
        /// </summary>
        public string EloVerify { get; set; }

        public string FilterFields { get; set; }

        /// <summary>
        /// Specifies the type of input control:
        /// button - 	Defines a push button. Adds a button to a form. Execute/Reset/Send = Btn name "cmdButtonName".
        /// checkbox - 	Defines a multiple-choice input control. Generates a check box on a form. Multiple check boxes may be used within a form.
        /// file - 	Defines a field for entering the path name to a file to be transferred to an Elo datavase. If text is input into filename, the file is read from the path name.
        /// hidden - 	Generates an element on a form that is not visible to users, but is sent when the form is submitted.
        /// radio - 	Defines a single-choice input control. Generates a radio button on a form. Only one radio button of a particular name may be used within a form. "cmdRadioButtonName",ugefpaddr,XS800,Event(nName; strUserParam)
        /// image- 	Defines an input for images. Must be used in the format: <INPUT TYPE=\"image\" SRC=\"yyy.gif\">. Functions therefore as a form type button (so the name attribute is optional here), with the image specified as parameter.
        /// password - 	Defines an input for passwords. The number of characters that may be input are specified in the Size attribute, and then all further input is blocked
        /// reset - 	Defines a button that returns the form to the original settings and content.
        /// text - 	Defines a single input line for the input of text.
        /// entryfield - 	Defines a single input line for the input of text.
        /// submit - 	Defines a button that sends the forms deposited in the URL of the ACTION attribute to the server system.
        /// search - Defines a single-line search field
        /// </summary>
        public string InputType { get; set; }

        public bool IsReadonly { get; set; }

        /// <summary>
        /// Specifies the name of the input control. Each name block should contain a number. It doesn’t matter if number is in the beginning, middle or end, but not duplicated.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Optional: Allows assigning a UserGroup to a FormEditor Field
        /// </summary>
        public string RestrictToSwl { get; set; }

        /// <summary>
        /// Specifies the number of rows in a Textarea input control. Default is 3.
        /// </summary>
        public int? Rows { get; set; }

        /// <summary>
        /// Specifies the width, in characters, of an input control. Default values are 20 for types entryfield, password, text, file.
        /// </summary>
        public int? Size { get; set; }

        public string SwlName { get; set; }

        /// <summary>
        /// Specifies the tooltip that should be displayed when the mouse is hovered
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Specifies the initial value of an input control. This attribute is optional.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Extracts the index number from the Name
        /// </summary>
        public int? LineIndex
        {
            get
            {
                return ELOTools.ExtractNumberRight(this.Name);
            }
        }

        /// <summary>
        /// Extracts the base name from the Name (f.ex. Rule from IX_Rule0001)
        /// </summary>
        public string BaseName
        {
            get
            {
                string sName = this.Name;
                if (string.IsNullOrEmpty(sName))
                    return sName;

                if (sName.StartsWith("IX_GRP_"))
                    sName = sName.Substring("IX_GRP_".Length);
                else if (sName.StartsWith("IX_MAP_"))
                    sName = sName.Substring("IX_MAP_".Length);
                else if (sName.StartsWith("IX_BLOB_"))
                    sName = sName.Substring("IX_BLOB_".Length);
                else if (sName.StartsWith("IX_"))
                    sName = sName.Substring("IX_".Length);

                return ELOTools.ExtractBaseName(sName);
            }
            set
            {
            }
        }

        #region IEquatable implementation
        public int CompareTo(FormField other)
        {
            return string.Compare(this.Name, other.Name, false);
        }

        public bool Equals(FormField other)
        {
            return string.Compare(other.Name, this.Name, false) == 0;
        }

        public override string ToString()
        {
            return Name;
        }

        public Dictionary<string, string> LanguageCaptions {get; set;} = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        #endregion
    }
}
