/*
 * Edits the stored condition of an existing scheduled bill-run task in a modal window. InitView
 * sets the schedule key and opens the page. InitialLoad then fills the run-type list, loads the
 * schedule, resets a BillRunTaskCondition to defaults, lets the task's XML condition overwrite it,
 * and copies the result into the controls. Lookup popups and run-type changes adjust the page and
 * keep that condition cached in applet state under one key. OnClickSave reads the state copy,
 * overwrites it from the validated controls, serializes it to XML, writes it back through the task
 * and closes the window.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Welririx.Core;
using Welririx.MeterManagement.Water;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
namespace Welririx.Billing
{
    /// <summary>
    /// Keeps its working copy of the condition in two places: the m_BillRunTaskCondition field and
    /// the state value named by m_SVBILLRUNTASKCONDITION. Handlers that change the condition reload
    /// the field from state first and save it back afterwards, so a change made by one handler is
    /// seen by the next.
    /// </summary>
    public class BillRunScheduleModifyApplet : ChildVisualApplet
    {
        #region Constants

        //page name
        private const string m_BILLRUNSCHEDULEMODIFYPAGE = "BillRunScheduleModifyPage.aspx";

        // Applet Monikers
        private const string m_BILLRUNSCHEDULEMoniker = "Welririx.Billing.BillRunSchedule";
        /// <summary>
        /// Moniker of the bill-run component. It is used only to read batch manager configuration
        /// for the default commit interval.
        /// </summary>
        private const string m_BILLRUN = "Welririx.Billing.BillRun";
        /// <summary>
        /// Used by getBillType to turn a stored bill type key into the text shown in the bill type
        /// box.
        /// </summary>
        private const string m_BILLTYPEMoniker = "Welririx.Billing.BillType";
        /// <summary>
        /// Holds the same moniker string as m_ADDRESSROUTEMoniker. This one serves GetRouteID,
        /// which loads a route by key; the other serves ValidateAddressRoute, which loads by route
        /// ID.
        /// </summary>
        private const string m_ROUTEMoniker = "Welririx.MeterManagement.Water.Route";

        // Child Applet Monikers
        private const string m_BILLTYPEPOPUPAPPLETMoniker = "Welririx.Billing.TransactionLookupBillTypePopupApplet";
        /// <summary>
        /// Popup opened by OnClickRoutePopup; its selection is handled by OnRoutePopupClose.
        /// </summary>
        private const string m_ROUTEPOPUPAPPLETMoniker = "Welririx.Billing.BillRunRoutePopupApplet";

        // Component Monikers
        private const string m_ACCOUNTAREAMoniker = "Welririx.Billing.Area";
        /// <summary>
        /// The component monikers from here down back the Validate methods. Each of those methods
        /// loads one component by code to confirm that the typed value exists.
        /// </summary>
        private const string m_ACCOUNTCLASSMoniker = "Welririx.Billing.Class";
        private const string m_ADDRESSROUTEMoniker = "Welririx.MeterManagement.Water.Route";
        private const string m_BILLINGCYCLEMoniker = "Welririx.Billing.Cycle";
        private const string m_BILLINGSTATUSMoniker = "Welririx.Billing.BillingStatus";

        // XML Nodes
        private const string m_BILLRUNTASKXMLNode = "CreateBillRunInputs";

        // Component List
        private const string m_BILLRUNSCHEDULE = "BillRunSchedule";

        //Bill Run Task Condition
        private const string m_SVBILLRUNTASKCONDITION = "BillRunTaskCondition";

        // Root Dimensions
        private const int m_Height = 300;
        /// <summary>
        /// Width and height passed to OpenModalWindow by InitView.
        /// </summary>
        private const int m_Width = 550;

        // Controls
        private const string m_BILLTYPEEditBox = "ebBillType";
        /// <summary>
        /// Entries in this dropdown are BillRunType member names written by PopulateRunType. Every
        /// read of it is parsed back with Enum.Parse, or compared with a member name.
        /// </summary>
        private const string m_RUNTYPEDropdownBox = "ddRunType";
        /// <summary>
        /// Read back as an int. On load it is filled only when the stored value differs from
        /// NullDefault.IntDefault.
        /// </summary>
        private const string m_COMMITINTERVALEditBox = "ebCommitInterval";
        private const string m_BILLDATEEditBox = "ebBillDate";
        private const string m_DUEDATEEditBox = "ebDueDate";
        /// <summary>
        /// The from and to dates are the only criteria controls whose Required flag
        /// ShowBillRunCriteriaControls switches along with their visibility.
        /// </summary>
        private const string m_BILLINGFROMDATEEditBox = "ebBillingFromDate";
        private const string m_BILLINGTODATEEditBox = "ebBillingToDate";
        private const string m_ACCOUNTCLASSEditBox = "ebAccountClass";
        /// <summary>
        /// Shows a route ID while the condition stores a route key. The text is translated by
        /// GetRouteID on load and by ValidateAddressRoute on save.
        /// </summary>
        private const string m_ADDRESSROUTEEditBox = "ebAddressRoute";
        /// <summary>
        /// The post and output checkboxes stay visible for every run type and are read on every
        /// save.
        /// </summary>
        private const string m_POSTBILLSCheckBox = "cbPostBills";
        private const string m_OUTPUTBILLSCheckBox = "cbOutputBills";
        private const string m_BILLINGSTATUSEditBox = "ebBillingStatus";
        private const string m_CYCLEEditBox = "ebCycle";
        private const string m_ACCOUNTAREAEditBox = "ebAccountArea";
        /// <summary>
        /// Part of the criteria group that is hidden and cleared for CDR runs.
        /// </summary>
        private const string m_PRESELECTEDCheckBox = "cbPreSelected";        

        #endregion Constants

        #region Private Variables

        /// <summary>
        /// Working copy of the task condition. It is replaced by the object read from state in
        /// GetControlValues, OnBillTypePopupClose and AssignFirstInterimBillType.
        /// LoadBillRunScheduleCondition replaces it with the deserialized object.
        /// </summary>
        private BillRunTaskCondition m_BillRunTaskCondition = new BillRunTaskCondition();

        /// <summary>
        /// Result codes for the localized warnings built by ShowErrorMessage, one per failed lookup
        /// or date check. Each is passed as the code of the returned Result.
        /// </summary>
        public int m_iInvalidBillingStatus = 100;
        public int m_iInvalidBillingCycle = 200;
        public int m_iInvalidAccountArea = 300;
        public int m_iInvalidAccountClass = 400;
        public int m_iInvalidAddressRoute = 500;
        /// <summary>
        /// Used when the due date is not later than the bill date.
        /// </summary>
        public int m_iInvalidDueDate = 600;

        #endregion Private Variables

        #region Properties

        /// <summary>
        /// Built from the base page path. InitView opens this URL in the modal window.
        /// </summary>
        protected override string PageUrl
        {
            get { return base.PagePath + "/" + m_BILLRUNSCHEDULEMODIFYPAGE; }
        }

        #endregion Properties

        #region Protected Methods

        /// <summary>
        /// Registers a new, unloaded schedule component in CompList under m_BILLRUNSCHEDULE.
        /// InitView, LoadBillRunScheduleCondition and UpdateTaskCondition all fetch it by that ID,
        /// so this must run before any of them. The component is created only when the base
        /// defaults succeed.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result lrsltResult = Result.Success;
            lrsltResult += base.SetDefaultValues();

            if (lrsltResult.IsSuccess)
            {
                IBillRunSchedule lbillBillRunSchedule = NewComponent(m_BILLRUNSCHEDULEMoniker, CurrentUser) as IBillRunSchedule;
                if (lbillBillRunSchedule != null)
                {
                    CompList.Add(lbillBillRunSchedule, m_BILLRUNSCHEDULE);
                }
                else
                {
                    // A missing component is reported as an error Result rather than thrown, as
                    // everywhere else in the applet.
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "Null component BillRunSchedule in SetDefaultValues().");
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Drops the cached condition from state before the base cleanup runs, so the state key
        /// does not outlive the applet's session.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(m_SVBILLRUNTASKCONDITION);

            base.CleanUpStateSettings();
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Entry point for callers. It stores the schedule key on the component, where LoadByKey
        /// reads it during InitialLoad, then opens the modal page. When the component is missing,
        /// the window is not opened.
        /// </summary>
        public Result InitView(int p_iBillRunScheduleKey)
        {
            Result lrsltResult = Result.Success;

            IBillRunSchedule lbillBillRunSchedule = CompList.GetByID(m_BILLRUNSCHEDULE) as IBillRunSchedule;
            if (lbillBillRunSchedule != null)
            {
                lbillBillRunSchedule.BillRunScheduleKey = p_iBillRunScheduleKey;
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NULLComponent,
                                          ResultSeverity.Error,
                                          "Null component BillRunSchedule in InitView().");
            }

            if (lrsltResult.IsSuccess)
            {
                // The window title is the string stored under the id Title in this applet's local
                // strings.
                lrsltResult += OpenModalWindow(PageUrl, m_Width, m_Height, ServerApplication.Strings.LoadLocalString("Title", this));
            }
            return lrsltResult;
        }

        /// <summary>
        /// Runs in a fixed order: base load, then the run-type list, then the schedule condition. A
        /// failure at any step skips the steps after it.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result lrsltResult = Result.Success;
            if (lrsltResult.IsSuccess)
            {
                lrsltResult += base.InitialLoad();
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += PopulateRunType();
                if (lrsltResult.IsSuccess)
                {
                    lrsltResult += LoadBillRunScheduleCondition();
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Runs the base page validation first. When it passes, GetControlValues rebuilds the
        /// condition from the controls and saves it to state, and only a successful rebuild is
        /// serialized and written. When validation fails, the method returns success without
        /// saving, and no code here closes the window.
        /// </summary>
        public Result OnClickSave()
        {
            Result lrsltResult = Result.Success;

            if (ValidatePageControls())
            {
                lrsltResult += GetControlValues();

                if (lrsltResult.IsSuccess)
                {
                    lrsltResult += SerializeAndUpdateTask();
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Opens the bill type lookup, seeded with the text currently in the box. Only Interim runs
        /// pass the run type as a further argument; Utility and CDR pass the text alone. Both
        /// control reads must succeed before the run type is parsed.
        /// </summary>
        public Result OnClickBillTypePopup()
        {
            Result lrsltResult = Result.Success;
            string lstrBillType = NullDefault.StringDefault;
            string lstrRunType = NullDefault.StringDefault;

            lrsltResult = GetFormControlValue(m_BILLTYPEEditBox, ref lstrBillType);
            lrsltResult +=GetFormControlValue(m_RUNTYPEDropdownBox, ref lstrRunType);

            if (lrsltResult.IsSuccess)
            {
                // The dropdown value is an enum name written by PopulateRunType, so it parses back
                // to the same member.
                BillRunType lenumRunType = (BillRunType)Enum.Parse(typeof(BillRunType),lstrRunType);

                if (lenumRunType == BillRunType.Interim)
                {
                    lrsltResult += CallChildApplet(m_BILLTYPEPOPUPAPPLETMoniker, new EventDelegate(OnBillTypePopupClose), lstrBillType, lstrRunType);
                }
                else
                {
                    lrsltResult += CallChildApplet(m_BILLTYPEPOPUPAPPLETMoniker, new EventDelegate(OnBillTypePopupClose), lstrBillType);
                }

            }

            return lrsltResult;
        }

        /// <summary>
        /// Callback from the bill type popup. Its first argument is expected to be the popup's
        /// GridState. With no arguments, or with no selected row, nothing changes, and only the
        /// first selected row is used.
        /// </summary>
        public Result OnBillTypePopupClose(params object[] p_arrBillType)
        {
            Result lrsltResult = Result.Success;

            if (p_arrBillType != null && p_arrBillType.Length > 0)
            {
                GridState gsBillType = p_arrBillType[0] as GridState;

                if (gsBillType != null)
                {
                    if (gsBillType.SelectedRows.Count > 0)
                    {

                        // The visible text comes from the BillType.BillType cell. The key saved to
                        // state below comes from BillType.BillTypeKey in the same row.
                        lrsltResult = SetControlValueContaining(m_BILLTYPEEditBox, gsBillType.SelectedRows[0].Cells["BillType.BillType"].Value);

                        if (lrsltResult.IsSuccess)
                        {
                            // A bill type in the CDR billing family is handled like a CDR run: the
                            // bill type stops being required and the criteria controls are hidden.
                            if (Converter.CastToInt(gsBillType.SelectedRows[0].Cells["BillType.BillingFamily"].Value) == (int)BillingFamily.CDR)
                            {
                                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLTYPEEditBox), "Required", false));
                                lrsltResult += ShowBillRunCriteriaControls(false);
                            }
                            else
                            {
                                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLTYPEEditBox), "Required", true));
                                lrsltResult += ShowBillRunCriteriaControls(true);
                            }
                            // Reloads the shared condition from state before editing it, so
                            // changes made by earlier handlers are kept.
                            lrsltResult += GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out m_BillRunTaskCondition);

                            if (lrsltResult.IsSuccess)
                            {
                                // GetControlValues never reads the bill type box. This state entry
                                // is therefore the only way a newly chosen bill type reaches the
                                // saved condition.
                                m_BillRunTaskCondition.BillType = Converter.CastToInt(gsBillType.SelectedRows[0].Cells["BillType.BillTypeKey"].Value);
                                SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunTaskCondition);
                            }

                            // Focus goes back to the bill type box once the selection has been
                            // applied.
                            lrsltResult += Page.AddCommand(new CmdSetFocus(GetDecoratedName(m_BILLTYPEEditBox)));
                        }
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "GridState NOT FOUND in OnBillTypePopupClose.");
                }
            }

            // Set on every path, including when no arguments or no selection came back.
            PerformToWindow = true;
            return lrsltResult;
        }

        /// <summary>
        /// A null from GetControlValueContaining is treated as the route box being absent from the
        /// page. Otherwise the box's current text seeds the route popup.
        /// </summary>
        public Result OnClickRoutePopup()
        {
            Result lrsltResult = Result.Success;

            object lControlValue = GetControlValueContaining(m_ADDRESSROUTEEditBox);
            if (lControlValue != null)
            {
                lrsltResult = CallChildApplet(m_ROUTEPOPUPAPPLETMoniker, new EventDelegate(OnRoutePopupClose),Converter.CastToString(lControlValue));
            }
            else
            {
                lrsltResult = new Result(this,
                                         ResultCodesApplet.NOTFOUNDControl,
                                         ResultSeverity.Error,
                                         "Control ebAddressRoute NOT FOUND in OnClickRoutePopup.");
            }
            
            return lrsltResult;
        }

        /// <summary>
        /// Copies the selected route ID into the box but, unlike the bill type handler, stores no
        /// key in state. The key is resolved from the ID by ValidateAddressRoute at save time.
        /// </summary>
        public Result OnRoutePopupClose(params object[] p_arrAddressRoute)
        {
            Result lrsltResult = Result.Success;

            if (p_arrAddressRoute != null && p_arrAddressRoute.Length > 0)
            {
                GridState gsAddressRoute = p_arrAddressRoute[0] as GridState;

                if (gsAddressRoute != null)
                {
                    if (gsAddressRoute.SelectedRows.Count > 0)
                    {
                        // Uses the Route.RouteId cell of the first selected row.
                        lrsltResult = SetControlValueContaining(m_ADDRESSROUTEEditBox, gsAddressRoute.SelectedRows[0].Cells["Route.RouteId"].Value);

                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += Page.AddCommand(new CmdSetFocus(GetDecoratedName(m_ADDRESSROUTEEditBox)));
                        }
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "GridState NOT FOUND in OnRoutePopupClose.");
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Runs when the run type changes. CDR makes the bill type optional and hides the criteria
        /// controls, while any other run type makes it required and shows them. For Interim, the
        /// first interim bill type is also filled in when one exists, replacing whatever the box
        /// held. The p_Items arguments are not read.
        /// </summary>
        public Result OnClickRunType(params object[] p_Items)
        {
            Result lrsltResult = Result.Success;
            string lstrRunType = NullDefault.StringDefault;

            lrsltResult = GetFormControlValue(m_RUNTYPEDropdownBox, ref lstrRunType);

            if (lrsltResult.IsSuccess)
            {
                // The CDR test compares parsed members, while the Interim test below compares the
                // raw text. Both work because the dropdown values are member names.
                if ((BillRunType)Enum.Parse(typeof(BillRunType), lstrRunType) == BillRunType.CDR)
                {
                    lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLTYPEEditBox), "Required", false));
                    if (lrsltResult.IsSuccess)
                    {
                        lrsltResult += ShowBillRunCriteriaControls(false);
                    }
                }
                else
                {
                    lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLTYPEEditBox), "Required", true));
                    if (lrsltResult.IsSuccess)
                    {
                        lrsltResult += ShowBillRunCriteriaControls(true);
                    }
                }
                if (lstrRunType.Equals("Interim"))
                {
                    // Runs after the Required and visibility commands, so an Interim run ends with
                    // the criteria shown and a bill type already chosen.
                    lrsltResult += AssignFirstInterimBillType();
                }

                // Set only when the run type could be read; a failed read returns without it.
                PerformToWindow = true;
            }

            return lrsltResult;

        }

        /// <summary>
        /// Loads all interim bill types and takes the first one in the collection's order. It shows
        /// that type's text and stores its key in the state condition. When none are found, the box
        /// and state are left unchanged. The result of setting the box is not added to the returned
        /// Result.
        /// </summary>
        private Result AssignFirstInterimBillType()
        {
            Result lrsltResult = Result.Success;
            IBillTypeCollection lcolBillType = NewComponent("Welririx.Billing.BillTypeCollection", CurrentUser) as IBillTypeCollection;
            if (lcolBillType != null)
            {
                lrsltResult += lcolBillType.LoadInterimBillTypes();
                if (lrsltResult.IsSuccess && !lrsltResult.IsNoDataFound)
                {
                    SetControlValueContaining(m_BILLTYPEEditBox, lcolBillType[0].BillType);
                    // As after a lookup, the condition in state takes the key of the bill type shown.
                    lrsltResult += GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out m_BillRunTaskCondition);
                    if (lrsltResult.IsSuccess)
                    {
                        // Uses the key of the same first item whose text was just shown.
                        m_BillRunTaskCondition.BillType = lcolBillType[0].BillTypeKey;
                        SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunTaskCondition);
                    }
                }
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NULLComponent,
                                          ResultSeverity.Error,
                                          "BillTypeCollection component is null in AssignFirstInterimBillType");
            }
            return lrsltResult;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Loads the schedule by the key set in InitView and resets the working condition to
        /// defaults. The task then deserializes its stored XML condition into that object. The
        /// deserialized object becomes the working copy, is saved to state and drives the controls.
        /// Each step runs only when the previous one succeeded.
        /// </summary>
        private Result LoadBillRunScheduleCondition()
        {
            Result lrsltResult = Result.Success;

            IBillRunSchedule lbillBillRunSchedule = CompList.GetByID(m_BILLRUNSCHEDULE) as IBillRunSchedule;

            if (lbillBillRunSchedule != null)
            {
                lrsltResult += lbillBillRunSchedule.LoadByKey();

                if (lrsltResult.IsSuccess)
                {
                    // The defaults must be in place before deserialization, because this same
                    // object is handed to DeserializeTaskCondition by reference.
                    lrsltResult += SetBillRunTaskConditionInitialValues();

                    if (lrsltResult.IsSuccess)
                    {
                        // Held in an object variable because DeserializeTaskCondition takes a ref
                        // object. The method can hand back a different instance, so the result is
                        // cast and reassigned below.
                        object lobjTaskCondition = m_BillRunTaskCondition;
                        lrsltResult += lbillBillRunSchedule.ScheduleKey.Task.DeserializeTaskCondition(lbillBillRunSchedule.ScheduleKey.Task.Condition, ref lobjTaskCondition);

                        if (lrsltResult.IsSuccess)
                        {
                            m_BillRunTaskCondition = (BillRunTaskCondition)lobjTaskCondition;
                            SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunTaskCondition);
                            // SetControlValues is passed the field itself, so the checks it makes
                            // on the field and the values it reads from the parameter refer to one
                            // object.
                            lrsltResult += SetControlValues(m_BillRunTaskCondition);
                        }
                    }
                }

            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NULLComponent,
                                          ResultSeverity.Error,
                                          "Null component BillRunSchedule in  LoadBillRunScheduleCondition.");
            }

            return lrsltResult;
        }

        /// <summary>
        /// Copies a condition into the controls. The bill type key is turned into text first, and
        /// the box is filled only when a bill type was found. Everything else depends on a
        /// non-empty RunType: with an empty run type, no other control is filled. Text criteria
        /// equal to "****" and numbers or dates still at their NullDefault value are skipped, so
        /// those boxes keep what the page already shows.
        /// </summary>
        private Result SetControlValues(BillRunTaskCondition p_BillRunTaskCondition)
        {
            Result lrsltResult = Result.Success;
           
            string lstrBillType = NullDefault.StringDefault;
            // getBillType leaves the text at NullDefault.StringDefault for an unset key or an
            // unknown bill type. The next test uses that value to skip the box.
            lrsltResult += getBillType(p_BillRunTaskCondition.BillType, out lstrBillType);
            if (lstrBillType != NullDefault.StringDefault)
            {
                lrsltResult += SetControlValue(m_BILLTYPEEditBox, lstrBillType);
            }
            if (lrsltResult.IsSuccess)
            {
                if (p_BillRunTaskCondition.RunType != NullDefault.StringDefault)
                {
                    lrsltResult += SetControlValue(m_RUNTYPEDropdownBox, p_BillRunTaskCondition.RunType);
                
                    if (lrsltResult.IsSuccess)
                    {
                        // Only CDR changes visibility here. Nothing is shown explicitly for the
                        // other run types.
                        if ((BillRunType)Enum.Parse(typeof(BillRunType), p_BillRunTaskCondition.RunType) == BillRunType.CDR)
                        {
                            lrsltResult += ShowBillRunCriteriaControls(false);
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            if (p_BillRunTaskCondition.CommitInterval != NullDefault.IntDefault)
                            {
                                lrsltResult += SetControlValue(m_COMMITINTERVALEditBox, p_BillRunTaskCondition.CommitInterval);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            // The bill and due dates are set without a check, so default dates are
                            // written to their boxes too.
                            lrsltResult += SetControlValue(m_BILLDATEEditBox, p_BillRunTaskCondition.BillDate);
                        }


                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += SetControlValue(m_DUEDATEEditBox, p_BillRunTaskCondition.BillDueDate);
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            if (m_BillRunTaskCondition.BillingFromDate != NullDefault.DateTimeDefault)
                            {
                                lrsltResult += SetControlValue(m_BILLINGFROMDATEEditBox, p_BillRunTaskCondition.BillingFromDate);
                            }
                        }


                        if (lrsltResult.IsSuccess)
                        {
                            if (m_BillRunTaskCondition.BillingToDate != NullDefault.DateTimeDefault)
                            {
                                lrsltResult += SetControlValue(m_BILLINGTODATEEditBox, p_BillRunTaskCondition.BillingToDate);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            // "****" is what GetControlValues stores for a blank criterion, so
                            // that value is kept out of the box rather than shown.
                            if (!m_BillRunTaskCondition.AccountClass.Equals("****"))
                            {
                                lrsltResult += SetControlValue(m_ACCOUNTCLASSEditBox, p_BillRunTaskCondition.AccountClass);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            // A route key other than NullDefault.IntDefault is looked up to get
                            // its ID. A key with no matching route writes the empty default string
                            // into the box.
                            if (m_BillRunTaskCondition.MeterReadingRoute != NullDefault.IntDefault)
                            {
                                string lstrAddressRoute = NullDefault.StringDefault;
                                lrsltResult += GetRouteID(m_BillRunTaskCondition.MeterReadingRoute, out lstrAddressRoute);

                                if (lrsltResult.IsSuccess)
                                {
                                    lrsltResult += SetControlValue(m_ADDRESSROUTEEditBox, lstrAddressRoute);
                                }                               
                            }
                        }


                        if (lrsltResult.IsSuccess)
                        {
                            // The checkboxes are always set, whatever their stored value.
                            lrsltResult += SetControlValue(m_POSTBILLSCheckBox, p_BillRunTaskCondition.PostBills);
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += SetControlValue(m_OUTPUTBILLSCheckBox, p_BillRunTaskCondition.OutputBills);
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            if (!m_BillRunTaskCondition.BillingStatus.Equals("****"))
                            {
                                lrsltResult += SetControlValue(m_BILLINGSTATUSEditBox, p_BillRunTaskCondition.BillingStatus);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            if (!m_BillRunTaskCondition.BillingCycle.Equals("****"))
                            {
                                lrsltResult += SetControlValue(m_CYCLEEditBox, p_BillRunTaskCondition.BillingCycle);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            if (!m_BillRunTaskCondition.AccountArea.Equals("****"))
                            {
                                lrsltResult += SetControlValue(m_ACCOUNTAREAEditBox, p_BillRunTaskCondition.AccountArea);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += SetControlValue(m_PRESELECTEDCheckBox, p_BillRunTaskCondition.PreSelectedAccounts);
                        }
                    }
                }
            }
            return lrsltResult;
        }

        /// <summary>
        /// Loads a route by key and returns its RouteId. The out value starts at
        /// NullDefault.StringDefault and is replaced only when the load succeeds with data. A
        /// caller therefore sees an unknown key as an empty ID alongside a successful Result.
        /// </summary>
        private Result GetRouteID(int p_iAddressRoute, out string p_sRouteID)
        {
            Result lrsltResult=Result.Success;
            p_sRouteID = NullDefault.StringDefault;
            
			IRoute lrouteRoute = NewComponent(m_ROUTEMoniker,CurrentUser) as IRoute;
            if (lrouteRoute != null)
            {
                lrouteRoute.RouteKey = p_iAddressRoute;
                lrsltResult += lrouteRoute.LoadByKey();
                if (lrsltResult.IsSuccess && !lrsltResult.IsNoDataFound)
                {
                    // Reached only when the load found a row, so RouteId holds the loaded value.
                    p_sRouteID = lrouteRoute.RouteId;
                }
            }
            else
            {
                lrsltResult += new Result(this,ResultCodesApplet.NULLComponent,ResultSeverity.Error,"Null component Route in GetRouteID().");
            }
            return lrsltResult;
        }

        /// <summary>
        /// Returns the bill type text for a key. An unset key skips the lookup entirely and returns
        /// success with the default text. An unknown key also returns the default text, with the
        /// load Result added.
        /// </summary>
        private Result getBillType(int p_iBillType, out string p_sBillType)
        {
            Result lrsltResult = Result.Success;
            p_sBillType = NullDefault.StringDefault;

            if (p_iBillType !=  NullDefault.IntDefault)
            {
                IBillType lBillType = NewComponent(m_BILLTYPEMoniker, CurrentUser) as IBillType;

                if (lBillType != null)
                {
                    lBillType.BillTypeKey = p_iBillType;
                    lrsltResult += lBillType.LoadByKey();
                    if (lrsltResult.IsSuccess && !lrsltResult.IsNoDataFound)
                    {
                        p_sBillType = lBillType.BillType;
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "Null Component BillType in getBillType().");
                }
            }
            return lrsltResult;

        }

        /// <summary>
        /// Resets every field of the working condition to a default. BillType, BillRunKey and
        /// MeterReadingRoute are set to 1 and Status to active. The commit interval is then taken
        /// from server configuration, and the object is saved to state. The state save happens even
        /// when the configuration read failed.
        /// </summary>
        private Result SetBillRunTaskConditionInitialValues()
        {
            Result lrsltResult = Result.Success;

            if (m_BillRunTaskCondition != null)
            {
                m_BillRunTaskCondition.CommitInterval = NullDefault.IntDefault;
                m_BillRunTaskCondition.Status = "active";
                m_BillRunTaskCondition.RunBy = NullDefault.StringDefault;
                m_BillRunTaskCondition.ActivitiesProcessed = NullDefault.IntDefault;
                m_BillRunTaskCondition.BillsProcessed = NullDefault.DoubleDefault;
                m_BillRunTaskCondition.BillType = 1;
                m_BillRunTaskCondition.BillRunKey = 1;
                m_BillRunTaskCondition.RunType = NullDefault.StringDefault;
                m_BillRunTaskCondition.BillDate = NullDefault.DateTimeDefault;
                m_BillRunTaskCondition.BillDueDate = NullDefault.DateTimeDefault;
                m_BillRunTaskCondition.BillingFromDate = NullDefault.DateTimeDefault;
                m_BillRunTaskCondition.BillingToDate = NullDefault.DateTimeDefault;
                m_BillRunTaskCondition.BillingStatus = NullDefault.StringDefault;
                m_BillRunTaskCondition.AccountArea = NullDefault.StringDefault;
                m_BillRunTaskCondition.AccountClass = NullDefault.StringDefault;
                m_BillRunTaskCondition.MeterReadingRoute = 1;
                m_BillRunTaskCondition.BillingCycle = NullDefault.StringDefault;
                m_BillRunTaskCondition.PreSelectedAccounts = NullDefault.BoolDefault;
                m_BillRunTaskCondition.OutputBills = NullDefault.BoolDefault;
                m_BillRunTaskCondition.PostBills = NullDefault.BoolDefault;
                // Must come after the resets, because it overwrites the CommitInterval cleared at
                // the top.
                lrsltResult = SetBillRunTaskServerDetail();
                SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunTaskCondition);
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NULLComponent,
                                          ResultSeverity.Error,
                                          "m_BillRunTaskCondition is NULL in SetBillRunTaskConditionInitialValues.");
            }
            return lrsltResult;
        }

        /// <summary>
        /// Asks the bill-run component for the batch manager settings under the CreateBillRunInputs
        /// node. When any came back, CommitNumber is copied into CommitInterval. An empty table
        /// leaves the interval at NullDefault.IntDefault with no error, while a non-empty table
        /// without CommitNumber adds one.
        /// </summary>
        private Result SetBillRunTaskServerDetail()
        {
            Result lrsltResult = Result.Success;

            IBillRun lbillBillRun = NewComponent(m_BILLRUN, CurrentUser) as IBillRun;

            if (lbillBillRun != null)
            {
                Hashtable lhsConfigInfo = new Hashtable();

                lrsltResult += lbillBillRun.GetBillingBatchManagerConfigInfo(m_BILLRUNTASKXMLNode, ref lhsConfigInfo);

                if (lhsConfigInfo.Count > 0)
                {
                    object lobj = lhsConfigInfo["CommitNumber"];

                    if (lobj != null)
                    {
                        // Converter.CastToInt converts the configuration value, whatever type it
                        // came back as.
                        m_BillRunTaskCondition.CommitInterval = Converter.CastToInt(lobj);
                    }
                    else
                    {
                        lrsltResult += new Result(this,
                                                  ResultCodesApplet.NULLComponent,
                                                  ResultSeverity.Error,
                                                  "BillRunInterval is NULL in GetBillRunTaskServerDetail.");
                    }
                }
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NULLComponent,
                                          ResultSeverity.Error,
                                          "BillRun component is null in GetBillRunTaskServerDetail.");
            }

            return lrsltResult;
        }

        /// <summary>
        /// Fills the run-type dropdown from the BillRunType names in enum order. Utility is offered
        /// only with the Utility Billing license and becomes the selected value when added. CDR is
        /// offered only with the CDR Billing license, and Interim always. Any other member is
        /// skipped. Without the Utility license, no item is selected explicitly.
        /// </summary>
        private Result PopulateRunType()
        {
            Result lrsltResult = Result.Success;

            DropDownBox lddRunType = FindControl(m_RUNTYPEDropdownBox) as DropDownBox;

            if (lddRunType != null)
            {
                string[] lastrRunType = Enum.GetNames(typeof(BillRunType));

                foreach (string lstrRunType in lastrRunType)
                {
                    BillRunType lBillRunType = (BillRunType)Enum.Parse(typeof(BillRunType),lstrRunType);

                    if ((lBillRunType == BillRunType.Utility) && CurrentUser.HasLicense("Utility Billing"))
                    {
                        lddRunType.Items.Add(new DropDownItem(lstrRunType,lstrRunType,NullDefault.StringDefault));
                        lddRunType.SelectedValue = "Utility";
                    }
                    else if ((lBillRunType == BillRunType.CDR) && CurrentUser.HasLicense("CDR Billing"))
                    {
                        lddRunType.Items.Add(new DropDownItem(lstrRunType, lstrRunType, NullDefault.StringDefault));
                    }
                    else if (lBillRunType == BillRunType.Interim)
                    {
                        lddRunType.Items.Add(new DropDownItem(lstrRunType, lstrRunType, NullDefault.StringDefault));
                    }
                }
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NOTFOUNDControl,
                                          ResultSeverity.Error,
                                          "Control ddRunType NOT FOUND in PopulateRunType.");
            }

            return lrsltResult;
        }

        /// <summary>
        /// Queues page commands that show or hide eight criteria controls: from date, to date,
        /// billing status, cycle, class, area, route and pre-selected. Required on the two billing
        /// dates is set to the same flag, so hidden dates are never required. Commands stop at the
        /// first failure. Bill date, due date, commit interval and the post and output checkboxes
        /// are left alone.
        /// </summary>
        private Result ShowBillRunCriteriaControls(bool p_bShowControls)
        {
            Result lrsltResult = Result.Success;

            lrsltResult = Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGFROMDATEEditBox), "Visible", p_bShowControls));
            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGTODATEEditBox), "Visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGSTATUSEditBox), "Visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_CYCLEEditBox), "Visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ACCOUNTCLASSEditBox), "Visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ACCOUNTAREAEditBox), "Visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ADDRESSROUTEEditBox), "Visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_PRESELECTEDCheckBox), "visible", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGFROMDATEEditBox), "Required", p_bShowControls));
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGTODATEEditBox), "Required", p_bShowControls));
            }

            return lrsltResult;

        }

        /// <summary>
        /// All four GetFormControlValue overloads follow one pattern. Each reads the control by its
        /// decorated name and converts the value. When the read yields null, it returns the type's
        /// NullDefault value with a NOTFOUNDControl error. This overload returns the text
        /// unchanged.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref string p_sControlValue)
        {
            Result lrsltResult = Result.Success;

            string lControlValue = NullDefault.StringDefault;
            object lControl = GetControlValue(GetDecoratedName(p_sControlID));
            if (lControl != null)
            {
                lControlValue = Converter.CastToString(lControl);
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NOTFOUNDControl,
                                          ResultSeverity.Error,
                                          "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            // The ref value is always written, with the default when the control was missing.
            p_sControlValue = lControlValue;

            return lrsltResult;

        }

        /// <summary>
        /// Rebuilds the working condition for a save. It starts from the state copy, which already
        /// carries the bill type key and the fields the form does not edit. Run type, dates, commit
        /// interval, criteria and checkboxes are then overwritten from the controls in a chain
        /// where each read runs only after the previous step succeeded. Blank text values are
        /// stored as "****". The finished condition is saved back to state.
        /// </summary>
        private Result GetControlValues()
        {
            Result lrsltResult = Result.Success;
            string lControlValue = NullDefault.StringDefault;
            bool lbControlValue = NullDefault.BoolDefault;
            int liControlValue = NullDefault.IntDefault;
            DateTime ldtControlValue = NullDefault.DateTimeDefault;

            // When state holds no condition, GetBillRunStateValue returns a fresh default object
            // with an error, so nothing below runs.
            lrsltResult += GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out m_BillRunTaskCondition);
            
            if (lrsltResult.IsSuccess && m_BillRunTaskCondition != null)
            {
                lrsltResult = GetFormControlValue(m_RUNTYPEDropdownBox, ref lControlValue);

                if (lrsltResult.IsSuccess)
                {
                    // Trimmed blank text becomes "****". SetControlValues skips that value when
                    // the condition is shown again.
                    m_BillRunTaskCondition.RunType = (lControlValue.Trim().Equals(NullDefault.StringDefault)) ? "****" : lControlValue;
                    // The same DateTime variable holds the bill date here and the due date after
                    // the next read, so the bill date must be stored before that read.
                    lrsltResult += GetFormControlValue(m_BILLDATEEditBox, ref ldtControlValue);
                }

                if (lrsltResult.IsSuccess)
                {
                    m_BillRunTaskCondition.BillDate = ldtControlValue;
                    lrsltResult += GetFormControlValue(m_DUEDATEEditBox, ref ldtControlValue);
                }
                if (lrsltResult.IsSuccess)
                {
                    // Equal dates also fail, because the due date must be strictly later than the
                    // bill date. Two boxes left at the same default date compare equal and raise
                    // the warning.
                    if (ldtControlValue <= m_BillRunTaskCondition.BillDate)
                    {
                        // Whether the chain continues after this warning depends on how IsSuccess
                        // treats the Warning-severity Result built by ShowErrorMessage.
                        lrsltResult += ShowErrorMessage(m_iInvalidDueDate, "InvalidDueDate");
                    }
                    if (lrsltResult.IsSuccess)
                    {
                        m_BillRunTaskCondition.BillDueDate = ldtControlValue;
                        lrsltResult += GetFormControlValue(m_COMMITINTERVALEditBox, ref liControlValue);
                    }
                }

                if (lrsltResult.IsSuccess)
                {
                    m_BillRunTaskCondition.CommitInterval = liControlValue;

                    // A CDR run stores no criteria. Instead of reading the boxes, the config
                    // values are reset and the boxes emptied.
                    if ((BillRunType)Enum.Parse(typeof(BillRunType), m_BillRunTaskCondition.RunType) == BillRunType.CDR)
                    {
                        ClearBillRunConfigCriteriaValues();
                        lrsltResult += ClearBillRunCriteriaControlValues();
                    }
                    else
                    {
                        // The criteria reads below all reuse lControlValue. Each Validate call
                        // checks the text just read, before the next read overwrites it.
                        lrsltResult += GetFormControlValue(m_BILLINGFROMDATEEditBox, ref ldtControlValue);

                        if (lrsltResult.IsSuccess)
                        {
                            m_BillRunTaskCondition.BillingFromDate = ldtControlValue;
                            lrsltResult += GetFormControlValue(m_BILLINGTODATEEditBox, ref ldtControlValue);
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            m_BillRunTaskCondition.BillingToDate = ldtControlValue;
                            lrsltResult += GetFormControlValue(m_BILLINGSTATUSEditBox, ref lControlValue);
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            // Validation runs before the value is stored, so an unknown code never
                            // reaches the condition on a successful path.
                            lrsltResult += ValidateBillingStatus(lControlValue);

                            if (lrsltResult.IsSuccess)
                            {
                                m_BillRunTaskCondition.BillingStatus = (lControlValue.Trim().Equals(NullDefault.StringDefault)) ? "****" : lControlValue;
                                lrsltResult += GetFormControlValue(m_ACCOUNTCLASSEditBox, ref lControlValue);
                            }

                        }
                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += ValidateAccountClass(lControlValue);

                            if (lrsltResult.IsSuccess)
                            {
                                m_BillRunTaskCondition.AccountClass = (lControlValue.Trim().Equals(NullDefault.StringDefault)) ? "****" : lControlValue;
                                lrsltResult += GetFormControlValue(m_CYCLEEditBox, ref lControlValue);
                            }
                        }
                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += ValidateBillingCycle(lControlValue);

                            if (lrsltResult.IsSuccess)
                            {
                                m_BillRunTaskCondition.BillingCycle = (lControlValue.Trim().Equals(NullDefault.StringDefault)) ? "****" : lControlValue;
                                lrsltResult += GetFormControlValue(m_ADDRESSROUTEEditBox, ref lControlValue);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            // The route box holds an ID. ValidateAddressRoute converts it to the
                            // key stored in MeterReadingRoute, and a blank box yields 1, the same
                            // value the defaults use.
                            lrsltResult += ValidateAddressRoute(lControlValue, ref liControlValue);

                            if (lrsltResult.IsSuccess)
                            {
                                m_BillRunTaskCondition.MeterReadingRoute = liControlValue;
                                lrsltResult += GetFormControlValue(m_ACCOUNTAREAEditBox, ref lControlValue);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            lrsltResult += ValidateAccountArea(lControlValue);

                            if (lrsltResult.IsSuccess)
                            {
                                m_BillRunTaskCondition.AccountArea = (lControlValue.Trim().Equals(NullDefault.StringDefault)) ? "****" : lControlValue;
                                lrsltResult += GetFormControlValue(m_PRESELECTEDCheckBox, ref lbControlValue);
                            }
                        }

                        if (lrsltResult.IsSuccess)
                        {
                            m_BillRunTaskCondition.PreSelectedAccounts = lbControlValue;
                        }

                    }
                }
                // The post and output flags are read for every run type, CDR included.
                if (lrsltResult.IsSuccess)
                {
                    lrsltResult += GetFormControlValue(m_POSTBILLSCheckBox, ref lbControlValue);

                    if (lrsltResult.IsSuccess)
                    {
                        m_BillRunTaskCondition.PostBills = lbControlValue;
                        lrsltResult += GetFormControlValue(m_OUTPUTBILLSCheckBox, ref lbControlValue);
                    }

                    if (lrsltResult.IsSuccess)
                    {
                        m_BillRunTaskCondition.OutputBills = lbControlValue;
                        // RunBy records the current employee's ID, or "****" when that ID is
                        // blank.
                        m_BillRunTaskCondition.RunBy = (CurrentUser.Employee.EmployeeID.Trim().Equals(NullDefault.StringDefault)) ? "****" : CurrentUser.Employee.EmployeeID;
                        SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunTaskCondition);
                    }
                }
            }
            return lrsltResult;

        }

        /// <summary>
        /// Reads the condition saved under the given state key. The out value is never null: a
        /// missing entry yields a new default BillRunTaskCondition plus an error. A stored object
        /// of any other type makes the cast throw InvalidCastException.
        /// </summary>
        private Result GetBillRunStateValue(String p_sValueType, out BillRunTaskCondition p_objStateValue)
        {
            Result lrsltResult = Result.Success;
            BillRunTaskCondition lStateValue = new BillRunTaskCondition();

            Object lobj = GetStateValue(p_sValueType);

            if (lobj != null)
            {
                lStateValue = (BillRunTaskCondition)lobj;
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NULLComponent,
                                          ResultSeverity.Error,
                                          "StateValue NOT FOUND in GetBillRunStateValue.");
            }
            p_objStateValue = lStateValue;
            return lrsltResult;

        }

        /// <summary>
        /// Serializes the working condition with XmlSerializer through a StringWriter into a
        /// StringBuilder, then hands the builder to UpdateTaskCondition. It relies on
        /// GetControlValues having just refreshed m_BillRunTaskCondition, which OnClickSave ensures
        /// by calling it first.
        /// </summary>
        private Result SerializeAndUpdateTask()
        {
            Result lrsltResult = Result.Success;
            XmlSerializer lxsTaskCondition = new XmlSerializer(typeof(BillRunTaskCondition));

            StringBuilder lsb = new StringBuilder();
            StringWriter lsw = new StringWriter(lsb);

            if (lrsltResult.IsSuccess && m_BillRunTaskCondition != null)
            {
                lxsTaskCondition.Serialize(lsw, m_BillRunTaskCondition);

                lrsltResult += UpdateTaskCondition(lsb);
            }

            return lrsltResult;
        }

        /// <summary>
        /// Stores the XML text as the task's Condition and persists it through UpdateTask. The
        /// modal view is closed with true only when the update succeeds, so a failed update keeps
        /// the window open with the user's values.
        /// </summary>
        private Result UpdateTaskCondition(StringBuilder p_sb)
        {
            Result lrsltResult = Result.Success;

            IBillRunSchedule lbillBillRunSchedule = CompList.GetByID(m_BILLRUNSCHEDULE) as IBillRunSchedule;

            if (lbillBillRunSchedule != null)
            {
                // The builder is converted to a single string holding the whole serialized
                // condition, which replaces the task's previous XML.
                lbillBillRunSchedule.ScheduleKey.Task.Condition = Converter.CastToString(p_sb);

                lrsltResult += lbillBillRunSchedule.ScheduleKey.Task.UpdateTask();
                if (lrsltResult.IsSuccess)
                {
                    lrsltResult += CloseModalView(true);
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Checks that a typed area code exists, and blank input passes with success. The load
        /// Result is assigned, not added. A successful load with no data becomes the
        /// InvalidAccountArea warning, and a failed load adds a FAILEDLoad error.
        /// </summary>
        private Result ValidateAccountArea(string p_sControlValue)
        {
            Result lrsltResult = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IArea larea = NewComponent(m_ACCOUNTAREAMoniker, CurrentUser) as IArea;

                if (larea != null)
                {
                    larea.Code = p_sControlValue;
                    lrsltResult = larea.LoadByKey();

                    if (lrsltResult.IsSuccess)
                    {
                        if (lrsltResult.IsNoDataFound)
                        {
                            lrsltResult += ShowErrorMessage(m_iInvalidAccountArea, "InvalidAccountArea");
                        }
                    }
                    else
                    {
                        lrsltResult += new Result(this,
                                                  ResultCodesApplet.FAILEDLoad,
                                                  ResultSeverity.Error,
                                                  "AccountArea LOAD FAILED in ValidateAccountArea.");
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "AccountArea is NULL in ValidateAccountArea.");
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Turns a message id into a Result carrying the given code, Warning severity and the
        /// localized text. LoadLocalString writes the text back into p_sMessageId through ref. When
        /// no string table exists, the id itself becomes the message. The returned Result is a new
        /// object and does not include the lookup result.
        /// </summary>
        private Result ShowErrorMessage(int p_iErrorCode, string p_sMessageId)
        {
            Result lrsltResult = Result.Success;
            if (ServerApplication.Strings != null)
            {
                lrsltResult += ServerApplication.Strings.LoadLocalString(ref p_sMessageId, this, p_sMessageId);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult = new Result(p_iErrorCode, ResultSeverity.Warning, p_sMessageId);
            }

            return lrsltResult;
        }

        /// <summary>
        /// Looks a route up by ID and returns its key through p_iAddressRouteKey. The key starts at
        /// 1 and stays there for blank input, an unknown ID or a failed load, so the caller always
        /// receives a value. Only a found route replaces it; for example, an existing ID whose
        /// route has key 42 returns 42 with a success Result.
        /// </summary>
        private Result ValidateAddressRoute(string p_sControlValue, ref int p_iAddressRouteKey)
        {
            Result lrsltResult = Result.Success;
            int liAddressRouteKey = 1;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IRoute lAddressRoute = NewComponent(m_ADDRESSROUTEMoniker, CurrentUser) as IRoute;

                if (lAddressRoute != null)
                {
                    lAddressRoute.RouteId = p_sControlValue;
                    lrsltResult = lAddressRoute.LoadByID();

                    if (lrsltResult.IsSuccess)
                    {
                        if (lrsltResult.IsNoDataFound)
                        {
                            lrsltResult += ShowErrorMessage(m_iInvalidAddressRoute, "InvalidAddressRoute");
                        }
                        else
                        {
                            // Taken only after a load that found data, so RouteKey belongs to the
                            // typed ID.
                            liAddressRouteKey = lAddressRoute.RouteKey;
                        }
                    }
                    else
                    {
                        lrsltResult += new Result(this,
                                                  ResultCodesApplet.FAILEDLoad,
                                                  ResultSeverity.Error,
                                                  "AddressRoute LOAD FAILED in ValidateAddressRoute.");
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "AddressRoute is NULL in ValidateAddressRoute.");
                }
            }

            p_iAddressRouteKey = liAddressRouteKey;
            return lrsltResult;

        }

        /// <summary>
        /// Follows the same pattern as ValidateAccountArea but uses the cycle code. The message id
        /// is used exactly as written as the local string key.
        /// </summary>
        private Result ValidateBillingCycle(string p_sControlValue)
        {
            Result lrsltResult = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                ICycle lcBillingCycle = NewComponent(m_BILLINGCYCLEMoniker, CurrentUser) as ICycle;

                if (lcBillingCycle != null)
                {
                    lcBillingCycle.Code = p_sControlValue;
                    lrsltResult = lcBillingCycle.LoadByKey();

                    if (lrsltResult.IsSuccess)
                    {
                        if (lrsltResult.IsNoDataFound)
                        {
                            lrsltResult += ShowErrorMessage(m_iInvalidBillingCycle, "InvalidBillingCyle");
                        }
                    }
                    else
                    {
                        lrsltResult += new Result(this,
                                                  ResultCodesApplet.FAILEDLoad,
                                                  ResultSeverity.Error,
                                                  "BillingCyle LOAD FAILED in ValidateBillingCycle.");
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "BillingCycle is NULL in ValidateBillingCycle.");
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Follows the same pattern for the account class code. Blank input passes, and an unknown
        /// code becomes the InvalidAccountClass warning.
        /// </summary>
        private Result ValidateAccountClass(string p_sControlValue)
        {
            Result lrsltResult = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IClass lClassCode = NewComponent(m_ACCOUNTCLASSMoniker, CurrentUser) as IClass;

                if (lClassCode != null)
                {
                    lClassCode.Code = p_sControlValue;
                    lrsltResult = lClassCode.LoadByKey();

                    if (lrsltResult.IsSuccess)
                    {
                        if (lrsltResult.IsNoDataFound)
                        {
                            lrsltResult += ShowErrorMessage(m_iInvalidAccountClass, "InvalidAccountClass");
                        }
                    }
                    else
                    {
                        lrsltResult += new Result(this,
                                                  ResultCodesApplet.FAILEDLoad,
                                                  ResultSeverity.Error,
                                                  "AccountClass LOAD FAILED in ValidateAccountClass.");
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "AccountClass is NULL in ValidateAccountClass.");
                }
            }
            return lrsltResult;
        }

        /// <summary>
        /// Follows the same pattern for the billing status code. Blank input passes, and an unknown
        /// code becomes the InvalidBillingStatus warning.
        /// </summary>
        private Result ValidateBillingStatus(string p_sControlValue)
        {
            Result lrsltResult = Result.Success;

            if (p_sControlValue.Trim() != NullDefault.StringDefault)
            {
                IBillingStatus lBillingStatus = NewComponent(m_BILLINGSTATUSMoniker, CurrentUser) as IBillingStatus;

                if (lBillingStatus != null)
                {
                    lBillingStatus.Code = p_sControlValue;
                    lrsltResult = lBillingStatus.LoadByKey();

                    if (lrsltResult.IsSuccess)
                    {
                        if (lrsltResult.IsNoDataFound)
                        {
                            lrsltResult += ShowErrorMessage(m_iInvalidBillingStatus, "InvalidBillingStatus");
                        }
                    }
                    else
                    {
                        lrsltResult += new Result(this,
                                                  ResultCodesApplet.FAILEDLoad,
                                                  ResultSeverity.Error,
                                                  "BillingStatus LOAD FAILED in ValidateBillingStatus.");
                    }
                }
                else
                {
                    lrsltResult += new Result(this,
                                              ResultCodesApplet.NULLComponent,
                                              ResultSeverity.Error,
                                              "BillingStatus is NULL in ValidateBillingStatus.");
                }
            }

            return lrsltResult;
        }

        /// <summary>
        /// Resets the criteria fields for a CDR run to the values the rest of the applet treats as
        /// unset. That is "****" for text, 1 for the route key, and NullDefault for the billing
        /// dates and the pre-selected flag. Bill date, due date, commit interval and the post and
        /// output flags are left alone.
        /// </summary>
        private void ClearBillRunConfigCriteriaValues()
        {
            m_BillRunTaskCondition.BillingStatus = "****";
            m_BillRunTaskCondition.AccountArea = "****";
            m_BillRunTaskCondition.AccountClass = "****";
            m_BillRunTaskCondition.MeterReadingRoute = 1;
            m_BillRunTaskCondition.BillingCycle = "****";
            m_BillRunTaskCondition.BillingFromDate = NullDefault.DateTimeDefault;
            m_BillRunTaskCondition.BillingToDate = NullDefault.DateTimeDefault;
            m_BillRunTaskCondition.PreSelectedAccounts = NullDefault.BoolDefault;
        }

        /// <summary>
        /// Empties the same criteria controls on the page, so the hidden boxes hold no values. It
        /// stops at the first failed set.
        /// </summary>
        private Result ClearBillRunCriteriaControlValues()
        {
            Result lrsltResult = Result.Success;

            lrsltResult = SetControlValueContaining(m_BILLINGFROMDATEEditBox, NullDefault.DateTimeDefault);
            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_BILLINGTODATEEditBox, NullDefault.DateTimeDefault);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_BILLINGSTATUSEditBox, NullDefault.StringDefault);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_ACCOUNTCLASSEditBox, NullDefault.StringDefault);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_ADDRESSROUTEEditBox, NullDefault.StringDefault);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_CYCLEEditBox, NullDefault.StringDefault);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_ACCOUNTAREAEditBox, NullDefault.StringDefault);
            }

            if (lrsltResult.IsSuccess)
            {
                lrsltResult += SetControlValueContaining(m_PRESELECTEDCheckBox, NullDefault.BoolDefault);
            }

            return lrsltResult;
        }

        /// <summary>
        /// Converter.CastToInt turns the control value into an int. A missing control yields
        /// NullDefault.IntDefault.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref int p_iControlValue)
        {
            Result lrsltResult = Result.Success;

            int liControlValue = NullDefault.IntDefault;
            object lControl = GetControlValue(GetDecoratedName(p_sControlID));
            if (lControl != null)
            {
                liControlValue = Converter.CastToInt(lControl);
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NOTFOUNDControl,
                                          ResultSeverity.Error,
                                          "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_iControlValue = liControlValue;

            return lrsltResult;
        }

        /// <summary>
        /// Uses System.Convert.ToDateTime, which throws FormatException on text it cannot parse
        /// rather than returning an error Result.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref DateTime p_dtControlValue)
        {
            Result lrsltResult = Result.Success;

            DateTime lctlControlValue = NullDefault.DateTimeDefault;
            object lControl = GetControlValue(GetDecoratedName(p_sControlID));
            if (lControl != null)
            {
                lctlControlValue = Convert.ToDateTime(lControl);
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NOTFOUNDControl,
                                          ResultSeverity.Error,
                                          "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_dtControlValue = lctlControlValue;

            return lrsltResult;
        }

        /// <summary>
        /// The value is converted to text first and then to a bool with Converter.StringToBoolean.
        /// </summary>
        private Result GetFormControlValue(string p_sControlID, ref bool p_bControlValue)
        {
            Result lrsltResult = Result.Success;

            bool lbControlValue = NullDefault.BoolDefault;
            object lControl = GetControlValue(GetDecoratedName(p_sControlID));
            if (lControl != null)
            {
                lbControlValue = Converter.StringToBoolean(Converter.CastToString(lControl));
            }
            else
            {
                lrsltResult += new Result(this,
                                          ResultCodesApplet.NOTFOUNDControl,
                                          ResultSeverity.Error,
                                          "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
            }

            p_bControlValue = lbControlValue;

            return lrsltResult;
        }

        #endregion Private Methods

        #region ResultCodesApplet

        /// <summary>
        /// Result codes the applet passes when it builds error Results itself. They are static
        /// fields on a nested struct, separate from the warning codes 100 to 600.
        /// </summary>
        public struct ResultCodesApplet
        {
            public static long NULLComponent = 0;
            public static long NOTFOUNDControl = 1;
            public static long FAILEDLoad = 2;
        }

        #endregion ResultCodesApplet
    }
}
