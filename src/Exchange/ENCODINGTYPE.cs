/*
 * MIME body encoding kinds, numbered in the order listed from IET_BINARY at 0 up to IET_LAST at
 * 13; each step raises the value by one, and IET_LAST is the highest value.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Exchange
{
    public enum ENCODINGTYPE
    {
        // Fields
        IET_BINARY = 0,
        IET_BASE64 = 1,
        IET_UUENCODE = 2,
        IET_QP = 3,
        IET_7BIT = 4,
        IET_8BIT = 5,
        IET_INETCSET = 6,
        IET_UNICODE = 7,
        IET_RFC1522 = 8,
        IET_ENCODED = 9,
        IET_CURRENT = 10,
        IET_UNKNOWN = 11,
        IET_BINHEX40 = 12,
        IET_LAST = 13,
    }
}
