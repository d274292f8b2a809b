// Stand-in for the Welririx framework (the product's host, not to be had here): the commands an applet
// queues for its window, the close callback of a child applet, the to-do list's action commands and
// the applet's component list.
using System.Collections.Generic;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] p_arrParameters);

    public abstract class Command
    {
        internal abstract void Apply(VisualApplet p_Applet);
    }

    /// <summary>
    /// Sets Visible, Required, enabled or text of the control with the given decorated name.
    /// </summary>
    public class CmdSetControlAttribute : Command
    {
        private readonly string m_sControl;
        private readonly string m_sAttribute;
        private readonly object m_Value;

        public CmdSetControlAttribute(string p_sControl, string p_sAttribute, object p_Value)
        {
            m_sControl = p_sControl;
            m_sAttribute = p_sAttribute;
            m_Value = p_Value;
        }

        internal override void Apply(VisualApplet p_Applet)
        {
            p_Applet.SetAttribute(m_sControl, m_sAttribute, m_Value);
        }
    }

    public class CmdSetFocus : Command
    {
        private readonly string m_sControl;

        public CmdSetFocus(string p_sControl)
        {
            m_sControl = p_sControl;
        }

        internal override void Apply(VisualApplet p_Applet)
        {
            p_Applet.FocusControl = m_sControl;
        }
    }
}

namespace Welririx.UI.Web
{
    using Welririx.UI.Web.Events;

    /// <summary>
    /// The applet's window: commands added here take effect when its page is next shown.
    /// </summary>
    public class AppletWindow
    {
        private readonly VisualApplet m_Applet;

        internal AppletWindow(VisualApplet p_Applet)
        {
            m_Applet = p_Applet;
        }

        public Result AddCommand(Command p_Command)
        {
            p_Command.Apply(m_Applet);
            return Result.Success;
        }
    }

    public class MenuCommand
    {
        public MenuCommand(string p_sText, string p_sHandler)
        {
            Text = p_sText;
            Handler = p_sHandler;
        }

        public string Text { get; private set; }
        public string Handler { get; private set; }
    }

    public class MenuCommandCollection : List<MenuCommand>
    {
    }
}

namespace Welririx.Collections
{
    /// <summary>
    /// The components an applet keeps between requests, each under an ID.
    /// </summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

        public void Add(object p_Component, string p_sId)
        {
            m_Components[p_sId] = p_Component;
        }

        public object GetByID(string p_sId)
        {
            object lComponent;
            return m_Components.TryGetValue(p_sId, out lComponent) ? lComponent : null;
        }
    }
}
