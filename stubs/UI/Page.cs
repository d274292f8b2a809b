// Stand-in for the Welririx framework (the product's host, not to be had here): the page of a child
// applet's window. It finds its applet by the query's applet ID; a first load runs the applet's
// InitialLoad, a post back hands the posted values to the applet and calls the handler the pressed
// control names in __handler. When the applet opens or closes a window the browser is sent there.
using System;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        private VisualApplet m_Applet;

        protected override void OnLoad(EventArgs e)
        {
            m_Applet = VisualApplet.Find(Request.QueryString["applet"]);
            if (m_Applet == null)
            {
                Response.Redirect(VisualApplet.Session.WindowUrl ?? "~/");
            }
            m_Applet.Bind(this, null);
            Result lResult;
            if (Request.HttpMethod != "POST")
            {
                lResult = m_Applet.Open();
            }
            else
            {
                m_Applet.ReadPostedValues(Request.Form);
                lResult = m_Applet.Handle(Request.Form["__handler"]);
            }
            m_Applet.Report(lResult);
            if (VisualApplet.Session.WindowUrl != m_Applet.WindowUrl)
            {
                Response.Redirect(VisualApplet.Session.WindowUrl ?? "~/");
            }
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            m_Applet.ShowValues();
            Title = m_Applet.WindowTitle;
            Form.Action = m_Applet.WindowUrl;
            Form.Style["width"] = m_Applet.WindowWidth + "px";
            Form.Controls.AddAt(0, new LiteralControl(m_Applet.TakeMessages()));
        }
    }
}
