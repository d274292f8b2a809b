// Stand-in for the Welririx framework (the product's host, not to be had here): the batch manager's
// tasks, time schedules and schedules, kept in the tables Task, TimeSchedule and Schedule of the data
// file, and the interfaces of the applets that configure a task.
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Welririx.Core.Business;

namespace Welririx.Core.BatchProcessing
{
    public interface ITimeSchedule
    {
        int TimeScheduleKey { get; }
        DateTime NextScheduleDate { get; set; }
    }

    public interface ITask
    {
        string TaskName { get; set; }
        string Condition { get; set; }
        Result DeserializeTaskCondition(string p_sCondition, ref object p_objCondition);
        Result UpdateTask();
        ISchedule GetRootSchedule();
    }

    public interface ISchedule
    {
        int ScheduleKey { get; set; }
        ITask Task { get; }
        ITimeSchedule TimeSchedule { get; }
    }

    public interface ITaskApplet
    {
        string TaskConfig { get; set; }
        string TaskConfigPageName { get; }
        Result InitViewEx(object p_Key, string p_Id, string p_sConfig);
        Result OnValidate();
    }

    public interface ICalendarBasedTaskApplet
    {
        Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey);
        Result OnValidate(params object[] p_objScheduleKey);
        Result GetCondition(int scheduleKey, out object condition);
    }

    public class TimeSchedule : ITimeSchedule
    {
        public int TimeScheduleKey { get; set; }
        public DateTime NextScheduleDate { get; set; }

        public Result LoadByKey()
        {
            foreach (DataRow lRow in DataStore.Load().Tables["TimeSchedule"].Rows)
            {
                if (Converter.CastToInt(lRow["TimeScheduleKey"]) == TimeScheduleKey)
                {
                    NextScheduleDate = Converter.CastToDateTime(lRow["NextScheduleDate"]);
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }

        public Result Add()
        {
            DataSet lData = DataStore.Load();
            DataTable lTable = lData.Tables["TimeSchedule"];
            TimeScheduleKey = DataStore.NextKey(lTable, "TimeScheduleKey");
            lTable.Rows.Add(Converter.CastToString(TimeScheduleKey), Converter.CastToString(NextScheduleDate));
            DataStore.Save(lData);
            return Result.Success;
        }
    }

    public class Task : ITask
    {
        public int TaskKey { get; set; }
        public string TaskName { get; set; }
        public string Condition { get; set; }

        public Result LoadByKey()
        {
            foreach (DataRow lRow in DataStore.Load().Tables["Task"].Rows)
            {
                if (Converter.CastToInt(lRow["TaskKey"]) == TaskKey)
                {
                    TaskName = Converter.CastToString(lRow["TaskName"]);
                    Condition = Converter.CastToString(lRow["Condition"]);
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }

        public Result Add()
        {
            DataSet lData = DataStore.Load();
            DataTable lTable = lData.Tables["Task"];
            TaskKey = DataStore.NextKey(lTable, "TaskKey");
            lTable.Rows.Add(Converter.CastToString(TaskKey), TaskName, Condition ?? NullDefault.StringDefault);
            DataStore.Save(lData);
            return Result.Success;
        }

        public Result UpdateTask()
        {
            DataSet lData = DataStore.Load();
            foreach (DataRow lRow in lData.Tables["Task"].Rows)
            {
                if (Converter.CastToInt(lRow["TaskKey"]) == TaskKey)
                {
                    lRow["TaskName"] = TaskName;
                    lRow["Condition"] = Condition;
                    DataStore.Save(lData);
                    return Result.Success;
                }
            }
            return new Result(this, 1, ResultSeverity.Error, "Task " + TaskKey + " NOT FOUND in UpdateTask.");
        }

        /// <summary>
        /// The task's first schedule, the one with the lowest key.
        /// </summary>
        public ISchedule GetRootSchedule()
        {
            int liRootKey = int.MaxValue;
            foreach (DataRow lRow in DataStore.Load().Tables["Schedule"].Rows)
            {
                if (Converter.CastToInt(lRow["TaskKey"]) == TaskKey)
                {
                    liRootKey = Math.Min(liRootKey, Converter.CastToInt(lRow["ScheduleKey"]));
                }
            }
            Schedule lRoot = new Schedule { ScheduleKey = liRootKey };
            lRoot.LoadByKey();
            return lRoot;
        }

        /// <summary>
        /// Reads the condition XML onto the object handed in: the fields the XML names are replaced,
        /// the others keep the values the object already had.
        /// </summary>
        public Result DeserializeTaskCondition(string p_sCondition, ref object p_objCondition)
        {
            try
            {
                Type lType = p_objCondition.GetType();
                XmlReaderSettings lSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XmlDocument lDocument = new XmlDocument { XmlResolver = null };
                using (XmlReader lReader = XmlReader.Create(new StringReader(p_sCondition), lSettings))
                {
                    lDocument.Load(lReader);
                }
                object lRead = new XmlSerializer(lType).Deserialize(new XmlNodeReader(lDocument));
                foreach (XmlNode lNode in lDocument.DocumentElement.ChildNodes)
                {
                    FieldInfo lField = lType.GetField(lNode.LocalName);
                    if (lField != null)
                    {
                        lField.SetValue(p_objCondition, lField.GetValue(lRead));
                    }
                }
                return Result.Success;
            }
            catch (Exception lException)
            {
                return new Result(this, 2, ResultSeverity.Error, "Condition of task " + TaskName + " could not be read: " + lException.Message);
            }
        }
    }

    public class Schedule : ISchedule
    {
        private Task m_Task = new Task();
        private TimeSchedule m_TimeSchedule = new TimeSchedule();

        public int ScheduleKey { get; set; }

        public ITask Task
        {
            get { return m_Task; }
        }

        public ITimeSchedule TimeSchedule
        {
            get { return m_TimeSchedule; }
        }

        /// <summary>
        /// Loads the schedule row with its task and its time schedule.
        /// </summary>
        public Result LoadByKey()
        {
            foreach (DataRow lRow in DataStore.Load().Tables["Schedule"].Rows)
            {
                if (Converter.CastToInt(lRow["ScheduleKey"]) == ScheduleKey)
                {
                    m_Task = new Task { TaskKey = Converter.CastToInt(lRow["TaskKey"]) };
                    m_TimeSchedule = new TimeSchedule { TimeScheduleKey = Converter.CastToInt(lRow["TimeScheduleKey"]) };
                    return m_Task.LoadByKey() + m_TimeSchedule.LoadByKey();
                }
            }
            return Result.NoDataFound;
        }

        /// <summary>
        /// Adds a schedule that runs the given task at the given time schedule.
        /// </summary>
        public Result Add(Task p_Task, TimeSchedule p_TimeSchedule)
        {
            DataSet lData = DataStore.Load();
            DataTable lTable = lData.Tables["Schedule"];
            m_Task = p_Task;
            m_TimeSchedule = p_TimeSchedule;
            ScheduleKey = DataStore.NextKey(lTable, "ScheduleKey");
            lTable.Rows.Add(Converter.CastToString(ScheduleKey), Converter.CastToString(p_Task.TaskKey), Converter.CastToString(p_TimeSchedule.TimeScheduleKey));
            DataStore.Save(lData);
            return Result.Success;
        }
    }
}
