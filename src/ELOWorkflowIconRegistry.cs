/*
 * Supplies workflow node images by downloading a node's icon document from the repository once per
 * icon id and caching the result. Failed downloads are cached as null, so a failure is not
 * retried. When no image is obtained, a built-in resource is chosen by the node's type. Dispose
 * releases every cached image, so images handed out from the cache must not be used afterwards.
 */
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
  public class ELOWorkflowIconRegistry : IDisposable
  {
    Dictionary<string, Image> m_nodeIcons = new Dictionary<string, Image>();
    IELOIXWrapper m_ixWrapper = null;

    public ELOWorkflowIconRegistry(IELOIXWrapper ixWrapper)
    {
      m_ixWrapper = ixWrapper;
    }

    public void Dispose()
    {
      foreach (Image image in m_nodeIcons.Values)
      {
        image?.Dispose();
      }
      m_nodeIcons.Clear();
    }

    /// <summary>
    /// Return an icon for a node. The icon is loaded from the repository by the node's icon id;
    /// if none can be loaded, it is determined by the type of the node.
    /// </summary>
    /// <param name="wfNode">The node that has requested its icon.</param>
    public Image GetNodeImage(ELOWorkflowNode wfNode)
    {
      Image resultImage = null;

      // Ids beginning with "(E10E1000", compared case-insensitively, are never downloaded and go
      // straight to the type-based fallback.
      if (!string.IsNullOrWhiteSpace(wfNode.IconId) && !wfNode.IconId.ToUpper().StartsWith("(E10E1000"))
      {
        if (!m_nodeIcons.ContainsKey(wfNode.IconId))
        {
          using (MemoryStream ms = new MemoryStream())
          {
            try
            {
              string outExt = null;
              m_ixWrapper.DownloadDocument(wfNode.IconId, ms, ref outExt, new ELOTransferStatus());
              ms.Seek(0, SeekOrigin.Begin);
              // The image reads from its stream for its whole lifetime, so it gets its own copy.
              resultImage = Image.FromStream(new MemoryStream(ms.ToArray()));
            }
            catch (Exception exp)
            {

            }
            // The entry is added even when download or decoding failed, so later calls for this id
            // get null from the cache and use the fallback.
            m_nodeIcons.Add(wfNode.IconId, resultImage);
          }
        }
        else
        {
          resultImage = m_nodeIcons[wfNode.IconId];
        }
      }

      if (resultImage == null)
      {
        // Types without a case, such as 6, return null.
        switch (wfNode.Type)
        {
          case 1:
            resultImage = Properties.Resources.workflow_item_person_large;
            break;
          case 2:
            resultImage = Properties.Resources.workflow_item_person_large;
            break;
          case 3:
            resultImage = Properties.Resources.workflow_icon_stretch_large;
            break;
          case 5:
            resultImage = Properties.Resources.workflow_icon_squeeze_large;
            break;
          case 4:
            resultImage = Properties.Resources.workflow_icon_ifnode_large;
            break;
          case 7:
            resultImage = Properties.Resources.workflow_icon_cycle_large;
            break;
        }
      }
      return resultImage;
    }
  }
}
