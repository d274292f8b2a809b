/*
 * Builds a read-only to-do list grid that previews upcoming bill-run schedules, and lets the user
 * open one schedule for editing. InitializeToDoListGrid defines the columns. LoadBillRunSchedule
 * then reads the preview schedules and deserializes each schedule's task condition into the shared
 * _billRunConfig field. It turns each one into an in-memory bill run row, and the grid binds to
 * that row through property paths. The Edit command reads the grid selection, saves the grid id in
 * state and opens the modify applet as a child. The applet's close callback reads that id back and
 * reloads the grid through the same loading path.
 */
using System;
using System.Collections;
using Welririx.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Unit = System.Web.UI.WebControls.Unit;

namespace Welririx.Billing
{
    /// <summary>
    /// Acts as an IToDoList provider: the host calls InitializeToDoListGrid and
    /// PopulateToDoListActionCommands, and the Edit handler is named by string.
    /// </summary>
    public class BillRunSchedulPreviewFutureRunApplet : VisualApplet, IToDoList
    {
        /// <summary>
        /// Numeric codes attached to the Result objects this applet creates; every error raised in
        /// this class uses NULLComponent.
        /// </summary>
        public struct ResultCodesApplet
        {
            public static long NULLComponent = 0;
            public static long FAILEDOperation = 1;
        }

        #region Private Fields
        /// <summary>
        /// State key for the grid control id. OnClickEditActionCommand saves it before opening the
        /// child applet, and the close callback reads it to find the grid to reload.
        /// </summary>
        private const string BILLRUNSCHEDULEGRIDID = "m_svBillRunScheduleGridId";
        /// <summary>
        /// Shared scratch condition. LoadBillRunSchedule resets it and then overwrites it by
        /// deserialization for each schedule, so its contents reflect only the most recently
        /// processed schedule.
        /// </summary>
        private BillRunTaskCondition _billRunConfig = new BillRunTaskCondition();

        /// <summary>
        /// Type name passed to CallChildApplet to open the schedule editor.
        /// </summary>
        private const string BILLRUNSCHEDULE_MODIFY_APPLET = "Welririx.Billing.BillRunScheduleModifyApplet";
        /// <summary>
        /// Config node name passed to GetBillingBatchManagerConfigInfo when reading the commit
        /// number.
        /// </summary>
        private const string BILLRUNTASKXML_NODE = "CreateBillRunInputs";

        /// <summary>
        /// Resource key for the message shown when Edit is used without a positive selected key.
        /// </summary>
        const string INVALIDSELECTION_EDIT = "INVALIDSelectionforEdit";
        /// <summary>
        /// Key under which the schedule collection is registered in CompList.
        /// </summary>
        private const string BILLRUNSCHEDULE = "BillRunSchedule";
        #endregion

        
        /// <summary>
        /// Runs the base defaults first and registers the schedule collection only if they
        /// succeeded. A null component adds an error instead of registering anything.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result += base.SetDefaultValues();

            if (result.IsSuccess)
            {
                IBillRunScheduleCollection billRunSchedule = base.NewComponent<IBillRunScheduleCollection>(base.CurrentUser);
                
                if (billRunSchedule != null)
                {
                    base.CompList.Add(billRunSchedule, BILLRUNSCHEDULE);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null component BillRunSchedule in SetDefaultValues().");
                }
            }
            return result;
        }

