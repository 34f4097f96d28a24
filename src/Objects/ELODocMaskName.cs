/*
 * Wraps an index server MaskName so it can be sorted and queried. Every property reads or writes
 * the wrapped object directly, and no copy of its values is kept here. The constructor stores the
 * given MaskName without a check, so it must be non-null before any member is used. The derived
 * members convert the id to text, turn the integer data organisation into a DocMaskDataOrg value
 * and test it, and recognise system masks by a fixed GUID prefix.
 */
using System;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
  [Serializable]
  public class ELODocMaskName : IComparable<ELODocMaskName>
  {

    /// <summary>
    /// The only state. Changes made through these properties land in the wrapped object, so anyone
    /// else holding it sees them.
    /// </summary>
    private MaskName m_innerMaskName = null;


    /// <summary>
    /// 
    /// </summary>
    /// <param name="innerMaskName"></param>
    public ELODocMaskName(MaskName innerMaskName)
    {
      this.m_innerMaskName = innerMaskName;
    }
    /// <summary>
    /// 
    /// </summary>
    public bool BarcodeMask
    {
      get
      {
        return m_innerMaskName.barcodeMask;
      }
      set
      {
        m_innerMaskName.barcodeMask = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public DocMaskDataOrg DataOrg
    {
      get
      {
        // The stored int is cast as is, so a value with no named DocMaskDataOrg member passes
        // through and makes all three Is checks false.
        return (DocMaskDataOrg)this.m_innerMaskName.dataOrganisation;
      }
      set
      {
        m_innerMaskName.dataOrganisation = (int)value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool DocumentMask
    {
      get
      {
        return m_innerMaskName.documentMask;
      }
      set
      {
        m_innerMaskName.documentMask = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool FolderMask
    {
      get
      {
        return m_innerMaskName.folderMask;
      }
      set
      {
        m_innerMaskName.folderMask = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public string Name
    {
      get
      {
        return m_innerMaskName.name;
      }
      set
      {
        m_innerMaskName.name = value;
      }
    }

    public string GUID
    {
      get
      {
        return m_innerMaskName.guid;
      }
      set
      {
        m_innerMaskName.guid = value;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public int ID
    {
      get
      {
        return m_innerMaskName.id;
      }
      set
      {
        m_innerMaskName.id = value;
      }
    }

    /// <summary>
    /// Name des Maskenpakets in welchem die Maske liegt, sofern vorhanden!
    /// </summary>
    public string PackageName
    {
      get
      {
        return m_innerMaskName.packageName;
      }
      set
      {
        m_innerMaskName.packageName = value;
      }
    }

    public bool Region
    {
      get
      {
        return m_innerMaskName.region;
      }
      set
      {
        m_innerMaskName.region = value;
      }
    }

    public bool SearchMask
    {
      get
      {
        return m_innerMaskName.searchMask;
      }
      set
      {
        m_innerMaskName.searchMask = value;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public string IDString
    {
      get
      {
        return Convert.ToString(m_innerMaskName.id);
      }
      set
      {
        // Convert.ToInt32 throws FormatException for text such as "12a" and returns 0 for null, so
        // setting IDString to null sets the id to 0.
        m_innerMaskName.id = Convert.ToInt32(value);
      }
    }
    /// <summary>
    /// Compares the mask names case-insensitively.
    /// </summary>
    public int CompareTo(ELODocMaskName other)
    {
      // A null other returns -1, placing this mask before it. Otherwise only the names are
      // compared, ignoring case, so "Invoice" and "INVOICE" compare as 0.
      if (other != null)
        return String.Compare(this.Name, other.Name, true);
      else
        return -1;
    }
    /// <summary>
    /// 
    /// </summary>
    public bool IsAspects
    {
      get
      {
        return this.DataOrg == DocMaskDataOrg.Aspects;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool IsTable
    {
      get
      {
        return this.DataOrg == DocMaskDataOrg.Table;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool IsObjKeys
    {
      get
      {
        return this.DataOrg == DocMaskDataOrg.ObjKeys;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool IsSystemMask
    {
      get
      {
        //System masks have specific GUIDs
        if (!string.IsNullOrEmpty(this.GUID))
        {
          // Only the prefix is checked, so any GUID that begins with it counts, whatever follows.
          if (this.GUID.StartsWith("(E10E1000-E100-E100-E100"))
            return true;
        }
        return false;
      }
    }

    public override string ToString()
    {
      return this.Name;
    }
  }
}
