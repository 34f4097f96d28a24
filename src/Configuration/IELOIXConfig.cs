/*
 * Holds the settings a client uses to connect and sign in: addresses of the index, AM and document
 * servers, credentials, country and language, an escape character, timing values, a structure
 * mask, a run-as name and single sign-on, plus a dictionary for anything else. Every property
 * except OtherParameters can be read and written independently.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    /// <summary>
    /// ComVisible with a fixed GUID gives COM clients a stable identity for this interface; a new
    /// GUID would make it a different interface to them.
    /// </summary>
    [ComVisible(true), GuidAttribute("16D0A49B-7FA7-4c6a-8EE6-3F6A81806CBC")]
    public interface IELOIXConfig
    {
        int ConnectionTimeout
        {
            get;
            set;
        }

        string ApplicationID
        {
            get;
            set;
        }

        string ApplicationVersion
        {
            get;
            set;
        }

        string AMServerURL
        {
            get;
            set;
        }

        string IndexServerURL
        {
            get;
            set;
        }

        string Country
        {
            get;
            set;
        }

        string Language
        {
            get;
            set;
        }

        string Password
        {
            get;
            set;
        }

        string UserName
        {
            get;
            set;
        }

        string EscapeChar
        {
            get;
            set;
        }

        int PollingInterval
        {
            get;
            set;
        }

        int RetryTimeout
        {
            get;
            set;
        }

        string StructureMaskID
        {
            get;
            set;
        }

        /// <summary>
        /// Only a getter is offered, so callers add or change entries in the returned dictionary
        /// instead of assigning a new one.
        /// </summary>
        Dictionary<string, string> OtherParameters
        {
            get;
        }

        string DocServerURL
        {
            get;
            set;
        }

        string RunAs
        {
            get;
            set;
        }

        bool UseSSO
        {
            get;
            set;
        }
    }
}
