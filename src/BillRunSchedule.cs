/*
 * Links a bill run to a batch schedule through rows of the BillRunSchedule table, each row holding
 * its own key and a schedule key. LoadByKey finds its row, then loads that schedule with its task
 * and time schedule. Add gives the object a new key and writes a row, and Update rewrites the
 * schedule key of the existing row. The collection walks every row, loads each one, and keeps
 * those whose effective time schedule is next due after now. Each call reloads the data store, so
 * nothing is cached between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.BatchProcessing;

namespace Welririx.Billing
{
    /// <summary>
    /// Ties a batch schedule (task and time schedule) to a bill run; a row of BillRunSchedule.
    /// </summary>
    public interface IBillRunSchedule
    {
        int BillRunScheduleKey { get; set; }
        ISchedule ScheduleKey { get; }
        bool IsLoaded { get; }
        Result LoadByKey();
        Result Add();
        Result Update();
        Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_htConfigInfo);
    }

    public interface IBillRunScheduleCollection : IEnumerable
    {
        Result LoadPreviewToRun();
    }

    public class BillRunSchedule : IBillRunSchedule
    {
        /// <summary>
        /// LoadByKey replaces this object, so ScheduleKey returns a different instance after a
        /// load, and references taken earlier keep the old one.
        /// </summary>
        private Schedule m_Schedule = new Schedule();

        public int BillRunScheduleKey { get; set; }

        public ISchedule ScheduleKey
        {
            get { return m_Schedule; }
        }

        /// <summary>
        /// Set by LoadByKey as soon as the row is found, even if the schedule's own load then
        /// fails, and by Add; nothing shown sets it back to false.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Loads the row with its batch schedule, task and time schedule.
        /// </summary>
        public Result LoadByKey()
        {
            foreach (DataRow lRow in DataStore.Load().Tables["BillRunSchedule"].Rows)
            {
                if (Converter.CastToInt(lRow["BillRunScheduleKey"]) == BillRunScheduleKey)
                {
                    m_Schedule = new Schedule { ScheduleKey = Converter.CastToInt(lRow["ScheduleKey"]) };
                    IsLoaded = true;
                    return m_Schedule.LoadByKey();
                }
            }
            return Result.NoDataFound;
        }

        public Result Add()
        {
            DataSet lData = DataStore.Load();
            DataTable lTable = lData.Tables["BillRunSchedule"];
            // The new key is kept on this object before the row is written, so a later Update
            // finds the row.
            BillRunScheduleKey = DataStore.NextKey(lTable, "BillRunScheduleKey");
            // Cells are written as strings in column order, key then schedule key; the schedule
            // key is whatever callers set through ScheduleKey.ScheduleKey, 0 on a fresh object.
            lTable.Rows.Add(Converter.CastToString(BillRunScheduleKey), Converter.CastToString(m_Schedule.ScheduleKey));
            DataStore.Save(lData);
            IsLoaded = true;
            return Result.Success;
        }

        public Result Update()
        {
            DataSet lData = DataStore.Load();
            foreach (DataRow lRow in lData.Tables["BillRunSchedule"].Rows)
            {
                if (Converter.CastToInt(lRow["BillRunScheduleKey"]) == BillRunScheduleKey)
                {
                    lRow["ScheduleKey"] = Converter.CastToString(m_Schedule.ScheduleKey);
                    // Only the first row with this key is changed, and the store is saved straight
                    // away.
                    DataStore.Save(lData);
                    return Result.Success;
                }
            }
            // Unlike LoadByKey, a missing row is an error here rather than no data found.
            return new Result(this, 1, ResultSeverity.Error, "BillRunSchedule " + BillRunScheduleKey + " NOT FOUND in Update.");
        }

        public Result GetBillingBatchManagerConfigInfo(string p_sNode, ref Hashtable p_htConfigInfo)
        {
            return BillingBatchManagerConfig.Read(p_sNode, ref p_htConfigInfo);
        }
    }

    public class BillRunScheduleCollection : List<IBillRunSchedule>, IBillRunScheduleCollection
    {
        /// <summary>
        /// Loads the bill run schedules whose batch schedule runs after now: at its own time
        /// schedule, or for a time schedule key of 1 or below at its task's root schedule.
        /// </summary>
        public Result LoadPreviewToRun()
        {
            Result lrsltResult = Result.Success;
            // Cleared first, so a second call does not keep the rows of the first.
            Clear();
            foreach (DataRow lRow in DataStore.Load().Tables["BillRunSchedule"].Rows)
            {
                BillRunSchedule lBillRunSchedule = new BillRunSchedule { BillRunScheduleKey = Converter.CastToInt(lRow["BillRunScheduleKey"]) };
                Result lrsltLoad = lBillRunSchedule.LoadByKey();
                if (!lrsltLoad.IsSuccess)
                {
                    // A row that fails to load is skipped, but its result is kept, so the caller
                    // sees the failure even when other rows were added.
                    lrsltResult += lrsltLoad;
                    continue;
                }
                ISchedule lSchedule = lBillRunSchedule.ScheduleKey;
                // For a time schedule key of 1 or below, the next date comes from the task's root
                // schedule (its lowest schedule key) instead of this schedule.
                if (lSchedule.TimeSchedule.TimeScheduleKey <= 1)
                {
                    lSchedule = lSchedule.Task.GetRootSchedule();
                }
                // Strictly after the current local time: a schedule due exactly now or earlier is
                // left out.
                if (lSchedule.TimeSchedule.NextScheduleDate > DateTime.Now)
                {
                    Add(lBillRunSchedule);
                }
            }
            // No data found is added to any earlier load failures rather than replacing them.
            return Count == 0 ? lrsltResult + Result.NoDataFound : lrsltResult;
        }
    }
}
