/*
 * Two MIME save formats: SAVE_RFC822 is 0 and SAVE_RFC1521 is 1.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Exchange
{
    public enum MIMESAVETYPE
    {
        // Fields
        SAVE_RFC822 = 0,
        SAVE_RFC1521 = 1,
    }
}
