/*
 * Checks that a new AddinModule takes its add-in name and first ribbon tab caption from the
 * resources.
 */
using AgentOutlookAddIn;
using Xunit;

namespace Tests
{
    public class ModuleTests
    {
        [Fact]
        public void ModuleSetsUpItsRibbonFromTheResources()
        {
            var module = new AddinModule();
            Assert.Equal("Cloud Drive Add-in", module.AddinName);
            Assert.Equal("Cloud Drive", module.adxRibbonTab.Controls[0].Caption);
        }
    }
}
