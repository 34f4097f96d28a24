/*
 * Wraps an IndexServer SordHist entry, reading and writing its fields straight through the wrapped
 * object. The two timestamps are stored as strings in ELOTimestamp format and converted to and
 * from nullable DateTime values.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using EloixClient.IndexServer;

    public class ELOSordHistory
    {
        private SordHist m_innerHist = null;

        public ELOSordHistory(SordHist sordHist)
        {
            m_innerHist = sordHist;
        }

        public string GUID { get => m_innerHist.histGuid; set => m_innerHist.histGuid = value; }
        public string ObjectGUID { get => m_innerHist.objGuid; set => m_innerHist.objGuid = value; }
        public DateTime? Date 
        { 
            get 
            {
                // A null or empty string reads as null. Otherwise ELOTimestamp parses it exactly
                // and throws on a string in any other format.
                if(! string.IsNullOrEmpty(m_innerHist.timeStampLocal))
                    return new ELOTimestamp(m_innerHist.timeStampLocal).Date;
                return null;
            }
            set 
            {
                // Assigning null stores null in the history entry rather than an empty string.
                m_innerHist.timeStampLocal = value.HasValue ? new ELOTimestamp(value.Value).ToString() : null;
            }
        }
        public DateTime? DateUTC
        {
            get
            {
                // Both getters use the same ELOTimestamp parse, which assumes UTC input;
                // ParseExact then returns the value converted to local time.
                if (!string.IsNullOrEmpty(m_innerHist.timeStampUTC))
                    return new ELOTimestamp(m_innerHist.timeStampUTC).Date;
                return null;
            }
            set
            {
                m_innerHist.timeStampUTC = value.HasValue ? new ELOTimestamp(value.Value).ToString() : null;
            }
        }
        public SordHist InnerHistory { get => m_innerHist; set => m_innerHist = value; }
        public string UserName { get => m_innerHist.userName; set => m_innerHist.userName = value; }
        public int UserID { get => m_innerHist.userNo; set => m_innerHist.userNo = value; }
        public string Workstation { get => m_innerHist.workStation; set => m_innerHist.workStation = value; }
    }
}
