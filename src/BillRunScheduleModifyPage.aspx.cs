/*
 * Code-behind for the bill run schedule edit page: it declares the controls placed in the markup,
 * namely run parameters, dates, account filters and bill output options, so server code can reach
 * them by field name. Page_Load is empty.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Welririx.Collections;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Page=Welririx.UI.Web.Controls.Page;
using Converter=Welririx.Core.Converter;

namespace Welririx.Billing
{
    public class BillRunScheduleModifyPage : Page
    {
        #region Web Form Designer generated code

        protected HtmlForm Form1;

        /// <summary>
        /// Field names must match the control IDs in the page markup for ASP.NET to bind them.
        /// </summary>
        protected GroupArea gaBillRun;
        protected Label lblParameters;
        protected EditBox ebBillType;
        protected DropDownBox ddRunType;
        protected EditBox ebCommitInterval;
        protected EditBox ebBillDate;
        protected EditBox ebDueDate;
        protected EditBox ebBillingFromDate;
        protected EditBox ebBillingToDate;
        protected EditBox ebBillingStatus;
        protected EditBox ebAccountClass;
        protected EditBox ebCycle;
        protected EditBox ebAddressRoute;
        protected EditBox ebAccountArea;
        protected CheckBox cbPreSelected;
        protected Label lblProceedBills;
        protected CheckBox cbPostBills;
        protected CheckBox cbOutputBills;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
