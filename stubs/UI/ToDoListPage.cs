// Stand-in for the Welririx portal (the product's host, not to be had here): the to-do list page. It
// opens the to-do list applet, shows its grid with one button per action command, and calls the
// action pressed with the grid's ID.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Portal
{
    public class ToDoListPage : System.Web.UI.Page
    {
        private const string m_sToDoListMoniker = "Welririx.Billing.BillRunSchedulPreviewFutureRunApplet";

        protected Grid grid;
        protected PlaceHolder phCommands;
        protected Literal litMessages;
        private VisualApplet m_Applet;

        protected override void OnLoad(EventArgs e)
        {
            Result lResult = Result.Success;
            m_Applet = VisualApplet.Find(Request.QueryString["applet"]);
            if (m_Applet == null)
            {
                m_Applet = (VisualApplet)ServerApplication.NewComponent(m_sToDoListMoniker, new AccessUser());
                lResult += m_Applet.Start();
                lResult += m_Applet.InitView();
                m_Applet.Bind(this, Request.ApplicationPath.TrimEnd('/') + "/Default.aspx?applet=" + m_Applet.AppletId);
                lResult += m_Applet.Open();
                lResult += ((IToDoList)m_Applet).InitializeToDoListGrid(grid, m_Applet.CurrentUser, new StringDictionary());
                m_Applet.ControlValues[grid.UniqueID] = grid.State;
            }
            else
            {
                grid.ID = m_Applet.ControlValues.First(v => v.Value is GridState).Key;
                m_Applet.Bind(this, null);
                if (Request.HttpMethod == "POST")
                {
                    m_Applet.ReadPostedValues(Request.Form);
                    lResult += m_Applet.Handle(Request.Form["__handler"], grid.ID);
                }
            }

            MenuCommandCollection lCommands = new MenuCommandCollection();
            lResult += ((IToDoList)m_Applet).PopulateToDoListActionCommands(lCommands);
            foreach (MenuCommand lCommand in lCommands)
            {
                phCommands.Controls.Add(new LiteralControl("<button type=\"submit\" name=\"__handler\" value=\""
                    + HttpUtility.HtmlAttributeEncode(lCommand.Handler) + "\">" + HttpUtility.HtmlEncode(lCommand.Text) + "</button>"));
            }
            m_Applet.Report(lResult);
            if (VisualApplet.Session.WindowUrl != m_Applet.WindowUrl)
            {
                Response.Redirect(VisualApplet.Session.WindowUrl);
            }
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            m_Applet.ShowValues();
            litMessages.Text = m_Applet.TakeMessages();
            Form.Action = m_Applet.WindowUrl;
        }
    }
}
