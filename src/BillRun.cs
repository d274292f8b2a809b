/*
 * Defines a bill run: its run type, billing period, bill date and due date, plus one bill type,
 * batch schedule and bill run schedule object created with it. Those three objects are created
 * when the run is, and only getters expose them, so callers change their contents rather than
 * replacing them. Reading the batch manager settings goes straight to
 * BillingBatchManagerConfig.Read, the same call BillRunSchedule makes. BillRunCollection is a
 * plain list of bill runs that also meets the enumerable interface with Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.BatchProcessing;

namespace Welririx.Billing
{
    /// <summary>
    /// A bill run: what it bills, for which period, and the schedule it runs at.
    /// </summary>
    public interface IBillRun
    {
        BillRunType RunType { get; set; }
        IBillType BillType { get; }
        DateTime BillingPeriodFromDate { get; set; }
        DateTime BillingPeriodToDate { get; set; }
        DateTime BillDate { get; set; }
        DateTime DueDate { get; set; }
        ISchedule Schedule { get; }
        IBillRunSchedule BillRunSchedule { get; }
        /// <summary>
        /// Settings under the node are written into the caller's table by element name, so the
        /// table must already exist when the node has any; the config file is read anew on each
        /// call.
        /// </summary>
        Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_htConfigInfo);
    }

    public interface IBillRunCollection : IEnumerable
    {
        void Add(IBillRun p_BillRun);
    }

    public class BillRun : IBillRun
    {
        /// <summary>
        /// The BillType property hands out this same instance, so a caller sets its key and calls
        /// LoadByKey on it in place.
        /// </summary>
        private readonly IBillType m_BillType = new BillType();
        private readonly ISchedule m_Schedule = new Schedule();
        private readonly IBillRunSchedule m_BillRunSchedule = new BillRunSchedule();

        public BillRunType RunType { get; set; }
        public DateTime BillingPeriodFromDate { get; set; }
        public DateTime BillingPeriodToDate { get; set; }
        public DateTime BillDate { get; set; }
        public DateTime DueDate { get; set; }

        public IBillType BillType
        {
            get { return m_BillType; }
        }

        public ISchedule Schedule
        {
            get { return m_Schedule; }
        }

        public IBillRunSchedule BillRunSchedule
        {
            get { return m_BillRunSchedule; }
        }

        /// <summary>
        /// A missing config file makes XmlDocument.Load throw, so this fails by exception rather
        /// than by a Result.
        /// </summary>
        public Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_htConfigInfo)
        {
            return BillingBatchManagerConfig.Read(p_sNode, ref p_htConfigInfo);
        }
    }

    /// <summary>
    /// List&lt;IBillRun&gt; already gives Add(IBillRun) and enumeration, so the interface needs
    /// nothing more here.
    /// </summary>
    public class BillRunCollection : List<IBillRun>, IBillRunCollection
    {
    }
}
