/*
 * Reads bill types from the BillType table of the data store. Fill maps one row onto a BillType:
 * its code, billing family and interim flag. LoadByKey and the collection's Load both go through
 * Fill. The collection reads every row, keeps either all of them or only the interim ones, and
 * sorts them by key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;

namespace Welririx.Billing
{
    public enum BillingFamily
    {
        Utility = 0,
        CDR = 1
    }

    /// <summary>
    /// A bill type, a row of BillType: its code (shown as BillType), family, and whether interim runs use it.
    /// </summary>
    public interface IBillType
    {
        int BillTypeKey { get; set; }
        string BillType { get; set; }
        BillingFamily BillingFamily { get; }
        Result LoadByKey();
    }

    public interface IBillTypeCollection : IEnumerable
    {
        IBillType this[int p_iIndex] { get; }
        Result LoadInterimBillTypes();
    }

    public class BillType : IBillType
    {
        /// <summary>
        /// Backs the explicitly implemented code, so outside the class it is reached only through
        /// IBillType.
        /// </summary>
        private string m_sBillType;

        public int BillTypeKey { get; set; }

        /// <summary>
        /// The code; implemented explicitly, as a member cannot share the class's name.
        /// </summary>
        string IBillType.BillType
        {
            get { return m_sBillType; }
            set { m_sBillType = value; }
        }

        public BillingFamily BillingFamily { get; private set; }
        /// <summary>
        /// Not on IBillType; the collection reads it to pick out interim types.
        /// </summary>
        public bool Interim { get; private set; }

        public Result LoadByKey()
        {
            foreach (DataRow lRow in DataStore.Load().Tables["BillType"].Rows)
            {
                if (Converter.CastToInt(lRow["BillTypeKey"]) == BillTypeKey)
                {
                    Fill(lRow);
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }

        internal void Fill(DataRow p_Row)
        {
            BillTypeKey = Converter.CastToInt(p_Row["BillTypeKey"]);
            m_sBillType = Converter.CastToString(p_Row["Code"]);
            // Only the exact, case-sensitive text CDR gives CDR; any other value, an empty one
            // included, falls back to Utility.
            BillingFamily = Converter.CastToString(p_Row["BillingFamily"]) == BillingFamily.CDR.ToString() ? BillingFamily.CDR : BillingFamily.Utility;
            // True only for true, on, 1 or yes, trimmed and in any case; anything else, a missing
            // value included, is false.
            Interim = Converter.StringToBoolean(Converter.CastToString(p_Row["Interim"]));
        }
    }

    public class BillTypeCollection : List<IBillType>, IBillTypeCollection
    {
        /// <summary>
        /// Loads every bill type, ordered by key; with p_bInterimOnly only the interim ones.
        /// </summary>
        public Result Load(bool p_bInterimOnly)
        {
            Clear();
            foreach (DataRow lRow in DataStore.Load().Tables["BillType"].Rows)
            {
                BillType lBillType = new BillType();
                lBillType.Fill(lRow);
                // With p_bInterimOnly false every row is kept; with true, only rows whose Interim
                // is set.
                if (lBillType.Interim || !p_bInterimOnly)
                {
                    Add(lBillType);
                }
            }
            Sort((a, b) => a.BillTypeKey.CompareTo(b.BillTypeKey));
            // An empty result, for example a table with no interim rows when only those are asked
            // for, gives no data found.
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }

        public Result LoadInterimBillTypes()
        {
            return Load(true);
        }
    }
}
