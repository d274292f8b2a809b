/*
 * User control code-behind that declares two groups of controls. The first is a preview group with
 * a preview box, a billing time frame list, from and to dates, EditBox2, EditBox3 and schedule
 * start labels. The second is a bill run parameter group whose fields match those on
 * BillRunScheduleModifyPage. Page_Load is empty, so every value comes from the markup or from the
 * code hosting the control.
 */
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing 
{
    public class CreateBillRunScheduleTaskManager : System.Web.UI.UserControl
    {
        /// <summary>
        /// Field names must match the control IDs in this user control's markup for ASP.NET to bind
        /// them.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
        protected Welririx.UI.Web.Controls.Label lblMyhansen;
        protected Welririx.UI.Web.Controls.EditBox ebPreview;
        protected Welririx.UI.Web.Controls.DropDownBox dllBillingTimeFrame;
        protected Welririx.UI.Web.Controls.Label lblPriorToRun;
        protected Welririx.UI.Web.Controls.EditBox ebFromDate;
        protected Welririx.UI.Web.Controls.EditBox ebToDate;
        protected Welririx.UI.Web.Controls.EditBox EditBox2;
        protected Welririx.UI.Web.Controls.EditBox EditBox3;
        protected Welririx.UI.Web.Controls.Label lblPrevoiusTodate;
        protected Welririx.UI.Web.Controls.Label lblScheduleStartDate1;
        protected Welririx.UI.Web.Controls.Label lblScheduleStartDate2;
        protected Welririx.UI.Web.Controls.Label lblScheduleStartDate3;
        /// <summary>
        /// This group repeats, under the same field names, the parameter controls declared on
        /// BillRunScheduleModifyPage.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea gaBillRun;
        protected Welririx.UI.Web.Controls.Label lblParameters;
        protected Welririx.UI.Web.Controls.EditBox ebBillType;
        protected Welririx.UI.Web.Controls.DropDownBox ddRunType;
        protected Welririx.UI.Web.Controls.EditBox ebCommitInterval;
        protected Welririx.UI.Web.Controls.EditBox ebBillDate;
        protected Welririx.UI.Web.Controls.EditBox ebDueDate;
        protected Welririx.UI.Web.Controls.EditBox ebBillingFromDate;
        protected Welririx.UI.Web.Controls.EditBox ebBillingToDate;
        protected Welririx.UI.Web.Controls.EditBox ebBillingStatus;
        protected Welririx.UI.Web.Controls.EditBox ebAccountClass;
        protected Welririx.UI.Web.Controls.EditBox ebCycle;
        protected Welririx.UI.Web.Controls.EditBox ebAddressRoute;
        protected Welririx.UI.Web.Controls.EditBox ebAccountArea;
        protected Welririx.UI.Web.Controls.CheckBox cbPreSelected;
        protected Welririx.UI.Web.Controls.Label lblProceedBills;
        protected Welririx.UI.Web.Controls.CheckBox cbPostBills;
        protected Welririx.UI.Web.Controls.CheckBox cbOutputBills;

        /// <summary>
        /// Runs on load but sets and reads nothing.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
