/*
 * Checks that BanDays gives back the value it was set to.
 */
using NeocronSuite.Plugins.AccountManagement.ViewModel;
using Xunit;

namespace NeocronSuite.Plugins.AccountManagement.Tests
{
    public class BanDialogTests
    {
        [Fact]
        public void BanDays_KeepsTheValueGiven()
        {
            Assert.Equal(3, new BanViewModel { BanDays = 3 }.BanDays);
        }
    }
}
