/*
 * A lookup popup that lists every meter reading route and picks the row whose route ID matches the
 * typed text. InitView saves the typed ID and opens the window. When the page loads, the base
 * class calls LoadGrid to build the columns and fill the grid from RouteCollection, then selects
 * the row whose Route.RouteId equals the typed text, ignoring case.
 */
using Welririx.Core;
using Welririx.MeterManagement.Water;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// Lookup of meter reading routes.
    /// </summary>
    public class BillRunRoutePopupApplet : LookupPopupApplet
    {
        protected override string TypedTextBind
        {
            get { return "Route.RouteId"; }
        }

        public Result InitView(string p_sRouteId)
        {
            return OpenLookup(p_sRouteId);
        }

        protected override Result LoadGrid(Grid p_grdLookup)
        {
            AddColumn(p_grdLookup, "gcRouteId", "Route.RouteId", false);
            AddColumn(p_grdLookup, "gcRouteKey", "Route.RouteKey", true);
            // The hidden key column identifies the row handed back on OK; the visible ID column is
            // the one TypedTextBind matches.
            p_grdLookup.KeyColumn = "gcRouteKey";

            RouteCollection lcolRoute = new RouteCollection();
            // An empty route table gives no data found, yet the grid is still filled (empty), and
            // both results are combined into the one returned.
            Result lrsltResult = lcolRoute.Load();
            lrsltResult += p_grdLookup.AddData(lcolRoute);
            return lrsltResult;
        }
    }
}
