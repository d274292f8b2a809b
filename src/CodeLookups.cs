using System.Data;
using Welririx.Core;

namespace Welririx.Billing
{
    public interface IArea
    {
        string Code { get; set; }
        Result LoadByKey();
    }

    public interface IClass
    {
        string Code { get; set; }
        Result LoadByKey();
    }

    public interface ICycle
    {
        string Code { get; set; }
        Result LoadByKey();
    }

    public interface IBillingStatus
    {
        string Code { get; set; }
        Result LoadByKey();
    }

    /// <summary>
    /// A code of one of the account lookup tables; LoadByKey finds it by its code.
    /// </summary>
    public abstract class CodeLookup
    {
        private readonly string m_sTable;

        protected CodeLookup(string p_sTable)
        {
            m_sTable = p_sTable;
        }

        public string Code { get; set; }

        /// <summary>
        /// Success when the code is in the table, success with no data found when it is not.
        /// </summary>
        public Result LoadByKey()
        {
            foreach (DataRow lRow in DataStore.Load().Tables[m_sTable].Rows)
            {
                if (Converter.CastToString(lRow["Code"]) == Code)
                {
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }
    }

    public class Area : CodeLookup, IArea
    {
        public Area() : base("Area") { }
    }

    public class Class : CodeLookup, IClass
    {
        public Class() : base("Class") { }
    }

    public class Cycle : CodeLookup, ICycle
    {
        public Cycle() : base("Cycle") { }
    }

    public class BillingStatus : CodeLookup, IBillingStatus
    {
        public BillingStatus() : base("BillingStatus") { }
    }
}
