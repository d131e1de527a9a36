using System.Security.Principal;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class AccountUtilsTests
    {
        [Fact]
        public void ClassifiesTheLoggedInAccount()
        {
            // under Mono the account name has no DOMAIN\ part: the whole name is the user
            string account = WindowsIdentity.GetCurrent().Name;

            // IndexOf gives -1 when there is no backslash, so Substring(0) keeps the whole name;
            // the expected user name is lower case.
            Assert.Equal(account.Substring(account.IndexOf('\\') + 1).ToLower(), AccountUtils.UserName);
            Assert.Equal(account.ToUpper().Contains("AGILENT") || account.ToUpper().Contains("KEYSIGHT"), AccountUtils.IsAgilent);
            Assert.Equal(AccountUtils.UserName == "saservice", AccountUtils.IsService);
            // not safactory in the manufacturing group, and no factory utilities folder
            Assert.False(AccountUtils.IsFactory);
            // With IsFactory false, both authorization flags are expected to follow IsService
            // alone.
            Assert.Equal(AccountUtils.IsService, AccountUtils.Authorize);
            Assert.Equal(AccountUtils.IsService, AccountUtils.AuthorizeInternal);
        }
    }
}
