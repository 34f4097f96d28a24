/*
 * Attribute that attaches a sub-type name and an optional base AspectLineType, Default when
 * omitted, both fixed once set in the constructor.
 */
using EloixClient;
using EloixClient.IndexServer;
using Belveza.Forms.Attributes;
using System;
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{

  public class AspectSubTypeAttribute : Attribute
  {
    public AspectSubTypeAttribute(string subType, AspectLineType baseType = AspectLineType.Default)
    {
      SubType = subType;
      BaseType = baseType;
    }
    public string SubType { get; private set; }
    public AspectLineType BaseType { get; private set; }
  }

}
