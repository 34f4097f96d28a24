/*
 * Progress holder for index-server transfers: setting TotalBytes or BytesTransferred raises
 * StatusChanged and then calls the TransferStatusDelegate with the current counts. The delegate's
 * return value is stored as the cancel flag, which is exposed through Cancel.
 */
using System;
using EloixClient.IndexServer;
/// <summary>
/// Information about data transfer state of an IX call
/// </summary>
/// <param name="bytesTransferred"></param>
/// <param name="totalBytes"></param>
/// <returns>Return true to Cancel the operation</returns>
public delegate bool TransferStatusDelegate(long bytesTransferred, long totalBytes);

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{

  /// <summary>
  /// ELO data transfer state
  /// </summary>
  public class ELOTransferStatus
  {
    #region EVENTS

    public event EventHandler StatusChanged;

    /// <summary>
    /// Runs on every set of either counter. When a delegate is attached, its result overwrites
    /// m_cancel each time, so a Cancel set by hand lasts only until the next update. A delegate
    /// called before TotalBytes is set sees a total of zero.
    /// </summary>
    protected void FireStatusChanged()
    {
      if (StatusChanged != null)
        StatusChanged(this, new EventArgs());

      // call the delegate
      // when this returns true
      // the operation will be canceled
      if (m_transferDelegate != null)
        m_cancel = m_transferDelegate(m_bytesTransferred, m_totalBytes);
    }

    #endregion

    #region MEMBERS

    /// <summary>
    /// Cancel the transfere
    /// </summary>
    private bool m_cancel = false;

    /// <summary>
    /// bytes transferred so far
    /// </summary>
    private long m_bytesTransferred = 0;

    /// <summary>
    /// total number of bytes (if stream length is available)
    /// </summary>
    private long m_totalBytes = 0;

    /// <summary>
    /// intermediate info delegate
    /// </summary>
    private TransferStatusDelegate m_transferDelegate = null;
    #endregion

    #region PROPERTIES

    /// <summary>
    /// Cancel the transfere
    /// </summary>
    public bool Cancel
    {
      set { m_cancel = value; }
      get { return m_cancel; }
    }

    /// <summary>
    /// byte stream is read
    /// </summary>
    public long BytesTransferred
    {
      set
      {
        // record the new value
        m_bytesTransferred = value;

        FireStatusChanged();
      }
      get { return m_bytesTransferred; }
    }

    /// <summary>
    /// total byte size of the stream
    /// </summary>
    public long TotalBytes
    {
      set
      {
        // record the new value
        m_totalBytes = value;

        FireStatusChanged();
      }
      get { return m_totalBytes; }
    }

    /// <summary>
    /// delegate
    /// </summary>
    public TransferStatusDelegate TransferStatus
    {
      set { m_transferDelegate = value; }
      get { return m_transferDelegate; }
    }
    #endregion


  }
}
