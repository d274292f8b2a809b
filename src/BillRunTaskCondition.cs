using System;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// The criteria of a bill run, stored as XML in the Condition of its batch task.
    /// </summary>
    [Serializable]
    public class BillRunTaskCondition
    {
        public int CommitInterval;
        public string Status;
        public string RunBy;
        public int ActivitiesProcessed;
        public double BillsProcessed;
        public int BillType;
        public int BillRunKey;
        public string RunType;
        public DateTime BillDate;
        public DateTime BillDueDate;
        public DateTime BillingFromDate;
        public DateTime BillingToDate;
        public string BillingStatus;
        public string AccountArea;
        public string AccountClass;
        public int MeterReadingRoute;
        public string BillingCycle;
        public bool PreSelectedAccounts;
        public bool OutputBills;
        public bool PostBills;
        /// <summary>
        /// The bill run schedule the condition was saved with; the int default until then.
        /// </summary>
        public int BillRunScheduleKey = NullDefault.IntDefault;
    }

    public enum BillRunType
    {
        None,
        Utility,
        Interim,
        CDR,
        Generation
    }
}
