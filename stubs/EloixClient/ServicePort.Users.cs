// Stand-in for the index server: the service calls on users, groups and keyword lists.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public int checkinUser(UserInfo userInfo, CheckinUsersZ checkinUsersZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public void checkinUsers(UserInfo[] userInfos, CheckinUsersZ checkinUsersZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public Keyword[] checkoutKeywords(string[] ids, KeywordZ keywordZ, int max, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public UserInfo checkoutUser(string userId, CheckoutUsersZ checkoutUsersZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public UserInfo[] checkoutUsers(string[] ids, CheckoutUsersZ checkoutUsersZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public UserInfo createUser(string templateId)
        {
            throw new NotImplementedException();
        }
    }
}
