/*
 * Reads meter reading routes from the Route table of the data store. Route loads itself by key or
 * by ID through one private search that takes a match test and copies the key and ID of the first
 * matching row onto the object. RouteCollection loads every row into a new Route and sorts the
 * list by ID.
 */
using System.Collections.Generic;
using System.Data;
using Welririx.Core;

namespace Welririx.MeterManagement.Water
{
    /// <summary>
    /// A meter reading route, a row of Route: its key and the ID users type.
    /// </summary>
    public interface IRoute
    {
        int RouteKey { get; set; }
        string RouteId { get; set; }
        Result LoadByKey();
        Result LoadByID();
    }

    public class Route : IRoute
    {
        public int RouteKey { get; set; }
        public string RouteId { get; set; }

        public Result LoadByKey()
        {
            // Both sides are ints after lenient conversion, so a cell that does not convert
            // compares as NullDefault.IntDefault.
            return Load(r => Converter.CastToInt(r["RouteKey"]) == RouteKey);
        }

        public Result LoadByID()
        {
            // The ID match is exact and case-sensitive, unlike the lookup popup, which matches
            // typed text ignoring case.
            return Load(r => Converter.CastToString(r["RouteId"]) == RouteId);
        }

        /// <summary>
        /// Both fields are overwritten from the row, so LoadByID also fills the key; when several
        /// rows match, the first one wins.
        /// </summary>
        private Result Load(System.Func<DataRow, bool> p_Match)
        {
            foreach (DataRow lRow in DataStore.Load().Tables["Route"].Rows)
            {
                if (p_Match(lRow))
                {
                    RouteKey = Converter.CastToInt(lRow["RouteKey"]);
                    RouteId = Converter.CastToString(lRow["RouteId"]);
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }
    }

    public class RouteCollection : List<IRoute>
    {
        /// <summary>
        /// Loads every route, ordered by its ID.
        /// </summary>
        public Result Load()
        {
            Clear();
            foreach (DataRow lRow in DataStore.Load().Tables["Route"].Rows)
            {
                Add(new Route { RouteKey = Converter.CastToInt(lRow["RouteKey"]), RouteId = Converter.CastToString(lRow["RouteId"]) });
            }
            // Ordinal order goes by character code, so "B2" comes before "a1" and "10" before "9".
            Sort((a, b) => string.CompareOrdinal(a.RouteId, b.RouteId));
            // An empty Route table gives no data found and an empty list.
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
