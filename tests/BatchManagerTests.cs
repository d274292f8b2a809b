/*
 * Drives the batch manager page through a Browser helper that posts form values by name, then
 * checks the returned HTML, the rows of the Task, Schedule and BillRunSchedule tables, and the
 * stored condition text of a task. The checks rely on fixed seed data of three tasks, four
 * schedules and three bill run schedules, so a newly saved task gets key 4. The last test skips
 * the page: it starts the applet directly, binds a hand-built form and reads its condition without
 * saving.
 */
using System;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Billing.Tests
{
    public class BatchManagerTests
    {
        /// <summary>
        /// Name and value pairs for the fields every new task needs; SaveNewTask appends a test's
        /// own pairs after these, such as a run type or a cycle.
        /// </summary>
        private static readonly string[] s_arrTaskForm =
        {
            "taskName", "Weekly run", "nextRunDate", "2031-05-01", "ebBillType", "RES", "ebBillDate", "2031-05-02", "ebDueDate", "2031-05-30",
            "ebBillingFromDate", "2031-04-01", "ebBillingToDate", "2031-04-30"
        };

        /// <summary>
        /// Opens a blank task form and presses Save with the base pairs plus the given ones, so
        /// SaveNewTask("ddRunType", "Utility") posts fourteen base values and two more.
        /// </summary>
        private static Browser SaveNewTask(params string[] p_arrNameValues)
        {
            return new Browser().Open("/BatchManager.aspx?task=new").Press("Save", s_arrTaskForm.Concat(p_arrNameValues).ToArray());
        }

        [Fact]
        public void BatchManagerListsTasksAndOpensANewTaskWithTheSettingsCommitNumber()
        {
            Browser lBrowser = new Browser().Open("/BatchManager.aspx");
            // Tasks come back in listed order with the name in the first cell; the second cell of
            // the second row holds that task's next run date.
            Assert.Equal(new[] { "Monthly utility run", "Interim run", "Old utility run" }, lBrowser.Rows().Select(r => r[0]).ToArray());
            Assert.Equal("2031-09-01", lBrowser.Rows()[1][1]);

            lBrowser.Open("/BatchManager.aspx?task=new");
            // A new task takes its commit interval of 250 from the settings, while stored task 1
            // shows 500 in the next test.
            Assert.Equal("250", lBrowser.Value("ebCommitInterval"));

            // The licences are refused, so the run type list is empty and posts nothing.
            lBrowser.Press("Save", s_arrTaskForm.Concat(new[] { "ebCycle", "C01" }).ToArray());
            Assert.Contains("<li>Control ddRunType NOT FOUND in GetFormControlValue.</li>", lBrowser.Html);
            // With no run type posted the save fails and writes nothing, so the counts stay at the
            // seeded three tasks and four schedules.
            Assert.Equal(3, Browser.Table("Task").Rows.Count);
            Assert.Equal(4, Browser.Table("Schedule").Rows.Count);
        }

        [Fact]
        public void EditOfAStoredTaskShowsItsCondition()
        {
            // Opening task 1 fills the boxes from its stored condition, and an unset account area
            // comes back as an empty string.
            Browser lBrowser = new Browser().Open("/BatchManager.aspx?task=1");

            Assert.Equal("RES", lBrowser.Value("ebBillType"));
            Assert.Equal("500", lBrowser.Value("ebCommitInterval"));
            Assert.Equal("C01", lBrowser.Value("ebCycle"));
            Assert.Equal("ACTIVE", lBrowser.Value("ebBillingStatus"));
            Assert.Equal("", lBrowser.Value("ebAccountArea"));
            Assert.Equal("2031-03-31", lBrowser.Value("ebDueDate"));
            // No option element appears anywhere on the page, so the run type list stays empty for
            // a stored task too.
            Assert.DoesNotContain("<option", lBrowser.Html);
        }

        [Fact]
        public void SaveAddsTheBillRunScheduleOfANewTaskAndUpdatesItWhenReopened()
        {
            // The saved task becomes key 4, the first key after the three seeded tasks.
            SaveNewTask("ddRunType", "Utility", "ebCycle", "C01");

            Assert.Equal("Weekly run", Browser.Table("Task").Rows[3]["TaskName"]);
            // Index 4 is the fifth Schedule row, the one added for this task.
            Assert.Equal(new object[] { "5", "4", "6" }, Browser.Table("Schedule").Rows[4].ItemArray);
            // The fourth BillRunSchedule row is the new one, and its first value 4 is the same key
            // written into the condition as BillRunScheduleKey.
            Assert.Equal(new object[] { "4", "5" }, Browser.Table("BillRunSchedule").Rows[3].ItemArray);
            string lsCondition = Browser.Condition("4");
            Assert.Contains("<RunType>Utility</RunType>", lsCondition);
            Assert.Contains("<BillingCycle>C01</BillingCycle>", lsCondition);
            Assert.Contains("<CommitInterval>250</CommitInterval>", lsCondition);
            // The due date posted as 2031-05-30 is stored as a full date-time at midnight.
            Assert.Contains("<BillDueDate>2031-05-30T00:00:00</BillDueDate>", lsCondition);
            Assert.Contains("<BillRunScheduleKey>4</BillRunScheduleKey>", lsCondition);

            // Reopening task 4 in a new session and saving it must update the existing schedule:
            // the row count stays at four and the key stays 4, while the cycle becomes C02.
            Browser.Session().Open("/BatchManager.aspx?task=4").Press("Save", "ddRunType", "Utility", "ebBillType", "RES", "ebCycle", "C02");

            Assert.Equal(4, Browser.Table("BillRunSchedule").Rows.Count);
            Assert.Contains("<BillingCycle>C02</BillingCycle>", Browser.Condition("4"));
            Assert.Contains("<BillRunScheduleKey>4</BillRunScheduleKey>", Browser.Condition("4"));
        }

        [Fact]
        public void AccountCriterionIsRequiredUnlessGeneration()
        {
            // A Utility run with no cycle, status, area, class or route is refused and adds no
            // task.
            Browser lBrowser = SaveNewTask("ddRunType", "Utility");
            Assert.Contains("<li>Enter at least one account selection criterion", lBrowser.Html);
            Assert.Equal(3, Browser.Table("Task").Rows.Count);

            SaveNewTask("ddRunType", "Generation");
            string lsCondition = Browser.Condition("4");
            Assert.Contains("<RunType>Generation</RunType>", lsCondition);
            // A Generation run saved without criteria stores four asterisks in each text criterion
            // and 1 as the meter reading route.
            Assert.Contains("<BillingCycle>****</BillingCycle>", lsCondition);
            Assert.Contains("<BillingStatus>****</BillingStatus>", lsCondition);
            Assert.Contains("<AccountArea>****</AccountArea>", lsCondition);
            Assert.Contains("<AccountClass>****</AccountClass>", lsCondition);
            Assert.Contains("<MeterReadingRoute>1</MeterReadingRoute>", lsCondition);
        }

        [Fact]
        public void RunTypeChangeAndLookupsWorkInTheTaskForm()
        {
            // Choosing Interim sets the bill type box to INT and renders cbPreSelected both
            // checked and disabled.
            Browser lBrowser = new Browser().Open("/BatchManager.aspx?task=new").Press("OnClickRunType", "ddRunType", "Interim");
            Assert.Equal("INT", lBrowser.Value("ebBillType"));
            Assert.Contains("checked=\"checked\" type=\"checkbox\" name=\"task$cbPreSelected\" value=\"on\" disabled=\"disabled\"", lBrowser.Html);
            // A second browser saves an Interim task; the condition holds the bill type's key 4,
            // not the code INT shown in the box.
            new Browser().Open("/BatchManager.aspx?task=new").Press("OnClickRunType", "ddRunType", "Interim")
                .Press("Save", s_arrTaskForm.Concat(new[] { "ddRunType", "Interim", "ebBillType", "INT" }).ToArray());
            Assert.Contains("<BillType>4</BillType>", Browser.Condition("4"));

            // Switching back to Utility clears cbPreSelected and leaves no disabled control on the
            // page.
            lBrowser.Press("OnClickRunType", "ddRunType", "Utility");
            Assert.Null(lBrowser.Value("cbPreSelected"));
            Assert.DoesNotContain("disabled", lBrowser.Html);

            // A lookup takes two presses: the popup opens the grdLookup grid, and OK posts the
            // picked row's key, here 4, whose route id R-EAST goes into the box.
            lBrowser.Press("OnClickRoutePopup").Press("OnClickOK", "grdLookup", "4");
            Assert.Equal("R-EAST", lBrowser.Value("ebAddressRoute"));

            // Picking bill type key 5, shown as CDR1, hides the cycle box.
            lBrowser.Press("OnClickBillTypePopup", "ddRunType", "Utility").Press("OnClickOK", "grdLookup", "5");
            Assert.Equal("CDR1", lBrowser.Value("ebBillType"));
            Assert.False(lBrowser.Shows("ebCycle"));
        }

        [Fact]
        public void GetConditionReturnsTheFormsConditionWithoutSaving()
        {
            // SeedData.Copy runs before the applet starts; the final check expects the seeded
            // three BillRunSchedule rows.
            SeedData.Copy();
            VisualApplet lApplet = (VisualApplet)ServerApplication.NewComponent("Welririx.Billing.CreateBillRunScheduleTaskManagerApplet", new AccessUser());
            lApplet.Start();
            // The form's ID "task" becomes the prefix of the ControlValues keys, such as
            // task$ebCycle, and the same id is passed to InitViewEx.
            UserControl lForm = new UserControl { ID = "task" };
            foreach (string lsId in new[] { "ebBillType", "ebCommitInterval", "ebBillDate", "ebDueDate", "ebBillingFromDate", "ebBillingToDate",
                "ebBillingStatus", "ebAccountClass", "ebCycle", "ebAddressRoute", "ebAccountArea" })
            {
                lForm.Controls.Add(new EditBox { ID = lsId });
            }
            lForm.Controls.Add(new DropDownBox { ID = "ddRunType" });
            lForm.Controls.Add(new CheckBox { ID = "cbPreSelected" });
            lForm.Controls.Add(new CheckBox { ID = "cbPostBills" });
            lForm.Controls.Add(new CheckBox { ID = "cbOutputBills" });
            lApplet.Bind(lForm, null);
            ((ITaskApplet)lApplet).InitViewEx("new", "task", "");
            lApplet.ControlValues["task$ddRunType"] = "Utility";
            lApplet.ControlValues["task$ebCycle"] = "C02";
            lApplet.ControlValues["task$ebBillDate"] = new DateTime(2031, 5, 2);
            lApplet.ControlValues["task$ebDueDate"] = new DateTime(2031, 5, 30);

            object lCondition;
            // Builds the condition from the current control values and hands it back through
            // lCondition; the first argument 2 is passed as given.
            Result lResult = ((ICalendarBasedTaskApplet)lApplet).GetCondition(2, out lCondition);

            Assert.True(lResult.IsSuccess, lResult.ToString());
            Assert.Equal("C02", ((BillRunTaskCondition)lCondition).BillingCycle);
            // No commit interval was set on the form, so the settings value of 250 is used.
            Assert.Equal(250, ((BillRunTaskCondition)lCondition).CommitInterval);
            // Nothing is saved, so the key keeps NullDefault.IntDefault and the table still holds
            // three rows.
            Assert.Equal(NullDefault.IntDefault, ((BillRunTaskCondition)lCondition).BillRunScheduleKey);
            Assert.Equal(3, DataStore.Load().Tables["BillRunSchedule"].Rows.Count);
        }
    }
}
