// Stand-in for the Welririx framework (the product's host, not to be had here): the web controls the
// views use. A field control reads its posted value into the applet's control values and shows the
// value the applet holds for it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
    public enum DataType
    {
        String,
        Integer,
        Date
    }

    public class GroupArea : Panel
    {
    }

    public class Label : System.Web.UI.WebControls.Label
    {
    }

    public abstract class FieldControl : WebControl
    {
        public bool Required { get; set; }

        internal abstract object ReadPosted(string p_sPosted);
        internal abstract void ShowValue(object p_Value);
        internal abstract object CurrentValue { get; }

        internal virtual string Validate(object p_Value)
        {
            return Required && Converter.CastToString(p_Value).Trim().Length == 0 ? Caption + " is required." : null;
        }

        protected string Caption
        {
            get { return String.IsNullOrEmpty(ToolTip) ? ID : ToolTip; }
        }

        protected void RenderInput(HtmlTextWriter p_Writer, string p_sType, string p_sValue)
        {
            p_Writer.AddAttribute(HtmlTextWriterAttribute.Type, p_sType);
            p_Writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            p_Writer.AddAttribute(HtmlTextWriterAttribute.Value, p_sValue);
            AddAttributesToRender(p_Writer);
            p_Writer.RenderBeginTag(HtmlTextWriterTag.Input);
            p_Writer.RenderEndTag();
        }

        protected void RenderRequiredMark(HtmlTextWriter p_Writer)
        {
            if (Required)
            {
                p_Writer.Write("<span class=\"required\">*</span>");
            }
        }
    }

    public class EditBox : FieldControl
    {
        public enum TextFormats
        {
            Standard
        }

        public string Text { get; set; }
        public DataType DataType { get; set; }

        internal override object ReadPosted(string p_sPosted)
        {
            string lsText = (p_sPosted ?? NullDefault.StringDefault).Trim();
            if (DataType == DataType.Date)
            {
                DateTime ldtValue;
                if (lsText.Length == 0)
                {
                    return NullDefault.DateTimeDefault;
                }
                if (DateTime.TryParse(lsText, CultureInfo.InvariantCulture, DateTimeStyles.None, out ldtValue))
                {
                    return ldtValue;
                }
            }
            return lsText;
        }

        internal override void ShowValue(object p_Value)
        {
            Text = Converter.CastToString(p_Value);
        }

        internal override object CurrentValue
        {
            get { return ReadPosted(Text); }
        }

        internal override string Validate(object p_Value)
        {
            string lsMessage = base.Validate(p_Value);
            string lsText = Converter.CastToString(p_Value);
            if (lsMessage == null && DataType == DataType.Date && p_Value is string && lsText.Length > 0)
            {
                lsMessage = Caption + " is not a date.";
            }
            if (lsMessage == null && DataType == DataType.Integer && lsText.Length > 0 && Converter.CastToInt(lsText) == NullDefault.IntDefault)
            {
                lsMessage = Caption + " is not a number.";
            }
            return lsMessage;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            RenderInput(p_Writer, "text", Text ?? NullDefault.StringDefault);
            RenderRequiredMark(p_Writer);
        }
    }

    public class DropDownItem
    {
        public DropDownItem(string p_sText, string p_sValue, string p_sToolTip)
        {
            Text = p_sText;
            Value = p_sValue;
            ToolTip = p_sToolTip;
        }

        public string Text { get; private set; }
        public string Value { get; private set; }
        public string ToolTip { get; private set; }
    }

    public class DropDownBox : FieldControl
    {
        private readonly List<DropDownItem> m_Items = new List<DropDownItem>();

        public List<DropDownItem> Items
        {
            get { return m_Items; }
        }

        public string SelectedValue { get; set; }

        internal override object ReadPosted(string p_sPosted)
        {
            return p_sPosted;
        }

        internal override void ShowValue(object p_Value)
        {
            SelectedValue = p_Value == null ? null : Converter.CastToString(p_Value);
        }

        internal override object CurrentValue
        {
            get { return SelectedValue; }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            p_Writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            AddAttributesToRender(p_Writer);
            p_Writer.RenderBeginTag(HtmlTextWriterTag.Select);
            foreach (DropDownItem lItem in m_Items)
            {
                p_Writer.AddAttribute(HtmlTextWriterAttribute.Value, lItem.Value);
                if (lItem.Value == SelectedValue)
                {
                    p_Writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                p_Writer.RenderBeginTag(HtmlTextWriterTag.Option);
                p_Writer.WriteEncodedText(lItem.Text);
                p_Writer.RenderEndTag();
            }
            p_Writer.RenderEndTag();
            RenderRequiredMark(p_Writer);
        }
    }

    public class CheckBox : FieldControl, ITextControl
    {
        public bool Checked { get; set; }
        public string Text { get; set; }

        internal override object ReadPosted(string p_sPosted)
        {
            return p_sPosted != null;
        }

        internal override void ShowValue(object p_Value)
        {
            Checked = Converter.StringToBoolean(Converter.CastToString(p_Value));
        }

        internal override object CurrentValue
        {
            get { return Checked; }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (Checked)
            {
                p_Writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            }
            RenderInput(p_Writer, "checkbox", "on");
            p_Writer.Write(" " + HttpUtility.HtmlEncode(Text));
        }
    }

    public class GridColumn
    {
        public GridColumn(string p_sName, string p_sHeader)
        {
            Name = p_sName;
            Header = p_sHeader;
        }

        public string Name { get; private set; }
        public string Header { get; private set; }
        public DataType DataType { get; set; }
        public EditBox.TextFormats Format { get; set; }
        public bool HideAlways { get; set; }
        public string ToolTip { get; set; }
        public Unit Width { get; set; }
        public string Bind { get; set; }
    }

    public class GridCell
    {
        public object Value { get; set; }
    }

    public class GridRow
    {
        private readonly Dictionary<string, GridCell> m_Cells = new Dictionary<string, GridCell>();

        /// <summary>
        /// The row's cells by the Bind path of their column.
        /// </summary>
        public Dictionary<string, GridCell> Cells
        {
            get { return m_Cells; }
        }

        internal string Key { get; set; }
    }

    /// <summary>
    /// A grid's columns, rows and selection, kept between requests as the grid's control value.
    /// </summary>
    public class GridState
    {
        private readonly List<GridColumn> m_Columns = new List<GridColumn>();
        private readonly List<GridRow> m_Rows = new List<GridRow>();
        private List<GridRow> m_SelectedRows = new List<GridRow>();

        public List<GridColumn> Columns
        {
            get { return m_Columns; }
        }

        public List<GridRow> Rows
        {
            get { return m_Rows; }
        }

        public List<GridRow> SelectedRows
        {
            get { return m_SelectedRows; }
        }

        public string KeyColumn { get; set; }
        public string SortColumn { get; set; }
        public bool MultiSelect { get; set; }
        public int RefreshRate { get; set; }

        public object SelectedKey
        {
            get { return m_SelectedRows.Count == 0 ? null : KeyOf(m_SelectedRows[0]); }
        }

        /// <summary>
        /// One row per item, each cell read along its column's Bind path (the first part names the
        /// component), sorted by the sort column.
        /// </summary>
        public Result AddData(IEnumerable p_Data)
        {
            m_Rows.Clear();
            m_SelectedRows.Clear();
            foreach (object lItem in p_Data)
            {
                GridRow lRow = new GridRow();
                foreach (GridColumn lColumn in m_Columns)
                {
                    lRow.Cells[lColumn.Bind] = new GridCell { Value = Resolve(lItem, lColumn.Bind) };
                }
                GridColumn lKeyColumn = Column(KeyColumn);
                lRow.Key = Converter.CastToString(lKeyColumn == null ? m_Rows.Count : KeyOf(lRow));
                m_Rows.Add(lRow);
            }
            GridColumn lSortColumn = Column(SortColumn);
            if (lSortColumn != null)
            {
                m_Rows.Sort((a, b) => Comparer.Default.Compare(a.Cells[lSortColumn.Bind].Value, b.Cells[lSortColumn.Bind].Value));
            }
            return Result.Success;
        }

        internal void Select(string p_sKeys)
        {
            string[] larrKeys = (p_sKeys ?? "").Split(',');
            m_SelectedRows = m_Rows.Where(r => larrKeys.Contains(r.Key)).Take(MultiSelect ? int.MaxValue : 1).ToList();
        }

        private GridColumn Column(string p_sName)
        {
            return m_Columns.FirstOrDefault(c => c.Name == p_sName);
        }

        private object KeyOf(GridRow p_Row)
        {
            return p_Row.Cells[Column(KeyColumn).Bind].Value;
        }

        private static object Resolve(object p_Item, string p_sBind)
        {
            object lValue = p_Item;
            foreach (string lsMember in p_sBind.Split('.').Skip(1))
            {
                if (lValue == null)
                {
                    break;
                }
                PropertyInfo lProperty = lValue.GetType().GetProperty(lsMember)
                    ?? lValue.GetType().GetInterfaces().Select(i => i.GetProperty(lsMember)).FirstOrDefault(p => p != null);
                lValue = lProperty == null ? null : lProperty.GetValue(lValue, null);
            }
            return lValue;
        }

        internal void Render(HtmlTextWriter p_Writer, string p_sName)
        {
            List<GridColumn> lShown = m_Columns.Where(c => !c.HideAlways).ToList();
            p_Writer.Write("<table class=\"grid\" id=\"" + p_sName + "\"><tr><th></th>");
            foreach (GridColumn lColumn in lShown)
            {
                p_Writer.Write("<th title=\"" + HttpUtility.HtmlAttributeEncode(lColumn.ToolTip) + "\" style=\"width:" + lColumn.Width + "\">" + HttpUtility.HtmlEncode(lColumn.Header) + "</th>");
            }
            p_Writer.Write("</tr>");
            foreach (GridRow lRow in m_Rows)
            {
                p_Writer.Write("<tr><td><input type=\"" + (MultiSelect ? "checkbox" : "radio") + "\" name=\"" + p_sName + "\" value=\""
                    + HttpUtility.HtmlAttributeEncode(lRow.Key) + "\"" + (m_SelectedRows.Contains(lRow) ? " checked=\"checked\"" : "") + " /></td>");
                foreach (GridColumn lColumn in lShown)
                {
                    p_Writer.Write("<td>" + HttpUtility.HtmlEncode(Converter.CastToString(lRow.Cells[lColumn.Bind].Value)) + "</td>");
                }
                p_Writer.Write("</tr>");
            }
            p_Writer.Write("</table>");
        }
    }

    public class Grid : FieldControl
    {
        public Grid()
        {
            State = new GridState();
        }

        public GridState State { get; set; }

        public List<GridColumn> Columns
        {
            get { return State.Columns; }
        }

        public string KeyColumn
        {
            get { return State.KeyColumn; }
            set { State.KeyColumn = value; }
        }

        public string SortColumn
        {
            get { return State.SortColumn; }
            set { State.SortColumn = value; }
        }

        public bool MultiSelect
        {
            get { return State.MultiSelect; }
            set { State.MultiSelect = value; }
        }

        public int RefreshRate
        {
            get { return State.RefreshRate; }
            set { State.RefreshRate = value; }
        }

        public Result AddData(IEnumerable p_Data)
        {
            return State.AddData(p_Data);
        }

        internal override object ReadPosted(string p_sPosted)
        {
            State.Select(p_sPosted);
            return State;
        }

        internal override void ShowValue(object p_Value)
        {
            State = (GridState)p_Value;
        }

        internal override object CurrentValue
        {
            get { return State; }
        }

        internal override string Validate(object p_Value)
        {
            return null;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            State.Render(p_Writer, UniqueID);
        }
    }
}
