using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// A lookup window over the applet that opened it: lists its rows in a grid with the row that
    /// matches the typed text picked, and on OK hands the grid's state to the caller's delegate.
    /// </summary>
    public abstract class LookupPopupApplet : ChildVisualApplet
    {
        #region Constants

        private const string m_LOOKUPPAGE = "LookupPopupPage.aspx";
        private const string m_LOOKUPGrid = "grdLookup";
        private const string m_SVTYPEDTEXT = "TypedText";
        private const int m_Height = 300;
        private const int m_Width = 400;

        #endregion Constants

        protected override string PageUrl
        {
            get { return base.PagePath + "/" + m_LOOKUPPAGE; }
        }

        /// <summary>
        /// The Bind path of the column whose text is matched with the typed text.
        /// </summary>
        protected abstract string TypedTextBind { get; }

        /// <summary>
        /// Sets the grid's columns and fills it.
        /// </summary>
        protected abstract Result LoadGrid(Grid p_grdLookup);

        protected Result OpenLookup(string p_sTypedText)
        {
            SaveStateValue(m_SVTYPEDTEXT, p_sTypedText);
            return OpenModalWindow(PageUrl, m_Width, m_Height, LoadLocalString("Title"));
        }

        protected override Result InitialLoad()
        {
            Result lrsltResult = base.InitialLoad();
            Grid lgrdLookup = FindControl(m_LOOKUPGrid) as Grid;

            if (lgrdLookup != null)
            {
                lrsltResult += LoadGrid(lgrdLookup);
                string lstrTypedText = Converter.CastToString(GetStateValue(m_SVTYPEDTEXT)).Trim();

                foreach (GridRow lRow in lgrdLookup.State.Rows)
                {
                    if (String.Equals(Converter.CastToString(lRow.Cells[TypedTextBind].Value), lstrTypedText, StringComparison.OrdinalIgnoreCase))
                    {
                        lgrdLookup.State.SelectedRows.Add(lRow);
                        break;
                    }
                }
                lrsltResult += SetControlValue(m_LOOKUPGrid, lgrdLookup.State);
            }
            else
            {
                lrsltResult += new Result(this, 1, ResultSeverity.Error, "Control " + m_LOOKUPGrid + " NOT FOUND in InitialLoad.");
            }

            return lrsltResult;
        }

        public Result OnClickOK()
        {
            return CloseModalView(true, GetControlValue(GetDecoratedName(m_LOOKUPGrid)));
        }

        /// <summary>
        /// Adds a column whose header is the string of the same name.
        /// </summary>
        protected void AddColumn(Grid p_grdLookup, string p_sName, string p_sBind, bool p_bHidden)
        {
            GridColumn lColumn = new GridColumn(p_sName, LoadLocalString(p_sName));
            lColumn.DataType = DataType.String;
            lColumn.HideAlways = p_bHidden;
            lColumn.ToolTip = lColumn.Header;
            lColumn.Bind = p_sBind;
            p_grdLookup.Columns.Add(lColumn);
        }
    }
}