        /// <summary>
        /// Clears the saved grid id before the base cleanup, so a later close callback finds no id
        /// and skips the reload.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(BILLRUNSCHEDULEGRIDID);
            base.CleanUpStateSettings();
        }

        public override Result InitView()
        {
            Result result = Result.Success;
            
            return result;
        }

        #region INIT

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result += base.InitialLoad();

            return result;
        }

        #endregion

        #region ToDoListColumns

        /// <summary>
        /// Sets single selection and sorting, then adds columns whose Bind paths are property paths
        /// on each IBillRun row. It fills the collection through LoadBillRunSchedule and hands it
        /// to the grid. A failed string lookup adds to the result but does not stop the remaining
        /// columns from being built.
        /// </summary>
        public Result InitializeToDoListGrid(Grid grid, IAccessUser accessUser, System.Collections.Specialized.StringDictionary parameters)
        {
            Result result = Result.Success;

            // This collection is filled only with rows built in LoadBillRunSchedule; its rows do
            // not come from a load of bill runs.
            IBillRunCollection billRunCollection = base.NewComponent<IBillRunCollection>(base.CurrentUser);

            if (billRunCollection != null)
            {
                // configure the grid
                grid.ID = "grdPreviewSchedulerRun";
                grid.Columns.Clear();
                grid.RefreshRate = 0;
                grid.MultiSelect = false;
                // Rows are ordered by the hidden schedule key column defined below.
                grid.SortColumn = "gcBillRunScheduleKey";
                
                // Build the grid columns

                string gcBillRunScheduleKey = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcBillRunScheduleKey, this, "gcBillRunScheduleKey");
                // The column is hidden but serves as KeyColumn, so GridState.SelectedKey yields
                // the BillRunScheduleKey that LoadBillRunSchedule copies into each row; the Edit
                // command depends on this.
                GridColumn gcBillRunScheduleKeyColumn = new GridColumn("gcBillRunScheduleKey", gcBillRunScheduleKey);
                gcBillRunScheduleKeyColumn.DataType = DataType.Integer;
                gcBillRunScheduleKeyColumn.HideAlways = true;
                gcBillRunScheduleKeyColumn.Bind = "BillRun.BillRunSchedule.BillRunScheduleKey";
                grid.Columns.Add(gcBillRunScheduleKeyColumn);
                grid.KeyColumn = "gcBillRunScheduleKey";

                string gcScheduleDate = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcScheduleDate, this, "gcScheduleDate");
                GridColumn gcScheduleDateColumn = new GridColumn("gcScheduleDate", gcScheduleDate);
                gcScheduleDateColumn.DataType = DataType.Date;
                gcScheduleDateColumn.Format = EditBox.TextFormats.Standard;
                gcScheduleDateColumn.HideAlways = false;
                gcScheduleDateColumn.ToolTip = gcScheduleDate;
                gcScheduleDateColumn.Width = Unit.Pixel(120);
                // LoadBillRunSchedule takes this date either from the schedule's own time schedule
                // or from the task's root schedule.
                gcScheduleDateColumn.Bind = "BillRun.Schedule.TimeSchedule.NextScheduleDate";
                grid.Columns.Add(gcScheduleDateColumn);

                string gcRunType = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcRunType, this, "gcRunType");
                GridColumn gcRunTypeColumn = new GridColumn("gcRunType", gcRunType);
                gcRunTypeColumn.DataType = DataType.String;
                gcRunTypeColumn.HideAlways = false;
                gcRunTypeColumn.ToolTip = gcRunType;
                gcRunTypeColumn.Width = Unit.Pixel(75);
                gcRunTypeColumn.Bind = "BillRun.RunType";
                grid.Columns.Add(gcRunTypeColumn);

                string gcBillType = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcBillType, this, "gcBillType");
                GridColumn gcBillTypeColumn = new GridColumn("gcBillType", gcBillType);
                gcBillTypeColumn.DataType = DataType.String;
                gcBillTypeColumn.HideAlways = false;
                gcBillTypeColumn.ToolTip = gcBillType;
                gcBillTypeColumn.Width = Unit.Pixel(75);
                gcBillTypeColumn.Bind = "BillRun.BillType.BillType";
                grid.Columns.Add(gcBillTypeColumn);

                // The cycle column is added only when the user holds this server licence, so the
                // column count differs between users.
                if (base.CurrentUser.HasPurchasedServerLicense("Utility Billing"))
                {
                    string gcBillCycle = NullDefault.StringDefault;
                    result += ServerApplication.Strings.LoadLocalString(ref gcBillCycle, this, "gcBillCyclePreview");
                    GridColumn gcBillCycleColumn = new GridColumn("gcBillCyclePreview", gcBillCycle);
                    gcBillCycleColumn.DataType = DataType.String;
                    gcBillCycleColumn.HideAlways = false;
                    gcBillCycleColumn.ToolTip = gcBillCycle;
                    gcBillCycleColumn.Width = Unit.Pixel(75);
                    gcBillCycleColumn.Bind = "BillRun.BillingCycle.Code";
                    grid.Columns.Add(gcBillCycleColumn);
                }

                string gcBillingFromDate = NullDefault.StringDefault;
                // The header text comes from the key gcBillingPeriod; the gcTo column that follows
                // supplies the end of the same period.
                result += ServerApplication.Strings.LoadLocalString(ref gcBillingFromDate, this, "gcBillingPeriod");
                GridColumn gcBillingFromDateColumn = new GridColumn("gcBillingPeriod", gcBillingFromDate);
                gcBillingFromDateColumn.DataType = DataType.Date;
                gcBillingFromDateColumn.Format = EditBox.TextFormats.Standard;
                gcBillingFromDateColumn.HideAlways = false;
                gcBillingFromDateColumn.ToolTip = gcBillingFromDate;
                gcBillingFromDateColumn.Width = Unit.Pixel(125);
                gcBillingFromDateColumn.Bind = "BillRun.BillingPeriodFromDate";
                grid.Columns.Add(gcBillingFromDateColumn);

                string gcBillingToDate = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcBillingToDate, this, "gcTo");
                GridColumn gcBillingToDateColumn = new GridColumn("gcTo", gcBillingToDate);
                gcBillingToDateColumn.DataType = DataType.Date;
                gcBillingToDateColumn.Format = EditBox.TextFormats.Standard;
                gcBillingToDateColumn.HideAlways = false;
                gcBillingToDateColumn.ToolTip = gcBillingToDate;
                gcBillingToDateColumn.Width = Unit.Pixel(75);
                gcBillingToDateColumn.Bind = "BillRun.BillingPeriodToDate";
                grid.Columns.Add(gcBillingToDateColumn);

                string gcBillDate = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcBillDate, this, "gcBillDate");
                GridColumn gcBillDateColumn = new GridColumn("gcBillDate", gcBillDate);
                gcBillDateColumn.DataType = DataType.Date;
                gcBillDateColumn.Format = EditBox.TextFormats.Standard;
                gcBillDateColumn.HideAlways = false;
                gcBillDateColumn.ToolTip = gcBillDate;
                gcBillDateColumn.Width = Unit.Pixel(75);
                gcBillDateColumn.Bind = "BillRun.BillDate";
                grid.Columns.Add(gcBillDateColumn);

                string gcDueDate = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref gcDueDate, this, "gcDueDate");
                GridColumn gcDueDateColumn = new GridColumn("gcDueDate", gcDueDate);
                gcDueDateColumn.DataType = DataType.Date;
                gcDueDateColumn.Format = EditBox.TextFormats.Standard;
                gcDueDateColumn.HideAlways = false;
                gcDueDateColumn.ToolTip = gcDueDate;
                gcDueDateColumn.Width = Unit.Pixel(100);
                gcDueDateColumn.Bind = "BillRun.DueDate";
                grid.Columns.Add(gcDueDateColumn);

                // Unlike the other columns, this header and tooltip are the fixed text "Task Name"
                // rather than a localized string.
                GridColumn gcTaskColumn = new GridColumn("gcTask", "Task Name");
                gcTaskColumn.DataType = DataType.String;
                gcTaskColumn.HideAlways = false;
                gcTaskColumn.ToolTip = "Task Name";
                gcTaskColumn.Width = Unit.Pixel(100);
                gcTaskColumn.Bind = "BillRun.Schedule.Task.TaskName";
                grid.Columns.Add(gcTaskColumn);

                // Loading runs after the columns are defined; if it fails partway, the rows
                // already added are still passed to AddData.
                result += LoadBillRunSchedule(billRunCollection);

                grid.AddData(billRunCollection);  

            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillRunCollection component is null in InitializeToDoListGrid().");
            }
          
            return result;

        }

        #endregion

        #region TODOLIST ACTIONS

        public Result OnValidate()
        {
            Result result = Result.Success;
            return result;
        }
        
        /// <summary>
        /// Adds a single Edit command. The handler is given as the method name
        /// "OnClickEditActionCommand", so that name must stay in step with the public method below.
        /// </summary>
        public Result PopulateToDoListActionCommands(MenuCommandCollection commands)
        {
            Result result = Result.Success;
            string text = NullDefault.StringDefault;

            result += ServerApplication.Strings.LoadLocalString(ref text, this, "ActionCommandEDIT");
            commands.Add(new MenuCommand(text, "OnClickEditActionCommand"));

            return result;
        }
        #endregion
        #region UPDATE

        /// <summary>
        /// Returns success without touching the grid; after an edit, the grid is refreshed through
        /// ReloadToDoListGrid instead.
        /// </summary>
        public Result UpdateToDoListGrid(string billRunScheduleGrid, GridState billRunScheduleState, IAccessUser user, System.Collections.Specialized.StringDictionary parameters)
        {
            Result result = Result.Success;
            return result;
        }

        #endregion
        #region ACTION COMMANDS

        /// <summary>
        /// Casts the selected key to int, and only a positive key opens the editor. For example,
        /// key 7 saves the grid id and opens the modify applet with 7, while key 0 shows the
        /// INVALIDSelectionforEdit message. If no control value matches the id, nothing happens and
        /// success is returned.
        /// </summary>
        public Result OnClickEditActionCommand(string billRunScheduleGridId)
        {
            Result result = Result.Success;
            object gridStateObj = base.GetControlValueContaining(billRunScheduleGridId);

            if (gridStateObj != null)
            {
                GridState state = (GridState)gridStateObj;

                if (Converter.CastToInt(state.SelectedKey) > 0)
                {
                    // The id must be saved before the child opens, because the close callback has
                    // no other way to know which grid to reload.
                    SaveStateValue(BILLRUNSCHEDULEGRIDID, billRunScheduleGridId);
                    result += EditBillRunSchedule(Converter.CastToInt(state.SelectedKey));
                }
                else
                {
                    result += DisplayMessage(INVALIDSELECTION_EDIT);
                }
            }
            
            return result;
        }

        /// <summary>
        /// Close callback registered in EditBillRunSchedule; its parameters are ignored, and it
        /// reloads only when a grid id was saved.
        /// </summary>
        public Result OnCloseBillRunScheduleModifyClose(params object[] parameters)
        {
            Result result = Result.Success;
            object billRunScheduleGrid = GetStateValue(BILLRUNSCHEDULEGRIDID);
            if (billRunScheduleGrid != null)
            {
                string sBillRunScheduleGrid = Converter.CastToString(billRunScheduleGrid);
                result += ReloadToDoListGrid(sBillRunScheduleGrid);
            }
            return result;
        }

        #endregion

        #region PrivateMethods

        #region private Result LoadBillRunSchedule(IBillRunCollection billRuns)

        /// <summary>
        /// For each preview schedule, this resets _billRunConfig to defaults and deserializes the
        /// task condition into it. It copies run type, bill type name, dates, task name and key
        /// into a new IBillRun, which is added to billRuns. If LoadPreviewToRun fails or finds no
        /// data, billRuns stays empty.
        /// </summary>
        private Result LoadBillRunSchedule(IBillRunCollection billRuns)
        {
            Result result = Result.Success;

            if (billRuns != null)
            {
                IBillRunScheduleCollection brsCollection = base.NewComponent<IBillRunScheduleCollection>(base.CurrentUser);

                result += brsCollection.LoadPreviewToRun();

                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    foreach (IBillRunSchedule brs in brsCollection)
                    {
                        // A fresh row object per schedule; here it only carries display values and
                        // nothing on it is saved.
                        IBillRun br = ServerApplication.NewComponent<IBillRun>(base.CurrentUser);

                        // The result accumulates across iterations. Once any step fails, the
                        // IsSuccess checks skip every later schedule, while rows added earlier
                        // stay in billRuns.
                        result += SetBillRunTaskConditionInitialValues();

                        if (result.IsSuccess)
                        {
                            // The shared config is passed in as the target object, and the cast
                            // back picks up whichever object deserialization leaves in the
                            // reference.
                            object ocScheduleConditionObj = _billRunConfig;

                            result += brs.ScheduleKey.Task.DeserializeTaskCondition(brs.ScheduleKey.Task.Condition, ref ocScheduleConditionObj);

                            if (result.IsSuccess)
                            {
                                _billRunConfig = (BillRunTaskCondition)ocScheduleConditionObj;
                                string billTypeName = NullDefault.StringDefault;
                                result += GetBillType(_billRunConfig.BillType, out billTypeName);
                                // Enum.Parse needs the deserialized RunType to be the name or
                                // value of a BillRunType member, matched case-sensitively; any
                                // other text throws.
                                br.RunType = (BillRunType)Enum.Parse(typeof(BillRunType), _billRunConfig.RunType);
                                // If the bill type lookup found nothing, this sets the default
                                // string returned by GetBillType.
                                br.BillType.BillType = billTypeName;
                                br.BillingPeriodFromDate = Convert.ToDateTime(_billRunConfig.BillingFromDate);
                                br.BillingPeriodToDate = Convert.ToDateTime(_billRunConfig.BillingToDate);
                                br.BillDate = Convert.ToDateTime(_billRunConfig.BillDate);
                                br.DueDate = Convert.ToDateTime(_billRunConfig.BillDueDate);
                                br.Schedule.Task.TaskName = brs.ScheduleKey.Task.TaskName;

                                // A time schedule key above 1 uses the schedule's own next date. A
                                // key of 1 or less, for example 1, takes the next date from the
                                // task's root schedule instead.
                                if (brs.ScheduleKey.TimeSchedule.TimeScheduleKey > 1)
                                {
                                    br.Schedule.TimeSchedule.NextScheduleDate = brs.ScheduleKey.TimeSchedule.NextScheduleDate;
                                }
                                else
                                {
                                    ISchedule rootSchedule = brs.ScheduleKey.Task.GetRootSchedule();
                                    br.Schedule.TimeSchedule.NextScheduleDate = rootSchedule.TimeSchedule.NextScheduleDate;
                                }

                                // Copies the schedule key so that the hidden key column, and so
                                // SelectedKey, identifies this schedule for editing.
                                br.BillRunSchedule.BillRunScheduleKey = brs.BillRunScheduleKey;

                                billRuns.Add(br);
                            }
                        }
                    }   
                }
             }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillRunCollection component is null in LoadBillRunSchedule().");
            }

            return result;
        }
        #endregion

        #region private Result SetBillRunTaskConditionInitialValues()
        /// <summary>
        /// Resets every condition field before each deserialization, so a condition that omits a
        /// field does not inherit the previous schedule's value. It then fills CommitInterval from
        /// server config.
        /// </summary>
        private Result SetBillRunTaskConditionInitialValues()
        {
            Result result = Result.Success;

            //set default values

            if (_billRunConfig != null)
            {
                _billRunConfig.CommitInterval = NullDefault.IntDefault;
                _billRunConfig.Status = "active";
                _billRunConfig.RunBy = NullDefault.StringDefault;
                _billRunConfig.ActivitiesProcessed = NullDefault.IntDefault;
                _billRunConfig.BillsProcessed = NullDefault.DoubleDefault;
                _billRunConfig.BillType = 1;
                _billRunConfig.BillRunKey = 1;
                _billRunConfig.RunType = NullDefault.StringDefault;
                _billRunConfig.BillDate = NullDefault.DateTimeDefault;
                _billRunConfig.BillDueDate = NullDefault.DateTimeDefault;
                _billRunConfig.BillingFromDate = NullDefault.DateTimeDefault;
                _billRunConfig.BillingToDate = NullDefault.DateTimeDefault;
                _billRunConfig.BillingStatus = NullDefault.StringDefault;
                _billRunConfig.AccountArea = NullDefault.StringDefault;
                _billRunConfig.AccountClass = NullDefault.StringDefault;
                _billRunConfig.MeterReadingRoute = 1;
                _billRunConfig.BillingCycle = NullDefault.StringDefault;
                _billRunConfig.PreSelectedAccounts = NullDefault.BoolDefault;
                _billRunConfig.OutputBills = NullDefault.BoolDefault;
                _billRunConfig.PostBills = NullDefault.BoolDefault;

                // The server detail result replaces the result rather than adding to it; a failure
                // here makes LoadBillRunSchedule skip the current schedule.
                result = SetBillRunTaskServerDetail();

            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillRunConfig is NULL in SetBillRunTaskConditionInitialValues.");
            }

            return result;

        }
        #endregion

        #region private Result SetBillRunTaskServerDetail()
        /// <summary>
        /// Reads the CreateBillRunInputs config into a hashtable and takes CommitNumber as the
        /// commit interval. An empty table sets nothing and adds no error; only a non-empty table
        /// without CommitNumber is reported. This runs once per schedule, so each run creates a
        /// component and reads the config again.
        /// </summary>
        private Result SetBillRunTaskServerDetail()
        {
            Result result = Result.Success;
            IBillRun br = base.NewComponent<IBillRun>(base.CurrentUser);

            if (br != null)
            {
                Hashtable htConfigInfo = new Hashtable();

                result += br.GetBillingBatchManagerConfigInfo(BILLRUNTASKXML_NODE, ref htConfigInfo);

                if (htConfigInfo.Count > 0)
                {
                    object oData = htConfigInfo["CommitNumber"];

                    if (oData != null)
                    {
                        _billRunConfig.CommitInterval = Converter.CastToInt(oData); 
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillRunInterval is NULL in GetBillRunTaskServerDetail.");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillRun component is null in GetBillRunTaskServerDetail.");
            }

            return result;

        }

        #endregion

        #region private Result GetBillType(int billTypeKey, out string billTypeName)
        /// <summary>
        /// Looks up the bill type name by key. A key equal to IntDefault skips the lookup and
        /// returns the default string with success, and a no-data result also leaves the default
        /// name.
        /// </summary>
        private Result GetBillType(int billTypeKey, out string billTypeName)
        {
            Result result = Result.Success;
            billTypeName = NullDefault.StringDefault;

            if (billTypeKey != NullDefault.IntDefault)
            {
                IBillType bt = base.NewComponent<IBillType>(base.CurrentUser);

                if (bt != null)
                {
                    bt.BillTypeKey = billTypeKey;
                    result += bt.LoadByKey();

                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        billTypeName = bt.BillType;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Component BillType in GetBillType().");
                }
            }

            return result;


        }
        #endregion

        #region private Result ReloadToDoListGrid(string billRunScheduleGridId)
        /// <summary>
        /// Rebuilds the rows from scratch through LoadBillRunSchedule and passes them to the
        /// existing grid state only if loading succeeded. A null collection adds no error; only a
        /// missing grid state does.
        /// </summary>
        private Result ReloadToDoListGrid(string billRunScheduleGridId)
        {
            Result result = Result.Success;

            // Get a handle on the grid state
            object controlValue = base.GetControlValueContaining(billRunScheduleGridId);

            if (controlValue != null)
            {
                GridState gridState = (GridState)controlValue;

                IBillRunCollection billRunCollection = base.NewComponent<IBillRunCollection>(base.CurrentUser);

                if (billRunCollection != null)
                {
                    result += LoadBillRunSchedule(billRunCollection);

                    if (result.IsSuccess)
                    {
                        result += gridState.AddData(billRunCollection);
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Grid State is null in ReloadToDoListGrid().");
            }

            return result;
        }
        #endregion

        #region private Result DisplayMessage(string message)

        /// <summary>
        /// Treats the argument as a resource key. A message box opens only when the lookup succeeds
        /// with non-empty text, and if Strings is null the method shows nothing and returns
        /// success.
        /// </summary>
        private Result DisplayMessage(string message)
        {

            Result result = Result.Success;

            //get message from Global Resource File
            string messageText = null;

            if (ServerApplication.Strings != null)
            {
                result += ServerApplication.Strings.LoadLocalString(ref messageText, this, message);
            }

            //if global strings fail, do not open a message box
            if (result.IsSuccess && !String.IsNullOrEmpty(messageText))
            {
                result += base.OpenMessageBox(messageText);
            }

            return result;


        }

        #endregion

        #region private Result EditBillRunSchedule(int billRunScheduleKey)
        /// <summary>
        /// Opens the modify applet as a child with the schedule key as its argument and registers
        /// OnCloseBillRunScheduleModifyClose to run when that applet closes.
        /// </summary>
        private Result EditBillRunSchedule(int billRunScheduleKey)
        {

            Result result = Result.Success;

            result += CallChildApplet(BILLRUNSCHEDULE_MODIFY_APPLET, new EventDelegate(OnCloseBillRunScheduleModifyClose), billRunScheduleKey);

            return result;

        }
        #endregion

        #endregion
     
    }
}
