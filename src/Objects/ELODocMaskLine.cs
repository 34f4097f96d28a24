/*
 * Holds the settings of one index line of a document mask and keeps a DocMaskLine from the index
 * server client library alongside them. Each property stores its value in a private field. Twelve
 * of the setters also copy the new value into the inner DocMaskLine when one is present; the rest
 * change only the field. The Type value drives the helper members at the end, which classify the
 * line as decimal, numeric or date and map it to a .NET number format string and a .NET Type.
 */
using System;
using System.Collections.Generic;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
  /// <summary>
  /// 
  /// </summary>
  [Serializable]
  public class ELODocMaskLine
  {
    /// <summary>
    /// 
    /// </summary>
    public ELODocMaskLine()
      : this(String.Empty, String.Empty)
    {
    }

    private string m_acl = null;

    /// <summary>
    /// Created empty so callers can add ids without a null check; the setter accepts any list,
    /// including null, and replaces this one.
    /// </summary>
    private List<string> m_allowedMaskIdsForKeywordingRelation = new List<string>();

    /// <summary>
    /// Kept apart from the ACL string; nothing in this class keeps the two in step, and neither is
    /// copied to the inner line.
    /// </summary>
    private ELOACLItemCollection m_aclItems = new ELOACLItemCollection();
    /// <summary>
    /// 
    /// </summary>
    private String m_caption = String.Empty;
    /// <summary>
    /// Null by default, while the caption itself starts empty; this key stays in the wrapper and is
    /// not copied to the inner line.
    /// </summary>
    private String m_captionTranslationKey = null;
    /// <summary>
    /// 
    /// </summary>
    private String m_comment = String.Empty;
    /// <summary>
    /// Like the caption key, this one is held only here; the Comment setter copies just the comment
    /// text.
    /// </summary>
    private String m_commentTranslationKey = null;
    /// <summary>
    /// 
    /// </summary>
    private string m_defaultValue = null;
    /// <summary>
    /// The edit and label positions start at 0. Only the LabelRow and LabelCol setters write to the
    /// inner line; the edit column, row and width stay local.
    /// </summary>
    private int m_editCol = 0;
    private int m_editRow = 0;
    private int m_editWidth = 0;
    /// <summary>
    /// Starts as an empty string, not null, and no member here reads it.
    /// </summary>
    private string m_externalData = String.Empty;
    private int m_labelRow = 0;
    private int m_labelCol = 0;
    /// <summary>
    /// 
    /// </summary>
    private bool m_important = false;

    /// <summary>
    /// 
    /// </summary>
    private bool m_visible = true;

    /// <summary>
    /// 
    /// </summary>
    private bool m_hidden = false;
    /// <summary>
    /// 
    /// </summary>
    private int m_index = -1;
    /// <summary>
    /// 
    /// </summary>
    private int m_max = 0;
    /// <summary>
    /// 
    /// </summary>
    private int m_min = 0;
    /// <summary>
    /// 
    /// </summary>
    private String m_name = String.Empty;
    /// <summary>
    /// Translation key for the caption (no autogen)
    /// </summary>
    private String m_nameTranslationKey = null;
    /// <summary>
    /// 
    /// </summary>
    private bool m_nextTab = false;
    /// <summary>
    /// These flags and ReadOnly are stored only in their fields; their setters never touch the
    /// inner line.
    /// </summary>
    private bool m_onlyBuzzwords = false;
    private bool m_postfixAsterix = false;
    private bool m_prefixAsterix = false;
    private bool m_readOnly = false;
    /// <summary>
    /// 
    /// </summary>
    private bool m_required = false;

    /// <summary>
    /// 
    /// </summary>
    private int m_tabIndex = -1;
    /// <summary>
    /// TabOrder is independent of TabIndex, which starts at -1; neither is written to the inner
    /// line.
    /// </summary>
    private int m_tabOrder = 0;
    /// <summary>
    /// 
    /// </summary>
    private bool m_translate = false;
    /// <summary>
    /// 
    /// </summary>
    private LineType m_type = LineType.Text;

    /// <summary>
    /// 
    /// </summary>
    private string m_serverScriptName = null;
    /// <summary>
    /// Changed only through SystemLine; no member in this class reads it.
    /// </summary>
    private bool m_systemLine = false;

    /// <summary>
    /// 
    /// </summary>
    private DocMaskLine m_innerMaskLine = null;

    /// <summary>
    /// 
    /// </summary>
    private string m_validateExpression = null;

    /// <summary>
    /// 
    /// </summary>
    private bool m_versioned = false;


    /// <summary>
    /// 
    /// </summary>
    /// <param name="caption"></param>
    /// <param name="name"></param>
    public ELODocMaskLine(String caption, String name)
    {
      // The caption and name go straight into the fields before the inner line is created, so the
      // fresh DocMaskLine does not receive them; only later property sets copy values across.
      this.m_caption = caption;
      this.m_name = name;
      // Every instance gets its own inner line, so the mirroring setters have a target unless
      // InnerMaskLine is later set to null.
      this.m_innerMaskLine = new DocMaskLine();
      // The ACL field is null at its declaration, but both constructors end here, so a new line
      // starts with this fixed string until the ACL property is set.
      this.m_acl = "75PYJA";
    }

    /// <summary>
    /// 
    /// </summary>
    public string ACL
    {
      get
      {
        return m_acl;
      }
      set
      {
        m_acl = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public List<string> AllowedMaskIdsForKeywordingRelation
    {
      get
      {
        return m_allowedMaskIdsForKeywordingRelation;
      }
      set
      {
        m_allowedMaskIdsForKeywordingRelation = value;
      }
    }
    
    /// <summary>
    /// 
    /// </summary>
    public ELOACLItemCollection ACLItems
    {
      get
      {
        return m_aclItems;
      }
      set
      {
        m_aclItems = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public String Caption
    {
      get
      {
        return this.m_caption;
      }
      set
      {
        // The caption goes into the inner line's name, while the Name property feeds its key. A
        // null caption, which AddLine in the collection passes by default, ends up as a null name
        // there.
        this.m_caption = value;
        if (m_innerMaskLine != null)
          m_innerMaskLine.name = this.m_caption;
      }
    }
    /// <summary>
    /// Translation key for the caption (no autogen)
    /// </summary>
    public String CaptionTranslationKey
    {
      get
      {
        return m_captionTranslationKey;
      }
      set
      {
        m_captionTranslationKey = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public String Comment
    {
      get
      {
        return this.m_comment;
      }
      set
      {
        this.m_comment = value;
        if (m_innerMaskLine != null)
          m_innerMaskLine.comment = this.m_comment;
      }
    }
    /// <summary>
    /// Not mirrored into the inner line.
    /// </summary>
    public String CommentTranslationKey
    {
      get
      {
        return m_commentTranslationKey;
      }
      set
      {
        m_commentTranslationKey = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public string DefaultValue
    {
      get
      {
        return this.m_defaultValue;
      }
      set
      {
        this.m_defaultValue = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.defaultValue = m_defaultValue;
      }
    }

    public int EditCol
    {
      get
      {
        return m_editCol;
      }
      set
      {
        m_editCol = value;
      }
    }

    public int EditRow
    {
      get
      {
        return m_editRow;
      }
      set
      {
        m_editRow = value;
      }
    }

    public int EditWidth
    {
      get
      {
        return m_editWidth;
      }
      set
      {
        m_editWidth = value;
      }
    }

    /// <summary>
    /// Starts as an empty string and stays in the wrapper only.
    /// </summary>
    public string ExternalData
    {
      get
      {
        return this.m_externalData;
      }
      set
      {
        this.m_externalData = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool Hidden
    {
      get
      {
        return m_hidden;
      }
      set
      {
        // The getter used on the next line returns the field just assigned, so the inner line gets
        // the same value.
        m_hidden = value;
        if (m_innerMaskLine != null)
          m_innerMaskLine.hidden = Hidden;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool Important
    {
      get
      {
        return this.m_important;
      }
      set
      {
        this.m_important = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.important = this.Important;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    [Newtonsoft.Json.JsonIgnore()]
    public DocMaskLine InnerMaskLine
    {
      // The JsonIgnore attribute keeps this object out of Newtonsoft JSON output, so only the
      // wrapper's own properties are written.
      get
      {
        return m_innerMaskLine;
      }
      set
      {
        // Swapping the inner line does not copy the current field values into it; only setters
        // called afterwards write to the new object. A null here turns every mirroring setter into
        // a field-only write.
        m_innerMaskLine = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public int Index
    {
      get
      {
        return m_index;
      }
      set
      {
        // The value also becomes the inner line's id. The collection's GetByIndex matches on this
        // value, not on the list position, and -1 means it was never set.
        m_index = value;
        if (m_innerMaskLine != null)
          m_innerMaskLine.id = m_index;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public int LabelCol
    {
      get
      {
        return this.m_labelCol;
      }
      set
      {
        this.m_labelCol = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.labelCol = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public int LabelRow
    {
      get
      {
        return this.m_labelRow;
      }
      set
      {
        this.m_labelRow = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.labelRow = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public int Max
    {
      get
      {
        return m_max;
      }
      set
      {
        m_max = value;
        if (m_innerMaskLine != null)
          m_innerMaskLine.max = m_max;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public int Min
    {
      get
      {
        return this.m_min;
      }
      set
      {
        this.m_min = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.min = m_min;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public String Name
    {
      get
      {
        return this.m_name;
      }
      set
      {
        // The name becomes the inner line's key; the collection also looks lines up by this name,
        // ignoring case.
        this.m_name = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.key = this.m_name;
      }
    }
    /// <summary>
    /// Translation key for the caption (no autogen)
    /// </summary>
    public String NameTranslationKey
    {
      get
      {
        return this.m_nameTranslationKey;
      }
      set
      {
        // Unlike the caption and comment keys, this key is mirrored, into nameTranslationKey.
        this.m_nameTranslationKey = value;
        if (this.m_innerMaskLine != null)
          this.m_innerMaskLine.nameTranslationKey = m_nameTranslationKey;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool NextTab
    {
      get
      {
        return this.m_nextTab;
      }
      set
      {
        m_nextTab = value;
      }
    }

    public bool OnlyBuzzwords
    {
      get
      {
        return m_onlyBuzzwords;
      }
      set
      {
        m_onlyBuzzwords = value;
      }
    }

    public bool PostfixAsterix
    {
      get
      {
        return this.m_postfixAsterix;
      }
      set
      {
        this.m_postfixAsterix = value;
      }
    }

    public bool PrefixAsterix
    {
      get
      {
        return this.m_prefixAsterix;
      }
      set
      {
        this.m_prefixAsterix = value;
      }
    }

    public bool ReadOnly
    {
      get
      {
        return this.m_readOnly;
      }
      set
      {
        this.m_readOnly = value;
      }
    }
    public int TabOrder
    {
      get
      {
        return this.m_tabOrder;
      }
      set
      {
        this.m_tabOrder = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool Required
    {
      get
      {
        return this.m_required;
      }
      set
      {
        this.m_required = value;
      }
    }

    public string ServerScriptName
    {
      get
      {
        return m_serverScriptName;
      }
      set
      {
        m_serverScriptName = value;
      }
    }

    public bool SystemLine
    {
      get
      {
        return this.m_systemLine;
      }
      set
      {
        this.m_systemLine = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public int TabIndex
    {
      get
      {
        return m_tabIndex;
      }
      set
      {
        m_tabIndex = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool Translate
    {
      get
      {
        return this.m_translate;
      }
      set
      {
        this.m_translate = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public LineType Type
    {
      get
      {
        return this.m_type;
      }
      set
      {
        // Changing the type leaves the inner line alone. It only changes what IsDecimal,
        // IsNumberType, the date checks, GetNumberFormat and GetNetType return.
        this.m_type = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public string ValidateExpression
    {
      get
      {
        return this.m_validateExpression;
      }
      set
      {
        this.m_validateExpression = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool Versioned
    {
      get
      {
        return this.m_versioned;
      }
      set
      {
        this.m_versioned = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool Visible
    {
      get
      {
        return this.m_visible;
      }
      set
      {
        // Visible starts true and is a separate field from Hidden: setting one never changes the
        // other, and this one is not mirrored.
        this.m_visible = value;
      }
    }

    /// <summary>
    /// Gigt an ob der Zeilen-Datentyp eine (Gleitzahl-) Zahl ist.
    /// </summary>
    public bool IsDecimal
    {
      get
      {
        // Counts only the four fixed-decimal number types; Number, Number_F0, Float and Double all
        // give false.
        return Type == LineType.Number_F1 || Type == LineType.Number_F4 || Type == LineType.Number_F2 || Type == LineType.Number_F6;
      }
    }
    /// <summary>
    /// Gibt an, ob der Zeileneintrag vom Datentyp eine Zahl ist.
    /// </summary>
    /// <remarks>Der Datentypn (LineType) Long integer wird nicht als Number interpretiert!</remarks>
    public bool IsNumberType
    {
      get
      {
        // Adds Number and Number_F0 to the IsDecimal set. Float and Double still give false, even
        // though GetNetType maps them to decimal.
        return Type == LineType.Number_F1 || Type == LineType.Number_F4 || Type == LineType.Number_F2 || Type == LineType.Number_F6 || Type == LineType.Number_F0 || Type == LineType.Number;
      }
    }
    /// <summary>
    /// Gibt an ob der Zeilen-Datentyp ein Datumstyp ist.
    /// </summary>
    public bool IsISODate
    {
      get
      {
        return Type == LineType.ISODate;
      }
    }
    /// <summary>
    /// Gibt an ob der Zeilen-Datentyp ein Datumstyp ist.
    /// </summary>
    public bool IsLegacyDate
    {
      get
      {
        return Type == LineType.Date;
      }
    }
    /// <summary>
    /// Gibt an ob der Zeilen-Datentyp ein Datumstyp ist.
    /// </summary>
    public bool IsDateType
    {
      get
      {
        // True for either date type, so callers that accept both formats need only this check.
        return IsISODate || IsLegacyDate;
      }
    }
    /// <summary>
    /// Gibt das .NET Number-Format zurück, in welchem für diese Zeile Number- oder Money-Typen angezeigt werden.
    /// </summary>
    /// <returns></returns>
    public string GetNumberFormat()
    {
      // Number_F2 and every non-number type fall through to this default; for example, a Text line
      // also yields "0.00".
      string returnValue = "0.00"; //Standard is two decimals.
      if (Type == LineType.Number_F0) //Ganzzahlen
      {
        returnValue = "0";
      }

      else if (Type == LineType.Number_F1) //Eine Nachkommastelle
      {
        returnValue = "0.0";
      }

      else if (Type == LineType.Number_F4) //Vier Nachkommastellen
      {
        returnValue = "0.0000";
      }
      else if (Type == LineType.Number_F6) //Sechs Nachkommastellen
      {
        // Under this pattern 1.2345678 formats as 1.2346, the same as for Number_F4.
        returnValue = "0.0000"; //Sechs nachkommastellen gibt es hier nicht in der Darstellung.
      }
      return returnValue;
    }
    
    /// <summary>
    /// Wandelt den Contenttyp in einen .NET Type um.
    /// </summary>
    /// <returns>wenn kein entsprechendes .NET Type gefunden wird, wird <code>System.String</code> zurückgegeben</returns>
    public Type GetNetType()
    {
      // Float, Double and the four fixed-decimal types map to decimal, and both date types map to
      // DateTime. Number, Number_F0 and every other type stay string.
      Type returnValue = typeof(string); //Default

      //Gleitzahl gibt es nicht in .NET System. Daher ist es eigentlich wurscht, was genommen wird.
      if (Type == LineType.Float || Type == LineType.Double || Type == LineType.Number_F1 || Type == LineType.Number_F2 || Type == LineType.Number_F4 || Type == LineType.Number_F6)
        returnValue = typeof(decimal);
      else if (Type == LineType.Date || Type == LineType.ISODate)
        returnValue = typeof(DateTime);
      return returnValue;
    }

    public override string ToString()
    {
      // Shows the key-like name rather than the caption, and gives null when Name was set to null.
      return this.Name;
    }
  }
}
