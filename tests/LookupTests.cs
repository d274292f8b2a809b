/*
 * Tests the run type and lookup behaviour of the schedule editor opened from the home page's
 * grdPreviewSchedulerRun grid. They check which criteria boxes show, whether the Bill Type label
 * carries the required marker, and what bill type key the saved condition holds. A lookup opens a
 * grdLookup grid, and its OK press puts the picked row's code in the box while the condition
 * stores that row's key.
 */
using System.Linq;
using Xunit;

namespace Welririx.Billing.Tests
{
    public class LookupTests
    {
        /// <summary>
        /// Presses the edit command on row key 2 of the home page grid, the run the tests use as
        /// the Interim schedule.
        /// </summary>
        private static Browser OpenInterimSchedule()
        {
            return new Browser().Open("/").Press("OnClickEditActionCommand", "grdPreviewSchedulerRun", "2");
        }

        [Fact]
        public void RunTypeChangeSetsTheCriteriaAndTheBillType()
        {
            // The posted RES is replaced by INT once the run type is Interim.
            Browser lBrowser = OpenInterimSchedule().Press("OnClickRunType", "ddRunType", "Interim", "ebBillType", "RES");
            Assert.Equal("INT", lBrowser.Value("ebBillType"));

            // CDR, a licensed run type, as posted behind the licence check.
            lBrowser.Press("OnClickRunType", "ddRunType", "CDR");
            // CDR hides the billing date range and the cycle box, and removes the required marker
            // from Bill Type.
            Assert.False(lBrowser.Shows("ebBillingFromDate"));
            Assert.False(lBrowser.Shows("ebCycle"));
            Assert.DoesNotContain("title=\"Bill Type\" /><span class=\"required\">", lBrowser.Html);

            lBrowser.Press("OnClickRunType", "ddRunType", "Interim");
            // Returning to Interim shows the cycle box again and restores the required marker.
            Assert.True(lBrowser.Shows("ebCycle"));
            Assert.Contains("title=\"Bill Type\" /><span class=\"required\">", lBrowser.Html);

            // The utility run switched to Interim is saved with the bill type the box shows.
            new Browser().Open("/").Press("OnClickEditActionCommand", "grdPreviewSchedulerRun", "1")
                .Press("OnClickRunType", "ddRunType", "Interim").Press("OnClickSave");
            // Schedule 1 saved after switching to Interim stores key 4, matching the INT code the
            // box shows.
            Assert.Contains("<BillType>4</BillType>", Browser.Condition("1"));
        }

        [Fact]
        public void BillTypeLookupPutsThePickedCodeInTheBoxAndItsKeyInTheCondition()
        {
            Browser lBrowser = OpenInterimSchedule().Press("OnClickBillTypePopup", "ebCycle", "C01");
            // For an Interim run the bill type lookup lists only INT and INT2, with the current
            // key 4 preselected.
            Assert.Equal(new[] { "INT", "INT2" }, lBrowser.Rows().Select(r => r[1]).ToArray());
            Assert.Contains("value=\"4\" checked=\"checked\"", lBrowser.Html);

            // OK on key 6 puts INT2 in the box and leaves the cycle at C01; saving then stores 6.
            lBrowser.Press("OnClickOK", "grdLookup", "6");
            Assert.Equal("INT2", lBrowser.Value("ebBillType"));
            Assert.Equal("C01", lBrowser.Value("ebCycle"));

            lBrowser.Press("OnClickSave");
            Assert.Contains("<BillType>6</BillType>", Browser.Condition("2"));
        }

        [Fact]
        public void BillTypeOfTheCdrFamilyHidesTheCriteria()
        {
            Browser lBrowser = OpenInterimSchedule().Press("OnClickBillTypePopup", "ddRunType", "Utility");
            // For a Utility run the lookup lists all five bill types in this order.
            Assert.Equal(new[] { "RES", "COM", "INT", "CDR1", "INT2" }, lBrowser.Rows().Select(r => r[1]).ToArray());

            // Key 5 is CDR1, so picking it hides the cycle box and drops the required marker, just
            // as the CDR run type does.
            lBrowser.Press("OnClickOK", "grdLookup", "5");

            Assert.Equal("CDR1", lBrowser.Value("ebBillType"));
            Assert.False(lBrowser.Shows("ebCycle"));
            Assert.DoesNotContain("title=\"Bill Type\" /><span class=\"required\">", lBrowser.Html);
        }

        [Fact]
        public void LookupCancelChangesNothing()
        {
            // Cancel with row 6 selected leaves INT in the box and the cycle box visible.
            Browser lBrowser = OpenInterimSchedule().Press("OnClickBillTypePopup", "ebBillType", "INT")
                .Press("OnClickCancel", "grdLookup", "6");

            Assert.Equal("INT", lBrowser.Value("ebBillType"));
            Assert.True(lBrowser.Shows("ebCycle"));
        }

        [Fact]
        public void RouteLookupPutsThePickedRouteIdInTheBox()
        {
            Browser lBrowser = OpenInterimSchedule().Press("OnClickRoutePopup");
            // The route lookup lists routes in this order and preselects key 3.
            Assert.Equal(new[] { "R-EAST", "R-NORTH", "R-SOUTH" }, lBrowser.Rows().Select(r => r[1]).ToArray());
            Assert.Contains("value=\"3\" checked=\"checked\"", lBrowser.Html);

            // OK on key 4 puts route id R-EAST in the address route box.
            lBrowser.Press("OnClickOK", "grdLookup", "4");

            Assert.Equal("R-EAST", lBrowser.Value("ebAddressRoute"));
        }
    }
}
