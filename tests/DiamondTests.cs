/*
 * Checks Diamond.updateUserDiamond on a newly initialized user: +7 applies, -8 is refused leaving
 * 7, and -7 brings the balance exactly to 0.
 */
using QuaroNor;
using Xunit;

namespace Tests
{
    public class DiamondTests : Fresh
    {
        [Fact]
        public void SpendLargerThanBalanceIsRefusedAndGainsAlwaysApply()
        {
            User.main = null;
            User.initializeMainUser();
            Assert.True(Diamond.updateUserDiamond(7));
            Assert.False(Diamond.updateUserDiamond(-8));
            Assert.Equal(7, User.main.diamonds);
            Assert.True(Diamond.updateUserDiamond(-7));
            Assert.Equal(0, User.main.diamonds);
        }
    }
}
