/*
 * ELOIXWrapper: users, groups, rights, keyword lists, the user profile and colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        public string LookupUserID(int userId)
        {
            throw new NotImplementedException();
        }

        public int LookupUserName(string userName)
        {
            throw new NotImplementedException();
        }

        private ELOUserInfo castToUserInfo(UserInfo userInfo)
        {
            throw new NotImplementedException();
        }

        public override ELOUserProfile ReadUserProfile(string userId)
        {
            throw new NotImplementedException();
        }

        public override ELOKeyword GetKeyword(string groupName, bool useCache)
        {
            throw new NotImplementedException();
        }

        public ELOKeywordCollection GetKeywords(string keywordListId)
        {
            throw new NotImplementedException();
        }

        public override Hashtable GetKeywordingFormNames(bool documentForms, bool structureForms, bool searchForms)
        {
            throw new NotImplementedException();
        }

        public ELOColorList GetColorList()
        {
            throw new NotImplementedException();
        }

        private Keyword searchForKeyword(Keyword[] keywords, string text, bool ignoreCase, ArrayList path)
        {
            throw new NotImplementedException();
        }
    }
}
