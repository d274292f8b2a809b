// Stand-in for the Welririx framework (the product's host, not to be had here): the applet base
// classes. An applet lives in the session between requests with its state values, component list,
// control values (by decorated name) and the attributes its commands set; its page reads and shows
// them. A child applet opens in a modal window over its parent and hands its result to the parent's
// delegate when it closes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    /// <summary>
    /// The applets of one session, and the window the user is to see next.
    /// </summary>
    internal class AppletSession
    {
        public readonly Dictionary<string, VisualApplet> Applets = new Dictionary<string, VisualApplet>();
        public string WindowUrl;
    }

    public interface IToDoList
    {
        Result InitializeToDoListGrid(Grid previewGrid, IAccessUser accessUser, StringDictionary parameters);
        Result PopulateToDoListActionCommands(MenuCommandCollection commands);
    }

    public abstract class VisualApplet
    {
        private static readonly AppletSession s_OfflineSession = new AppletSession();

        private readonly Hashtable m_State = new Hashtable();
        private readonly ComponentList m_CompList = new ComponentList();
        internal readonly Dictionary<string, object> ControlValues = new Dictionary<string, object>();
        internal readonly Dictionary<string, Dictionary<string, object>> Attributes = new Dictionary<string, Dictionary<string, object>>();
        private readonly Dictionary<string, Dictionary<string, object>> m_Shown = new Dictionary<string, Dictionary<string, object>>();
        internal readonly List<string> Messages = new List<string>();
        internal string FocusControl;
        internal string WindowUrl;
        internal string WindowTitle;
        internal int WindowWidth;
        private Control m_Container;
        private string m_sNamePrefix = "";
        private VisualApplet m_Parent;
        private EventDelegate m_ParentDelegate;
        private bool m_bOpened;

        protected VisualApplet()
        {
            AppletId = Guid.NewGuid().ToString("N");
            Page = new AppletWindow(this);
        }

        public string AppletId { get; private set; }
        public IAccessUser CurrentUser { get; internal set; }
        public AppletWindow Page { get; private set; }
        public bool PerformToWindow { get; set; }

        protected ComponentList CompList
        {
            get { return m_CompList; }
        }

        protected virtual string PageUrl
        {
            get { return null; }
        }

        protected string PagePath
        {
            get { return HttpRuntime.AppDomainAppVirtualPath == null ? "" : HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/'); }
        }

        #region Session

        internal static AppletSession Session
        {
            get
            {
                HttpContext lContext = HttpContext.Current;
                if (lContext == null || lContext.Session == null)
                {
                    return s_OfflineSession;
                }
                AppletSession lSession = lContext.Session["Welririx.Applets"] as AppletSession;
                if (lSession == null)
                {
                    lContext.Session["Welririx.Applets"] = lSession = new AppletSession();
                }
                return lSession;
            }
        }

        internal static VisualApplet Find(string p_sAppletId)
        {
            VisualApplet lApplet;
            return p_sAppletId != null && Session.Applets.TryGetValue(p_sAppletId, out lApplet) ? lApplet : null;
        }

        #endregion

        #region Lifecycle

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        public virtual Result InitView()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
            m_State.Clear();
            ControlValues.Clear();
            Attributes.Clear();
            m_Shown.Clear();
        }

        /// <summary>
        /// Registers the applet in the session and sets its defaults.
        /// </summary>
        internal Result Start()
        {
            Session.Applets[AppletId] = this;
            return SetDefaultValues();
        }

        /// <summary>
        /// Loads the view the first time its window shows; on a return from a child window it
        /// shows as it was left.
        /// </summary>
        internal Result Open()
        {
            if (m_bOpened)
            {
                return Result.Success;
            }
            m_bOpened = true;
            return InitialLoad();
        }

        /// <summary>
        /// Calls the public handler of that name with the arguments, as a params array where the
        /// handler takes one.
        /// </summary>
        internal Result Handle(string p_sHandler, params object[] p_arrArgs)
        {
            MethodInfo lMethod = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == p_sHandler && m.ReturnType == typeof(Result)
                    && (m.GetParameters().Length == p_arrArgs.Length || IsParams(m)));
            if (lMethod == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Handler " + p_sHandler + " NOT FOUND.");
            }
            object[] larrArgs = IsParams(lMethod) ? new object[] { p_arrArgs } : p_arrArgs;
            ParameterInfo[] larrParameters = lMethod.GetParameters();
            for (int i = 0; i < larrArgs.Length && !IsParams(lMethod); i++)
            {
                larrArgs[i] = Convert.ChangeType(larrArgs[i], larrParameters[i].ParameterType);
            }
            return (Result)lMethod.Invoke(this, larrArgs);
        }

        private static bool IsParams(MethodInfo p_Method)
        {
            ParameterInfo[] larrParameters = p_Method.GetParameters();
            return larrParameters.Length == 1 && larrParameters[0].IsDefined(typeof(ParamArrayAttribute), false);
        }

        /// <summary>
        /// Keeps the messages of a result that did not succeed for the window to show.
        /// </summary>
        internal void Report(Result p_Result)
        {
            if (p_Result != null && !p_Result.IsSuccess)
            {
                Messages.AddRange(p_Result.Messages);
            }
        }

        #endregion

        #region State and components

        protected void SaveStateValue(string p_sKey, object p_Value)
        {
            m_State[p_sKey] = p_Value;
        }

        protected object GetStateValue(string p_sKey)
        {
            return m_State[p_sKey];
        }

        protected void ClearStateValue(string p_sKey)
        {
            m_State.Remove(p_sKey);
        }

        protected object NewComponent(string p_sMoniker, IAccessUser p_User)
        {
            return ServerApplication.NewComponent(p_sMoniker, p_User);
        }

        protected T NewComponent<T>(IAccessUser p_User)
        {
            return ServerApplication.NewComponent<T>(p_User);
        }

        public string LoadLocalString(string p_sKey)
        {
            return ServerApplication.Strings.LoadLocalString(p_sKey, this);
        }

        #endregion

        #region Controls

        protected string GetDecoratedName(string p_sControlId)
        {
            return m_sNamePrefix + p_sControlId;
        }

        protected Control FindControl(string p_sControlId)
        {
            return m_Container == null ? null : m_Container.FindControl(p_sControlId);
        }

        protected object GetControlValue(string p_sDecoratedName)
        {
            object lValue;
            if (ControlValues.TryGetValue(p_sDecoratedName, out lValue))
            {
                return lValue;
            }
            FieldControl lField = Fields().FirstOrDefault(f => f.UniqueID == p_sDecoratedName);
            return lField == null ? null : lField.CurrentValue;
        }

        protected object GetControlValueContaining(string p_sControlId)
        {
            return GetControlValue(NameContaining(p_sControlId));
        }

        protected Result SetControlValue(string p_sControlId, object p_Value)
        {
            ControlValues[GetDecoratedName(p_sControlId)] = p_Value;
            return Result.Success;
        }

        protected Result SetControlValueContaining(string p_sControlId, object p_Value)
        {
            ControlValues[NameContaining(p_sControlId)] = p_Value;
            return Result.Success;
        }

        protected Result SetControlAttributeContaining(string p_sControlId, string p_sAttribute, object p_Value)
        {
            SetAttribute(NameContaining(p_sControlId), p_sAttribute, p_Value);
            return Result.Success;
        }

        /// <summary>
        /// The decorated name of the control whose name holds the ID: its own decorated name first,
        /// then any known name that contains the ID.
        /// </summary>
        private string NameContaining(string p_sControlId)
        {
            string lsName = GetDecoratedName(p_sControlId);
            if (ControlValues.ContainsKey(lsName))
            {
                return lsName;
            }
            return ControlValues.Keys.Concat(Attributes.Keys).Concat(m_Shown.Keys).FirstOrDefault(k => k.Contains(p_sControlId)) ?? lsName;
        }

        internal void SetAttribute(string p_sDecoratedName, string p_sAttribute, object p_Value)
        {
            SetAttribute(Attributes, p_sDecoratedName, p_sAttribute, p_Value);
        }

        private static void SetAttribute(Dictionary<string, Dictionary<string, object>> p_Map, string p_sDecoratedName, string p_sAttribute, object p_Value)
        {
            Dictionary<string, object> lAttributes;
            if (!p_Map.TryGetValue(p_sDecoratedName, out lAttributes))
            {
                p_Map[p_sDecoratedName] = lAttributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }
            lAttributes[p_sAttribute] = p_Value;
        }

        /// <summary>
        /// Ties the applet to the controls of the request's page and restores what earlier
        /// requests set on them; from here the attributes hold what this request's commands set.
        /// </summary>
        internal void Bind(Control p_Container, string p_sWindowUrl)
        {
            m_Container = p_Container;
            m_sNamePrefix = p_Container is System.Web.UI.Page ? "" : p_Container.UniqueID + "$";
            if (p_sWindowUrl != null)
            {
                WindowUrl = p_sWindowUrl;
            }
            Session.WindowUrl = WindowUrl;
            ShowAttributes(m_Shown);
            ShowCommandedAttributes();
            foreach (FieldControl lField in Fields().Where(f => ControlValues.ContainsKey(f.UniqueID)))
            {
                lField.ShowValue(ControlValues[lField.UniqueID]);
            }
        }

        private IEnumerable<Control> ContainedControls(Control p_Parent)
        {
            foreach (Control lControl in p_Parent.Controls)
            {
                yield return lControl;
                foreach (Control lChild in ContainedControls(lControl))
                {
                    yield return lChild;
                }
            }
        }

        private IEnumerable<FieldControl> Fields()
        {
            return m_Container == null ? Enumerable.Empty<FieldControl>() : ContainedControls(m_Container).OfType<FieldControl>();
        }

        /// <summary>
        /// Takes the posted values of the shown, enabled fields; the others keep their values.
        /// </summary>
        internal void ReadPostedValues(NameValueCollection p_Form)
        {
            foreach (FieldControl lField in Fields().Where(f => f.Visible && f.Enabled))
            {
                ControlValues[lField.UniqueID] = lField.ReadPosted(p_Form[lField.UniqueID]);
            }
        }

        /// <summary>
        /// Puts what commands set since the last time on the controls, and keeps it with what they
        /// show.
        /// </summary>
        private void ShowCommandedAttributes()
        {
            ShowAttributes(Attributes);
            foreach (KeyValuePair<string, Dictionary<string, object>> lControl in Attributes)
            {
                foreach (KeyValuePair<string, object> lAttribute in lControl.Value)
                {
                    SetAttribute(m_Shown, lControl.Key, lAttribute.Key, lAttribute.Value);
                }
            }
            Attributes.Clear();
        }

        private void ShowAttributes(Dictionary<string, Dictionary<string, object>> p_Map)
        {
            if (m_Container == null)
            {
                return;
            }
            foreach (WebControl lControl in ContainedControls(m_Container).OfType<WebControl>().Where(c => c.ID != null))
            {
                Dictionary<string, object> lAttributes;
                if (p_Map.TryGetValue(lControl.UniqueID, out lAttributes))
                {
                    foreach (KeyValuePair<string, object> lAttribute in lAttributes)
                    {
                        string lsName = lAttribute.Key.ToLowerInvariant();
                        if (lsName == "visible") lControl.Visible = Converter.StringToBoolean(Converter.CastToString(lAttribute.Value));
                        else if (lsName == "enabled") lControl.Enabled = Converter.StringToBoolean(Converter.CastToString(lAttribute.Value));
                        else if (lsName == "required" && lControl is FieldControl) ((FieldControl)lControl).Required = Converter.StringToBoolean(Converter.CastToString(lAttribute.Value));
                        else if (lsName == "text" && lControl is ITextControl) ((ITextControl)lControl).Text = Converter.CastToString(lAttribute.Value);
                        else if (lsName == "items" && lControl is DropDownBox) ((DropDownBox)lControl).Items.AddRange(((List<DropDownItem>)lAttribute.Value).Except(((DropDownBox)lControl).Items));
                    }
                }
            }
        }

        /// <summary>
        /// Puts this request's attributes and the values on the controls before they render, and
        /// keeps what the fields show so the next request, or the return from a child window,
        /// starts from it.
        /// </summary>
        internal void ShowValues()
        {
            ShowCommandedAttributes();
            foreach (FieldControl lField in Fields())
            {
                object lValue;
                if (ControlValues.TryGetValue(lField.UniqueID, out lValue))
                {
                    lField.ShowValue(lValue);
                }
                SetAttribute(m_Shown, lField.UniqueID, "Visible", lField.Visible);
                SetAttribute(m_Shown, lField.UniqueID, "enabled", lField.Enabled);
                SetAttribute(m_Shown, lField.UniqueID, "Required", lField.Required);
                if (lField is DropDownBox)
                {
                    SetAttribute(m_Shown, lField.UniqueID, "Items", new List<DropDownItem>(((DropDownBox)lField).Items));
                }
            }
        }

        /// <summary>
        /// Checks the shown fields of the page: required ones must hold a value, typed ones a value
        /// of their type.
        /// </summary>
        protected bool ValidatePageControls()
        {
            bool lbValid = true;
            foreach (FieldControl lField in Fields().Where(f => f.Visible && f.Enabled))
            {
                string lsMessage = lField.Validate(GetControlValue(lField.UniqueID));
                if (lsMessage != null)
                {
                    Messages.Add(lsMessage);
                    lbValid = false;
                }
            }
            return lbValid;
        }

        #endregion

        #region Windows

        /// <summary>
        /// Makes the child applet by moniker, sets its defaults and calls its InitView with the
        /// arguments; the delegate gets the child's result when it closes.
        /// </summary>
        protected Result CallChildApplet(string p_sMoniker, EventDelegate p_Delegate, params object[] p_arrArgs)
        {
            VisualApplet lChild = ServerApplication.NewComponent(p_sMoniker, CurrentUser) as VisualApplet;
            if (lChild == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Child applet " + p_sMoniker + " NOT FOUND.");
            }
            lChild.m_Parent = this;
            lChild.m_ParentDelegate = p_Delegate;
            Result lResult = lChild.Start();
            if (lResult.IsSuccess)
            {
                lResult += lChild.Handle("InitView", p_arrArgs);
            }
            return lResult;
        }

        protected Result OpenModalWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle)
        {
            WindowUrl = p_sUrl + "?applet=" + AppletId;
            WindowTitle = p_sTitle;
            WindowWidth = p_iWidth;
            Session.WindowUrl = WindowUrl;
            return Result.Success;
        }

        /// <summary>
        /// Closes the applet's window and returns to the parent's; with p_bNotifyParent the
        /// parent's delegate is called with the results.
        /// </summary>
        protected Result CloseModalView(bool p_bNotifyParent, params object[] p_arrResults)
        {
            CleanUpStateSettings();
            Session.Applets.Remove(AppletId);
            Session.WindowUrl = m_Parent == null ? null : m_Parent.WindowUrl;
            if (p_bNotifyParent && m_ParentDelegate != null)
            {
                m_Parent.Report(m_ParentDelegate(p_arrResults));
            }
            return Result.Success;
        }

        /// <summary>
        /// The messages to show, as HTML, with the script that focuses the control asked for;
        /// both are shown once.
        /// </summary>
        internal string TakeMessages()
        {
            string lsHtml = Messages.Count == 0 ? "" : "<ul class=\"messages\">" + String.Concat(Messages.Select(m => "<li>" + HttpUtility.HtmlEncode(m) + "</li>")) + "</ul>";
            if (FocusControl != null)
            {
                lsHtml += "<script>var f = document.getElementsByName('" + FocusControl + "')[0]; if (f) f.focus();</script>";
            }
            Messages.Clear();
            FocusControl = null;
            return lsHtml;
        }

        protected Result OpenMessageBox(string p_sText)
        {
            Messages.Add(p_sText);
            return Result.Success;
        }

        #endregion
    }

    public abstract class ChildVisualApplet : VisualApplet
    {
        /// <summary>
        /// The window's Cancel: closes it without calling the parent's delegate.
        /// </summary>
        public Result OnClickCancel()
        {
            return CloseModalView(false);
        }
    }

    public abstract class ContainedVisualApplet : VisualApplet
    {
        public virtual Result OnValidate()
        {
            return Result.Success;
        }

        /// <summary>
        /// Opens the applet in its host's page: the task's condition becomes TaskConfig, the two
        /// flags are kept as the state values ShowDateFields and RequireDateFields, and the view is
        /// loaded.
        /// </summary>
        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int p_iTaskKey, object p_Context, bool p_bShowDateFields, bool p_bRequireDateFields)
        {
            ITaskApplet lTaskApplet = this as ITaskApplet;
            if (lTaskApplet != null)
            {
                lTaskApplet.TaskConfig = p_sConfig ?? "";
            }
            SaveStateValue("ShowDateFields", p_bShowDateFields);
            SaveStateValue("RequireDateFields", p_bRequireDateFields);
            return InitialLoad();
        }
    }
}
