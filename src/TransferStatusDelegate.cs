/*
 * Progress callback that is given the bytes moved so far and the total, and answers with a bool.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public delegate bool TransferStatusDelegate(long bytesTransferred, long bytesTotal);
}
