/*
 * Drives the schedule preview page through the test Browser to check the dialog that modifies a
 * scheduled bill run: opening it from the selected grid row, saving changes into the stored
 * condition, and rejecting invalid values. Each test edits grid key 2, the Interim run, and reads
 * the saved condition back with Browser.Condition to see what reached the store.
 */
using System.Linq;
using Xunit;

namespace Welririx.Billing.Tests
{
    public class ModifyDialogTests
    {
        /// <summary>
        /// Selects key 2 in grdPreviewSchedulerRun and presses Edit, the starting point of the save
        /// tests.
        /// </summary>
        private static Browser OpenInterimSchedule()
        {
            return new Browser().Open("/").Press("OnClickEditActionCommand", "grdPreviewSchedulerRun", "2");
        }

        [Fact]
        public void EditOpensTheDialogFilledFromTheStoredCondition()
        {
            // Edit with nothing selected must not open the dialog but ask for a selection instead.
            Browser lBrowser = new Browser().Open("/").Press("OnClickEditActionCommand");
            Assert.Contains("Select one scheduled bill run to edit.", lBrowser.Html);

            lBrowser.Press("OnClickEditActionCommand", "grdPreviewSchedulerRun", "2");

            Assert.Contains("Modify Scheduled Bill Run", lBrowser.Html);
            Assert.Equal("Interim", lBrowser.Value("ddRunType"));
            Assert.Equal("INT", lBrowser.Value("ebBillType"));
            Assert.Equal("R-SOUTH", lBrowser.Value("ebAddressRoute"));
            Assert.Equal("250", lBrowser.Value("ebCommitInterval"));
            Assert.Equal("2031-09-02", lBrowser.Value("ebBillDate"));
            Assert.Equal("2031-09-30", lBrowser.Value("ebDueDate"));
            Assert.Equal("2031-08-01", lBrowser.Value("ebBillingFromDate"));
            Assert.Equal("RES", lBrowser.Value("ebAccountClass"));
            // Blank criteria show as empty fields rather than as their stored placeholder.
            Assert.Equal("", lBrowser.Value("ebBillingStatus"));
            Assert.Equal("", lBrowser.Value("ebAccountArea"));
            // A checked box reads as "on", the form default, while the unchecked post-bills box
            // has no value at all.
            Assert.Equal("on", lBrowser.Value("cbPreSelected"));
            Assert.Null(lBrowser.Value("cbPostBills"));
        }

        [Fact]
        public void SaveWritesTheConditionAndReloadsTheList()
        {
            Browser lBrowser = OpenInterimSchedule()
                .Press("OnClickSave", "ebDueDate", "2031-10-15", "ebCycle", "C02", "ebAddressRoute", "R-EAST");

            // Row 1 is the Interim run and column 7 its due date, which was 2031-09-30 before the
            // save.
            Assert.Equal("2031-10-15", lBrowser.Rows()[1][7]);
            string lsCondition = Browser.Condition("2");
            Assert.Contains("<BillDueDate>2031-10-15T00:00:00</BillDueDate>", lsCondition);
            Assert.Contains("<BillingCycle>C02</BillingCycle>", lsCondition);
            // The route is stored as its key, and the blank criteria as "****" again.
            Assert.Contains("<MeterReadingRoute>4</MeterReadingRoute>", lsCondition);
            Assert.Contains("<BillingStatus>****</BillingStatus>", lsCondition);
            Assert.Contains("<AccountArea>****</AccountArea>", lsCondition);
            Assert.Contains("<RunBy>E100</RunBy>", lsCondition);
        }

        /// <summary>
        /// The first case uses the bill date itself as the due date, so the due date must be
        /// strictly later.
        /// </summary>
        [Theory]
        [InlineData("ebDueDate", "2031-09-02", "The due date must be after the bill date.")]
        [InlineData("ebBillingStatus", "GONE", "The billing status is not a known billing status.")]
        [InlineData("ebAccountClass", "GONE", "The account class is not a known account class.")]
        [InlineData("ebCycle", "GONE", "The cycle is not a known billing cycle.")]
        [InlineData("ebAddressRoute", "GONE", "The route is not a known route.")]
        [InlineData("ebAccountArea", "GONE", "The account area is not a known account area.")]
        public void SaveOfAnInvalidValueShowsItsMessageAndSavesNothing(string p_sField, string p_sValue, string p_sMessage)
        {
            // Read before the save so the final check proves the failed save left the condition
            // unchanged.
            string lsStored = Browser.Condition("2");
            Browser lBrowser = OpenInterimSchedule().Press("OnClickSave", p_sField, p_sValue);

            Assert.Contains("<li>" + p_sMessage + "</li>", lBrowser.Html);
            // The rejected value stays in its field for correction.
            Assert.Equal(p_sValue, lBrowser.Value(p_sField));
            Assert.Equal(lsStored, Browser.Condition("2"));
        }
    }
}
