/*
 * Parses one reference string into an id, a GUID or a name, optionally wrapped in a path prefix,
 * and lets explicit guid and name arguments override what was parsed. The Has* properties and
 * ToString then pick the most specific part available.
 */
using System;
using System.Text.RegularExpressions;
using EloixClient.IndexServer;
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
  public class IdNameGuid
  {
    public const string PREFIX_ARCPATH = "ARCPATH";
    public const string PREFIX_FSPATH = "FSPATH";

    /// <summary>
    /// Matches, for example, "ARCPATH[123]:/a/b" into PathType ARCPATH, IdOrGuid 123 and Path /a/b.
    /// The bracketed part is optional.
    /// </summary>
    private Regex m_rexPath = new Regex(@"^(?<PathType>FSPATH|ARCPATH)(\[(?<IdOrGuid>[^\]]+)\])?:(?<Path>.+)", RegexOptions.Compiled);

    public IdNameGuid(string guidOrId, string guid = null, string name = null)
    {
      int localid;
      string localGuidOut = String.Empty;

      Match match = m_rexPath.Match(guidOrId);
      if (match.Success)
      {
        PathType = match.Groups["PathType"].Value;
        Path = match.Groups["Path"].Value;
        // Without brackets this group is empty, so the reference falls through to an empty Name
        // and HasName stays false.
        guidOrId = match.Groups["IdOrGuid"].Value;
      }
      if (int.TryParse(guidOrId, out localid))
      {
        ID = localid;
      }
      else if (ELOTools.ParseGuid(guidOrId, ref localGuidOut) != Guid.Empty)
      {
        GUID = localGuidOut;
      }
      else
      {
        Name = guidOrId;
      }
      if (!String.IsNullOrEmpty(guid))
        GUID = guid;
      if (!String.IsNullOrEmpty(name))
        Name = name;
    }

    public int? ID { get; set; }
    public string GUID { get; set; }
    public string Name { get; set; }
    public string Path { get; set; }
    public string PathType { get; set; }

    public bool HasID { get { return (ID.HasValue && ID.Value != -1); } }
    public bool HasGUID { get { return !String.IsNullOrEmpty(GUID); } }
    public bool HasName { get { return !String.IsNullOrEmpty(Name); } }
    public bool HasPath { get { return !String.IsNullOrEmpty(Path); } }
    /// <summary>
    /// Path is not considered, so a bare path reference counts as empty.
    /// </summary>
    public bool IsEmpty { get { return !HasID && !HasName && !HasGUID; } }

    public override string ToString()
    {
      if (HasGUID)
        return GUID;
      else if (HasID)
        return ID.Value.ToString();
      else if (HasName)
        return Name;
      else if (HasPath)
        return Path;
      else
        return base.ToString();
    }
  }
  
}
