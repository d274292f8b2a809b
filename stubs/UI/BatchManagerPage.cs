// Stand-in for the Welririx portal (the product's host, not to be had here): the batch manager page.
// It lists the bill run tasks; New and Edit host the bill run task applet as a calendar-based task
// applet in its user control, with the task's name and next run date. Save adds a new task's task,
// time schedule and schedule first, then calls OnValidate with the schedule key and, when that
// succeeds, stores TaskConfig as the task's condition; a failure shows its messages and undoes the
// new rows.
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;

namespace Welririx.Portal
{
    public class BatchManagerPage : System.Web.UI.Page
    {
        private const string m_sTaskAppletMoniker = "Welririx.Billing.CreateBillRunScheduleTaskManagerApplet";
        private const string m_sNewTask = "new";

        protected PlaceHolder phPage;
        protected Literal litMessages;
        private VisualApplet m_Applet;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string lsTask = Request.QueryString["task"];
            if (lsTask == null)
            {
                ShowTasks();
                return;
            }

            Result lResult = Result.Success;
            m_Applet = VisualApplet.Find(Request.QueryString["applet"]);
            if (m_Applet == null)
            {
                Task lTask = new Task { TaskKey = Converter.CastToInt(lsTask), TaskName = "", Condition = "" };
                string lsNextRunDate = "";
                if (lsTask != m_sNewTask)
                {
                    lTask.LoadByKey();
                    lsNextRunDate = Converter.CastToString(lTask.GetRootSchedule().TimeSchedule.NextScheduleDate);
                }
                m_Applet = (VisualApplet)ServerApplication.NewComponent(m_sTaskAppletMoniker, new AccessUser());
                lResult += m_Applet.Start();
                Control lForm = ShowTaskForm(lTask.TaskName, lsNextRunDate);
                m_Applet.Bind(lForm, Request.Path + "?task=" + lsTask + "&applet=" + m_Applet.AppletId);
                lResult += lsTask == m_sNewTask
                    ? ((ITaskApplet)m_Applet).InitViewEx(lsTask, lForm.ID, lTask.Condition)
                    : ((ICalendarBasedTaskApplet)m_Applet).InitViewEx(lsTask, lForm.ID, lTask.Condition, lTask.TaskKey);
            }
            else
            {
                string[] larrTask = (string[])Session[m_Applet.AppletId];
                if (Request.HttpMethod == "POST")
                {
                    larrTask = new[] { Request.Form["taskName"], Request.Form["nextRunDate"] };
                }
                m_Applet.Bind(ShowTaskForm(larrTask[0], larrTask[1]), null);
                if (Request.HttpMethod == "POST")
                {
                    m_Applet.ReadPostedValues(Request.Form);
                    string lsHandler = Request.Form["__handler"];
                    if (lsHandler == "Save" && Save(lsTask, ref lResult) || lsHandler == "Cancel")
                    {
                        VisualApplet.Session.Applets.Remove(m_Applet.AppletId);
                        Response.Redirect(Request.Path);
                    }
                    else if (lsHandler != "Save")
                    {
                        lResult += m_Applet.Handle(lsHandler);
                    }
                }
            }
            m_Applet.Report(lResult);
            if (VisualApplet.Session.WindowUrl != m_Applet.WindowUrl)
            {
                Response.Redirect(VisualApplet.Session.WindowUrl);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (m_Applet != null)
            {
                m_Applet.ShowValues();
                litMessages.Text = m_Applet.TakeMessages();
                Form.Action = m_Applet.WindowUrl;
            }
        }

        private void ShowTasks()
        {
            string lsHtml = "<table class=\"grid\"><tr><th>Task</th><th>Next run</th><th></th></tr>";
            foreach (DataRow lRow in DataStore.Load().Tables["Task"].Rows)
            {
                Task lTask = new Task { TaskKey = Converter.CastToInt(lRow["TaskKey"]) };
                lTask.LoadByKey();
                lsHtml += "<tr><td>" + HttpUtility.HtmlEncode(lTask.TaskName) + "</td><td>" + Converter.CastToString(lTask.GetRootSchedule().TimeSchedule.NextScheduleDate)
                    + "</td><td><a href=\"?task=" + lTask.TaskKey + "\">Edit</a></td></tr>";
            }
            phPage.Controls.Add(new LiteralControl(lsHtml + "</table><p><a href=\"?task=" + m_sNewTask + "\">New bill run task</a></p>"));
        }

        /// <summary>
        /// The task's name and next run date, the applet's user control, and Save and Cancel.
        /// </summary>
        private Control ShowTaskForm(string p_sTaskName, string p_sNextRunDate)
        {
            phPage.Controls.Add(new LiteralControl("<p>Task name <input type=\"text\" name=\"taskName\" value=\"" + HttpUtility.HtmlAttributeEncode(p_sTaskName)
                + "\" /> Next run date <input type=\"text\" name=\"nextRunDate\" value=\"" + HttpUtility.HtmlAttributeEncode(p_sNextRunDate) + "\" /></p>"));
            Control lForm = LoadControl("~/" + ((ITaskApplet)m_Applet).TaskConfigPageName);
            lForm.ID = "task";
            phPage.Controls.Add(lForm);
            phPage.Controls.Add(new LiteralControl("<button type=\"submit\" name=\"__handler\" value=\"Save\">Save</button>"
                + "<button type=\"submit\" name=\"__handler\" value=\"Cancel\">Cancel</button>"));
            Session[m_Applet.AppletId] = new[] { p_sTaskName, p_sNextRunDate };
            return lForm;
        }

        private bool Save(string p_sTask, ref Result p_Result)
        {
            string[] larrTask = (string[])Session[m_Applet.AppletId];
            DataSet lBefore = DataStore.Load();
            Task lTask = new Task { TaskKey = Converter.CastToInt(p_sTask) };
            int liScheduleKey;
            if (p_sTask == m_sNewTask)
            {
                lTask.TaskName = larrTask[0];
                lTask.Add();
                TimeSchedule lTimeSchedule = new TimeSchedule { NextScheduleDate = Converter.CastToDateTime(larrTask[1]) };
                lTimeSchedule.Add();
                Schedule lSchedule = new Schedule();
                lSchedule.Add(lTask, lTimeSchedule);
                liScheduleKey = lSchedule.ScheduleKey;
            }
            else
            {
                lTask.LoadByKey();
                lTask.TaskName = larrTask[0];
                liScheduleKey = lTask.GetRootSchedule().ScheduleKey;
            }

            Result lResult = ((ICalendarBasedTaskApplet)m_Applet).OnValidate(liScheduleKey);
            bool lbSaved = lResult.IsSuccess && m_Applet.Messages.Count == 0;
            if (lbSaved)
            {
                lTask.Condition = ((ITaskApplet)m_Applet).TaskConfig;
                lResult += lTask.UpdateTask();
            }
            else
            {
                DataStore.Save(lBefore);
            }
            p_Result += lResult;
            return lbSaved;
        }
    }
}
