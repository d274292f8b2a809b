/*
 * A bill type lookup popup. InitView records whether the run type is Interim, then opens the
 * lookup with the typed bill type. When the page loads, the base class calls LoadGrid, which reads
 * that saved flag to load either only the interim bill types or all of them, and then selects the
 * row whose code matches the typed text.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// Lookup of bill types; opened for an Interim run it lists only the interim bill types.
    /// </summary>
    public class TransactionLookupBillTypePopupApplet : LookupPopupApplet
    {
        private const string m_SVINTERIMONLY = "InterimOnly";

        protected override string TypedTextBind
        {
            get { return "BillType.BillType"; }
        }

        public Result InitView(string p_sBillType)
        {
            // With no run type the flag is saved as false, so every bill type is listed.
            return InitView(p_sBillType, NullDefault.StringDefault);
        }

        public Result InitView(string p_sBillType, string p_sRunType)
        {
            // Compared with the enum name, so only the exact text Interim limits the list; the
            // flag is saved before OpenLookup because LoadGrid reads it when the page loads.
            SaveStateValue(m_SVINTERIMONLY, p_sRunType == BillRunType.Interim.ToString());
            return OpenLookup(p_sBillType);
        }

        protected override Result LoadGrid(Grid p_grdLookup)
        {
            AddColumn(p_grdLookup, "gcBillType", "BillType.BillType", false);
            AddColumn(p_grdLookup, "gcBillingFamily", "BillType.BillingFamily", false);
            AddColumn(p_grdLookup, "gcBillTypeKey", "BillType.BillTypeKey", true);
            p_grdLookup.KeyColumn = "gcBillTypeKey";

            BillTypeCollection lcolBillType = new BillTypeCollection();
            // The state value is cast straight to bool, so the popup must have been opened through
            // an InitView overload, which saves it.
            Result lrsltResult = lcolBillType.Load((bool)GetStateValue(m_SVINTERIMONLY));
            lrsltResult += p_grdLookup.AddData(lcolBillType);
            return lrsltResult;
        }
    }
}
