/*
 * Checks the future bill run to-do list, once through the rendered page and once by calling the
 * applet's IToDoList grid setup directly over seed data with one broken condition.
 */
using System.Collections.Specialized;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Billing.Tests
{
    public class ToDoListTests
    {
        [Fact]
        public void ToDoListShowsOneRowPerFutureBillRunSchedule()
        {
            Browser lBrowser = new Browser().Open("/");

            // Skip(1) drops each row's first column; only future schedules appear, in exactly this
            // order.
            Assert.Equal(new[]
            {
                new[] { "2031-03-01", "Utility", "RES", "2031-02-01", "2031-02-28", "2031-03-02", "2031-03-31", "Monthly utility run" },
                // Its own time schedule has key 1, so the date is that of the task's root schedule.
                new[] { "2031-09-01", "Interim", "INT", "2031-08-01", "2031-08-31", "2031-09-02", "2031-09-30", "Interim run" }
            }, lBrowser.Rows().Select(r => r.Skip(1).ToArray()).ToArray());
            Assert.DoesNotContain("Old utility run", lBrowser.Html);
            Assert.DoesNotContain(">Cycle<", lBrowser.Html);
            Assert.Contains("value=\"OnClickEditActionCommand\">Edit</button>", lBrowser.Html);
        }

        [Fact]
        public void ConditionThatFailsToLoadStopsTheList()
        {
            // A fresh copy comes first, so the broken condition stays out of the file other tests
            // use.
            SeedData.Copy();
            // The condition is cut off mid-element, so it cannot be parsed as XML.
            SeedData.Edit("Task", "TaskKey", "1", "Condition", "<BillRunTaskCondition><RunType>Utility");
            VisualApplet lApplet = (VisualApplet)ServerApplication.NewComponent("Welririx.Billing.BillRunSchedulPreviewFutureRunApplet", new AccessUser());
            lApplet.Start();
            Grid lGrid = new Grid();

            Result lResult = ((IToDoList)lApplet).InitializeToDoListGrid(lGrid, lApplet.CurrentUser, new StringDictionary());

            Assert.False(lResult.IsSuccess);
            Assert.Contains(lResult.Messages, m => m.Contains("Monthly utility run could not be read"));
            // The failure leaves the grid without any rows rather than partly filled.
            Assert.Empty(lGrid.State.Rows);
        }
    }
}
