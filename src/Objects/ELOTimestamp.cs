namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.Globalization;
    using EloixClient.IndexServer;

    /// <summary>
    /// Wrapper class to hold timestamps in ELO format.
    /// </summary>
    public class ELOTimestamp
    {
        private const string FMT = "yyyy.MM.dd.HH.mm.ss";
        private DateTime m_date = DateTime.Now;

        public ELOTimestamp()
        {
        }


        public ELOTimestamp(string str)
        {
            m_date = DateTime.ParseExact(str, FMT, new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.AssumeUniversal);
        }


        public ELOTimestamp(DateTime dat)
        {
            m_date = dat;
        }


        /// <summary>
        /// Gets or sets timestamp value.
        /// </summary>
        public DateTime Date { get => m_date; set => m_date = value; }


        /// <summary>
        /// Creates a timestamp for <typeparamref name="DateTime.Now"/>.
        /// </summary>
        /// <returns></returns>
        public static ELOTimestamp Now()
        {
            return new ELOTimestamp();
        }


        public string ToUTCTimestamp()
        {
            return m_date.ToUniversalTime().ToString(FMT, new CultureInfo("en-US"));
        }


        public override string ToString()
        {
            return m_date.ToString(FMT, new CultureInfo("en-US"));
        }

    }
}
