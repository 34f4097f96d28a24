/*
 * Keeps the lines of a mask in a plain list and finds them by name, ignoring case, or by their
 * Index value. AddLine checks for an existing name first and otherwise creates, fills and appends
 * a new line, so repeated calls with one name return the same object.
 */
using System;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
  /// <summary>
  /// 
  /// </summary>
  [Serializable]
  public class ELODocMaskLineCollection : List<ELODocMaskLine>
  {
    /// <summary>
    /// 
    /// </summary>
    /// <param name="groupName"></param>
    /// <param name="caption"></param>
    /// <param name="lineType"></param>
    /// <returns></returns>
    public ELODocMaskLine AddLine(string groupName, string caption = null, LineType lineType = LineType.Text)
    {
      // An existing line is returned unchanged and the caption and type passed in are ignored:
      // adding "Amount" as Number after "AMOUNT" as Text leaves it Text.
      if (!this.ContainsLine(groupName))
      {
        ELODocMaskLine maskLine = new ELODocMaskLine();
        maskLine.Name = groupName;
        maskLine.Caption = caption;
        maskLine.Type = lineType;
        this.Add(maskLine);
        return maskLine;
      }
      else
      {
        return this[groupName];
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public bool ContainsLine(string groupName)
    {
      bool returnValue = false;

      foreach (ELODocMaskLine item in this)
      {
        // Compares ignoring case under the current culture, and the first match ends the scan.
        if (string.Compare(item.Name, groupName, true) == 0)
        {
          returnValue = true;
          break;
        }
      }
      return returnValue;
    }

    public ELODocMaskLine this[string groupName]
    {
      get
      {
        // Gives null when no name matches; the int indexer inherited from List still reaches lines
        // by position.
        ELODocMaskLine returnValue = null;
        foreach (ELODocMaskLine item in this)
        {
          if (string.Compare(item.Name, groupName, true) == 0)
          {
            returnValue = item;
            break;
          }
        }
        return returnValue;
      }
    }

    /// <summary>
    /// Gibt die Zeile an dem Index aus oder <code>null</code>, wenn der Index nicht vorhanden ist.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ELODocMaskLine GetByIndex(int index)
    {
      ELODocMaskLine returnValue = null;
      foreach (ELODocMaskLine item in this)
      {
        // Matches the Index property, which starts at -1, so GetByIndex(-1) finds the first line
        // whose Index was never set.
        if (item.Index == index)
        {
          returnValue = item;
          break;
        }
      }
      return returnValue;
    }
  }
}
