/*
 * Tests logging in to the test archive: the archive name and user after a login, the error text
 * when the password is wrong, and a background login that a poller finishes and that Dispose ends.
 */
using System;
using System.Threading;
using Xunit;

namespace ELOIXWrapper.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void LoginGivesArchiveNameAndUser()
        {
            using (var wrapper = TestRepo.Login(TestRepo.NewConfig("Contracts")))
            {
                Assert.Equal("Contracts", wrapper.GetArcName());
                Assert.Equal("Administrator", wrapper.ActiveUserName);
                // The Administrator account has id 0.
                Assert.Equal(0, wrapper.ActiveUserId);
            }
        }

        [Fact]
        public void WrongPasswordGivesLoginError()
        {
            var config = TestRepo.NewConfig();
            config.Password = "wrong";
            var wrapper = config.CreateWrapper();
            var ex = Assert.ThrowsAny<Exception>(() => wrapper.Login());
            Assert.Contains("Login failed", ex.Message);
        }

        [Fact]
        public void BackgroundLoginLogsInFromPollerAndDisposeEndsSession()
        {
            var wrapper = TestRepo.NewConfig().CreateWrapper();
            wrapper.StartBackgroundLogin();
            // The loop waits at most 100 × 50 ms, about five seconds, for the background login to
            // produce a valid ticket.
            for (int i = 0; i < 100 && !wrapper.CheckTicket(); i++) Thread.Sleep(50);
            Assert.True(wrapper.CheckTicket());
            Assert.Equal("Administrator", wrapper.ActiveUserName);
            wrapper.Dispose();
            // After Dispose the ticket is no longer valid, so the session has been ended.
            Assert.False(wrapper.CheckTicket());
        }
    }
}
