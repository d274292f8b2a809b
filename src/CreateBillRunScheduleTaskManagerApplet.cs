/*
 * Lets a user configure a bill run task: the entered criteria live in a BillRunTaskCondition held
 * in state, linked to a BillRunSchedule component kept in CompList. SetDefaultValues creates both,
 * TaskConfig converts the state condition to and from XML, and InitialLoad fills the run type list
 * before SetControlValues copies the condition into the controls. Click and popup handlers queue
 * page commands and patch the bill type key in state. OnValidate and GetCondition go through
 * GetControlValues, which reads and checks every control and, when saving is allowed, adds or
 * updates the schedule and stores the condition again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.AccessControl;
using Welririx.MeterManagement.Water;

namespace Welririx.Billing
{
	/// <summary>
	/// Besides the form handlers, the members used from outside the form are TaskConfig,
	/// TaskConfigPageName, the InitViewEx overloads, the keyed OnValidate and GetCondition. Almost
	/// every method shares one piece of state, the condition under the "BillRunTaskCondition" key.
	/// Methods that change it read it with GetBillRunStateValue, edit m_BillRunConfig and write it
	/// back with SaveStateValue, so the stored value, not the field, is what a later call sees.
	/// </summary>
	public class CreateBillRunScheduleTaskManagerApplet:ContainedVisualApplet, ICalendarBasedTaskApplet, ITaskApplet {

		#region Constructors

			/// <summary>
			/// Does no work; the condition object comes from the field initializer, and it is
			/// filled later by SetDefaultValues or by the TaskConfig setter.
			/// </summary>
			public CreateBillRunScheduleTaskManagerApplet()
			{ }

		#endregion Constructors


		#region Private and Protected Declarations

            // === Applet Monikers ===
            const string m_BILLTYPEPOPUPAPPLETMoniker = "Welririx.Billing.TransactionLookupBillTypePopupApplet";
            /// <summary>
            /// Both monikers go to CallChildApplet: the bill type popup from OnClickBillTypePopup
            /// and the route popup from OnClickRoutePopup. Each popup reports back through
            /// OnBillTypePopupClose or OnRoutePopupClose with a GridState as its first argument.
            /// </summary>
            const string m_ROUTEPOPUPAPPLETMoniker = "Welririx.Billing.BillRunRoutePopupApplet";

            // === Component Monikers ===
            const string m_ACCOUNTAREAMoniker = "Welririx.Billing.Area";
            /// <summary>
            /// The lookup monikers are passed to NewComponent with CurrentUser. Each creates one
            /// component that loads a single row, either to check a code typed by the user (the
            /// Validate methods) or to turn a stored key back into display text (GetBillType,
            /// GetRouteId).
            /// </summary>
            const string m_ACCOUNTCLASSMoniker = "Welririx.Billing.Class";
            const string m_ADDRESSROUTEMoniker = "Welririx.MeterManagement.Water.Route";
            const string m_BILLINGCYCLEMoniker = "Welririx.Billing.Cycle";
            const string m_BILLINGSTATUSMoniker = "Welririx.Billing.BillingStatus";
            const string m_BILLTYPEMoniker = "Welririx.Billing.BillType";
            /// <summary>
            /// Created once in SetDefaultValues and kept in CompList under the ID
            /// m_BILLRUNSCHEDULE. GetControlValues and SetPreviewPriorToRun fetch it from there
            /// again by that ID.
            /// </summary>
            const string m_BILLRUNSCHEDULEMoniker = "Welririx.Billing.BillRunSchedule";

            // === XML Node Names ===
            const string m_BILLRUNTASKXMLNode = "CreateBillRunInputs";

            // === State Variables ===
            const string m_SVBILLRUNTASKCONDITION = "BillRunTaskCondition";
            /// <summary>
            /// The two flag keys are unboxed with a direct (bool) cast in InitialLoad,
            /// GetControlValues and ShowBillRunCriteriaControls, so a missing or non-boolean value
            /// throws there. CleanUpStateSettings clears all three keys.
            /// </summary>
            const string m_SVSHOWDATEFIELDS = "ShowDateFields";
            const string m_SVREQUIREDATEFIELDS = "RequireDateFields";
            /// <summary>
            /// This is a CompList ID, not a state key: it names the BillRunSchedule component added
            /// in SetDefaultValues.
            /// </summary>
            const string m_BILLRUNSCHEDULE = "BillRunSchedule";

            // === MainApplet Constants ===
            const string m_ADDRESSROUTEEditBox = "ebAddressRoute";
            /// <summary>
            /// These control IDs are stored bare. GetDecoratedName is applied before they go into
            /// GetControlValue and page commands. FindControl and the ...Containing helpers take
            /// them as they stand.
            /// </summary>
            const string m_BILLINGTODATEEditBox = "ebBillingToDate";
            const string m_BILLINGFROMDATEEditBox = "ebBillingFromDate";
            const string m_OUTPUTBILLSCheckBox = "cbOutputBills";
            const string m_POSTBILLSCheckBox = "cbPostBills";
            const string m_PRESELECTEDACCOUNTSCheckBox = "cbPreSelected";
            const string m_BILLDATEEditBox = "ebBillDate";
            const string m_DUEDATEEditBox = "ebDueDate";
            const string m_BILLINGSTATUSEditBox = "ebBillingStatus";
            const string m_ACCOUNTCLASSEditBox = "ebAccountClass";
            const string m_ACCOUNTAREAEditBox = "ebAccountArea";
            const string m_CYCLEEditBox = "ebCycle";
            const string m_BILLTYPEEditBox = "ebBillType";
            const string m_RUNTYPEDropDown = "ddRunType";
            const string m_COMMITINTERVALEditBox = "ebCommitInterval";
            /// <summary>
            /// PageUrl joins this name to PagePath, while TaskConfigPageName returns the bare name.
            /// </summary>
            const string m_BILLRUNTASKCONDITIONAscx = "CreateBillRunScheduleTaskManager.ascx";

            // === Private Declarations ===
            private BillRunTaskCondition m_BillRunConfig = new BillRunTaskCondition();
            /// <summary>
            /// m_BillRunConfig is a working copy that most methods reassign from state before use.
            /// A failed state lookup sets it to null through the out parameter. _showPreviewToRun
            /// is set to true only by the four-argument InitViewEx. SetPreviewPriorToRun reads it
            /// to choose between loading the saved schedule and hiding the preview controls.
            /// </summary>
            private bool _showPreviewToRun;

            // === Error Codes ===
            private struct AppletResultCodes
            {
                /// <summary>
                /// These codes go into new Result(this, ...) for internal failures: a component or
                /// state value that came back null, a control that was not found, a failed load, or
                /// missing account selection criteria.
                /// </summary>
                public const long NULLComponent = 0;
                public const long NOTFOUNDControl = 1;
                public const long FAILEDLoad = 2;
                public const long FAILAccountSelection = 3;
            }

            /// <summary>
            /// Codes for user errors. Each is paired with a localized message ID in
            /// ShowErrorMessage: the due date check in GetControlValues and the four lookup
            /// validators.
            /// </summary>
            public int m_iInvalidBillingStatus = 100;
            public int m_iInvalidBillingCycle = 200;
            public int m_iInvalidAccountArea = 300;
            public int m_iInvalidAccountClass = 400;
            public int m_iInvalidAddressRoute = 500;
            public int m_iInvalidDueDate = 600;

			#region Applet Events

			#endregion Applet Events

		#endregion Private and Protected Declarations


		#region Protected Methods


			// === (CleanUpStateSettings) ===
            // Cleans up any settings cached in state.
            protected override void CleanUpStateSettings()
            {
                // The base cleanup runs first; then the condition and both date flags are removed.
                // The BillRunSchedule component in CompList is not touched here.
                base.CleanUpStateSettings();
                this.ClearStateValue(m_SVBILLRUNTASKCONDITION);
                this.ClearStateValue(m_SVSHOWDATEFIELDS);
                this.ClearStateValue(m_SVREQUIREDATEFIELDS);
            } //CleanUpStateSettings


			// === (InitialLoad) ===
			protected override Result InitialLoad()
			{
				// PopulateRunType must succeed before SetControlValues runs, because
				// SetControlValues reads the run type back from the dropdown and parses it with
				// Enum.Parse.
				Result objResult = Result.Success;

                //Populate the Run Type dropdown
				objResult += PopulateRunType();

				if (objResult.IsSuccess)
				{
					//Populate form with state/globalized configuration
					objResult += SetControlValues();
				}

                // The date flags are applied even if populating failed. The four date boxes are
                // shown only when ShowDateFields is true and made required only when
                // RequireDateFields is true. A box that FindControl cannot find is skipped
                // silently.
                bool bShowDates = (bool)this.GetStateValue(m_SVSHOWDATEFIELDS);
                bool bRequireDates = (bool)this.GetStateValue(m_SVREQUIREDATEFIELDS);

                // The same Visible/Required pair is applied to the bill date, due date, billing
                // from date and billing to date boxes in turn. Later ShowBillRunCriteriaControls
                // calls change only the from/to boxes, and only when the matching flag is set.
                EditBox objBillDate = this.FindControl(m_BILLDATEEditBox) as EditBox;
                if (objBillDate != null)
                {
                    objBillDate.Visible = bShowDates;
                    objBillDate.Required = bRequireDates;
                }

                EditBox objDueDate = this.FindControl(m_DUEDATEEditBox) as EditBox;
                if (objDueDate != null)
                {
                    objDueDate.Visible = bShowDates;
                    objDueDate.Required = bRequireDates;
                }

                EditBox objBillingFromDate = this.FindControl(m_BILLINGFROMDATEEditBox) as EditBox;
                if (objBillingFromDate != null)
                {
                    objBillingFromDate.Visible = bShowDates;
                    objBillingFromDate.Required = bRequireDates;
                }

                EditBox objBillingToDate = this.FindControl(m_BILLINGTODATEEditBox) as EditBox;
                if (objBillingToDate != null)
                {
                    objBillingToDate.Visible = bShowDates;
                    objBillingToDate.Required = bRequireDates;
                }

                return objResult;
			} //InitialLoad


		#endregion


		#region Internal Methods

			/// <summary>
			/// Builds the address of the form page from the base PagePath plus "/" and the ascx
			/// name.
			/// </summary>
			protected override string PageUrl
			{
				get
				{
					// Get the page path and the virtual path.
					return base.PagePath + "/" + m_BILLRUNTASKCONDITIONAscx;
				} //get
			}

		#endregion Internal Methods


		#region Public Methods

		    /// <summary>
		    /// The getter serializes the condition currently in state. If the state lookup fails,
		    /// or the stored value is null, an empty string is returned. The getter also reassigns
		    /// m_BillRunConfig, to null when the lookup fails.
		    /// </summary>
		    public  string TaskConfig
		    {
		        get
		        {
                    XmlSerializer taskSerializer = new XmlSerializer(typeof(BillRunTaskCondition));
                    StringBuilder taskXml = new StringBuilder();
					StringWriter sw = new StringWriter(taskXml);
					Result objResult = Result.Success;
					// The out argument overwrites the field itself, so reading TaskConfig replaces
					// the working copy with the state value.
					objResult = this.GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out m_BillRunConfig);
					if (objResult.IsSuccess && m_BillRunConfig != null)
					{
						taskSerializer.Serialize(sw, m_BillRunConfig);
					}
			        return taskXml.ToString();
				}
			    set
			    {
			        // A non-empty value is deserialized into a new condition that replaces the
			        // field. The result, or the unchanged field, is then saved under the condition
			        // key.
			        XmlSerializer taskSerializer = new XmlSerializer(typeof(BillRunTaskCondition));
			        StringReader sr = null;
                    // An empty value leaves m_BillRunConfig as it stands, and that object is still
                    // written to state below. An empty config therefore keeps whatever condition
                    // this instance already held: the initial values SetDefaultValues gave it.
                    if(value.Length > 0)
                    {
                        sr = new StringReader(value);
                        XmlReaderSettings readerSettings = new XmlReaderSettings();
                        // With DTD processing prohibited, XML that contains a DOCTYPE throws
                        // during Deserialize. With a null resolver, no external entity or schema
                        // is fetched while reading.
                        readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                        readerSettings.XmlResolver = null;
                        using (XmlReader xmlReader = XmlReader.Create(sr, readerSettings))
                        {
                            m_BillRunConfig = (BillRunTaskCondition)taskSerializer.Deserialize(xmlReader);
                        }
			        }

			        // This runs for both empty and non-empty input, so after any set the state
			        // holds a condition object unless the field was already null.
			        this.SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunConfig);
			    }
			}

            /// <summary>
            /// Returns the ascx file name without the page path that PageUrl adds.
            /// </summary>
            public string TaskConfigPageName
            {
                get
                {
                    return m_BILLRUNTASKCONDITIONAscx;
                }
            }

			// === (SetDefaultValues) ===
            protected override Result SetDefaultValues()
            {
                // The base defaults run first; the schedule component is created only if they
                // succeed. Once the component is in CompList, SetBillRunTaskConditionInitialValues
                // resets every condition field, pulls the commit interval from server
                // configuration and saves the condition to state.
                Result objResult = Result.Success;

                // BASE ENABLING
                objResult += base.SetDefaultValues();

                if (objResult.IsSuccess)
                {
                    // NewComponent may give back an object that is not an IBillRunSchedule; the
                    // as-cast turns that into null, which is reported as a NULLComponent error.
                    IBillRunSchedule objBillRunSchedule = ServerApplication.NewComponent(m_BILLRUNSCHEDULEMoniker, CurrentUser)
                        as IBillRunSchedule;
                    if (objBillRunSchedule != null)
                    {
                        // Add the new component object into the ComponentList
                        base.CompList.Add(objBillRunSchedule, m_BILLRUNSCHEDULE);
                        // A new task starts from the initial condition, its commit interval from the settings.
                        objResult += SetBillRunTaskConditionInitialValues();
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                            "Null component Billrunschedule in SetDefaultValues().");
                    }
                }

                return objResult;
            } //SetDefaultValues


            /// <summary>
            /// The three-argument form supplies 1 as the task key and otherwise behaves like the
            /// four-argument form.
            /// </summary>
            public Result InitViewEx(object p_Key, string p_Id, string p_sConfig)
            {
                return InitViewEx(p_Key, p_Id, p_sConfig, 1);
            }
            /// <summary>
            /// Setting _showPreviewToRun here is what lets SetPreviewPriorToRun load the saved
            /// schedule instead of hiding the preview controls. The call then goes to the
            /// seven-argument InitViewEx with null and two true flags.
            /// </summary>
            public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey)
			{
                _showPreviewToRun = true;
				return InitViewEx(p_Key, p_Id, p_sConfig, taskKey, null, true, true);
			}


			// === (Validate) ===
            public override Result OnValidate()
            {
                // Validates the form without a schedule key: GetControlValues is called with
                // NullDefault.IntDefault and saving allowed. On a schedule that is not yet loaded,
                // the Add therefore uses that default as the schedule key.
                Result objResult = Result.Success;

                // If ValidatePageControls returns false, nothing else runs and the method returns
                // the initial Result.Success.
                if (ValidatePageControls())
                {
                    bool bHasSelectionCriterea = false;

                    // Verify that account selection critereas have been provided if run type is not generation.
                    objResult += IsAccountSelectionCritereaProvided(ref bHasSelectionCriterea);
                    
                    String sRunType = NullDefault.StringDefault;
                    objResult += GetFormControlValue(m_RUNTYPEDropDown, ref sRunType);

                    BillRunType bill_run_type = BillRunType.None;
                    if (objResult.IsSuccess)
                    {
                        // The run type text must match a BillRunType name exactly, since
                        // Enum.Parse throws on unknown text. It is parsed only if both control
                        // reads succeeded.
                        bill_run_type = (BillRunType)Enum.Parse(typeof(BillRunType), sRunType);
                    }

                    // Every run type except Generation needs at least one account selection
                    // criterion: cycle, route, area, class, billing status, or a checked
                    // pre-selected accounts box. Missing criteria produce a UserError with the
                    // localized "MISSINGAccountCriterea" text.
                    if (objResult.IsSuccess && bill_run_type != BillRunType.Generation && !bHasSelectionCriterea)
                    {
                        objResult += new Result(this, AppletResultCodes.FAILAccountSelection, ResultSeverity.UserError,
                        this.LoadLocalString("MISSINGAccountCriterea"));
                    }

                    if (objResult.IsSuccess)
                    {
                        // This assignment replaces the accumulated result rather than adding to
                        // it. It is reached only when everything before has succeeded, so no
                        // earlier error is dropped.
                        objResult = GetControlValues(NullDefault.IntDefault, true);
                    }
                }

                return objResult;
            } //OnValidate
            /// <summary>
            /// Same checks as the parameterless OnValidate, but the first argument is taken as the
            /// schedule key and passed to GetControlValues, so a new schedule is added under that
            /// key.
            /// </summary>
            public Result OnValidate(params object[] p_objScheduleKey)
            {
                Result objResult = Result.Success;

                if (ValidatePageControls())
                {
                    int iScheduleKey = NullDefault.IntDefault;

                    if (p_objScheduleKey != null)
                    {
                        // Only the first argument is read. A null array leaves the key at
                        // NullDefault.IntDefault, which fails the check below.
                        iScheduleKey = Converter.CastToInt(p_objScheduleKey[0]);
                    }

                    // A key that is not greater than NullDefault.IntDefault skips validation and
                    // saving and returns a FAILEDLoad error.
                    if (iScheduleKey > NullDefault.IntDefault)
                    {
                        bool bHasSelectionCriterea = false;

                        // Verify that account selection critereas have been provided if run type is not generation.
                        objResult += IsAccountSelectionCritereaProvided(ref bHasSelectionCriterea);

                        String sRunType = NullDefault.StringDefault;
                        objResult += GetFormControlValue(m_RUNTYPEDropDown, ref sRunType);

                        BillRunType bill_run_type = BillRunType.None;
                        if (objResult.IsSuccess)
                        {
                            bill_run_type = (BillRunType)Enum.Parse(typeof(BillRunType), sRunType);
                        }

                        if (objResult.IsSuccess && bill_run_type != BillRunType.Generation && !bHasSelectionCriterea)
                        {
                            objResult += new Result(this, AppletResultCodes.FAILAccountSelection, ResultSeverity.UserError,
                                this.LoadLocalString("MISSINGAccountCriterea"));
                        }

                        if (objResult.IsSuccess)
                        {
                            objResult = GetControlValues(iScheduleKey, true);
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error,
                        "Schedule Key not received from BatchManagerApplet in OnValidate( params object[] p_objScheduleKey ).");
                    }
                }

                return objResult;
            } //OnValidate


		#endregion Public Methods


		#region Public Event Handlers

            //OnBillTypePopupClose [CallChildApplet]
            public Result OnBillTypePopupClose(params object[] p_arrBillType)
            {
                // Handles the bill type popup's return. The first argument must be a GridState,
                // and only its first selected row is used. That row's text goes into the bill type
                // box. Its billing family decides whether the criteria controls are shown, and its
                // key is written into the state condition.
                Result objResult = Result.Success;

                if (p_arrBillType != null && p_arrBillType.Length > 0)
                {
                    GridState objBillTypeGridState = p_arrBillType[0] as GridState;

                    if (objBillTypeGridState != null)
                    {
                        // If no row is selected, the form and state are left unchanged, but
                        // PerformToWindow is still set below.
                        if (objBillTypeGridState.SelectedRows.Count > 0)
                        {
                            // Set the Bill Type Text box value.
                            objResult = SetControlValueContaining(m_BILLTYPEEditBox, 
                                objBillTypeGridState.SelectedRows[0].Cells["BillType.BillType"].Value);

                            if (objResult.IsSuccess)
                            {
                                // A "CDR" billing family makes the bill type optional and hides
                                // the criteria controls, as a Generation run does in
                                // OnClickRunType. Any other family makes it required and shows
                                // them.
                                if (objBillTypeGridState.SelectedRows[0].Cells["BillType.BillingFamily"].Value.ToString() == "CDR")
                                {
                                    objResult += Page.AddCommand(new CmdSetControlAttribute(
                                        GetDecoratedName(m_BILLTYPEEditBox), "Required", false));
                                    objResult += ShowBillRunCriteriaControls(false);
                                }
                                else
                                {
                                    objResult += Page.AddCommand(new CmdSetControlAttribute(
                                        GetDecoratedName(m_BILLTYPEEditBox), "Required", true));
                                    objResult += ShowBillRunCriteriaControls(true);
                                }

                                // Get the Task Condition State Variable
                                objResult += this.GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out m_BillRunConfig);

                                if (objResult.IsSuccess)
                                {
                                    // The state condition stores the numeric BillTypeKey, not the
                                    // text in the box. SetControlValues later turns that key back
                                    // into text through GetBillType.
                                    m_BillRunConfig.BillType = Converter.CastToInt(
                                        objBillTypeGridState.SelectedRows[0].Cells["BillType.BillTypeKey"].Value);
                                    this.SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunConfig);
                                }

                                objResult += Page.AddCommand(new CmdSetFocus(GetDecoratedName(m_BILLTYPEEditBox)));
                            }
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                            "GridState NOT FOUND in OnBillTypePopupClose.");
                    }
                }

                // Everything in this method is client side, so we don't need to get back to server.
                base.PerformToWindow = true;

                return objResult;
            } //OnBillTypePopupClose

            //OnClickBillTypePopup [OnClick]
            public Result OnClickBillTypePopup()
            {
                // Reads the typed bill type and the run type and opens the bill type popup. An
                // Interim run type passes the run type as an extra argument; other run types pass
                // only the typed text.
                Result objResult = Result.Success;

                // A bill type can either be selected by typing in a value or by selecting one from the popup.
                // All other control values are supplied for performance reasons in case they need
                // to be used later by BillTypePopupApplet.
                String sBillType = NullDefault.StringDefault;
                // This assignment starts the result from the first read; the run type read is then
                // added, so both must succeed before the popup opens.
                objResult = GetFormControlValue(m_BILLTYPEEditBox, ref sBillType);
                String sRunType = NullDefault.StringDefault;
                objResult += GetFormControlValue(m_RUNTYPEDropDown, ref sRunType);

                if (objResult.IsSuccess)
                {
                    // Enum.Parse throws if the dropdown text is not a BillRunType name.
                    BillRunType bill_run_type = (BillRunType)Enum.Parse(typeof(BillRunType), sRunType);

                    if (bill_run_type == BillRunType.Interim)
                    {
                        objResult += CallChildApplet(m_BILLTYPEPOPUPAPPLETMoniker, new EventDelegate(
                            OnBillTypePopupClose), sBillType, sRunType);
                    }
                    else
                    {
                        objResult += CallChildApplet(m_BILLTYPEPOPUPAPPLETMoniker, new EventDelegate(
                            OnBillTypePopupClose), sBillType);
                    }
                }

                return objResult;
            } //OnClickBillTypePopup

            //OnClickRoutePopup [OnClick]
            public Result OnClickRoutePopup()
            {
                // Opens the route popup with the route box's current text. If
                // GetControlValueContaining returns null, no popup opens and a NOTFOUNDControl
                // error is returned.
                Result objResult = Result.Success;

                object objRouteID = GetControlValueContaining(m_ADDRESSROUTEEditBox);
                if (objRouteID != null)
                {
                    objResult = CallChildApplet(m_ROUTEPOPUPAPPLETMoniker, new EventDelegate(OnRoutePopupClose), 
                        Converter.CastToString(objRouteID));
                }
                else
                {
                    objResult = new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, 
                        "Control ebAddressRoute NOT FOUND in OnClickRoutePopup.");
                }

                return objResult;
            } //OnClickRoutePopup

            //OnClickRunType [OnClick]
            public Result OnClickRunType(params object[] p_Items)
            {
                // Called when the run type changes. Generation makes the bill type optional and
                // hides the criteria controls. Any other type makes the bill type required and
                // shows them, and then Interim or Utility adjusts the pre-selected accounts box.
                // PerformToWindow is set only if the dropdown was read.
                Result objResult = Result.Success;
                String sRunType = NullDefault.StringDefault;

                objResult = GetFormControlValue(m_RUNTYPEDropDown, ref sRunType);

                if (objResult.IsSuccess)
                {
                    if ((BillRunType)Enum.Parse(typeof(BillRunType), sRunType) == BillRunType.Generation)
                    {
                        objResult += Page.AddCommand(new CmdSetControlAttribute(
                            GetDecoratedName(m_BILLTYPEEditBox), "Required", false));

                        if (objResult.IsSuccess)
                        {
                            objResult += ShowBillRunCriteriaControls(false);
                        }                
                    }
                    else
                    {
                        objResult += Page.AddCommand(new CmdSetControlAttribute(
                            GetDecoratedName(m_BILLTYPEEditBox), "Required", true));

                        if (objResult.IsSuccess)
                        {
                            objResult += ShowBillRunCriteriaControls(true);
                        }

                        // These tests compare the raw dropdown text exactly, whereas the branch
                        // above goes through Enum.Parse. A run type other than Generation, Interim
                        // or Utility changes only the required flag and the criteria visibility.
                        if (sRunType.Equals("Interim"))
                        {
                            // Interim fills the bill type with the first interim bill type, then
                            // checks the pre-selected accounts box and locks it.
                            objResult += AssignFirstInterimBillType();
                            
                            // Disable Used Pre-selected Accounts
                            objResult += SetControlValueContaining(m_PRESELECTEDACCOUNTSCheckBox, true);
                            objResult += SetControlAttributeContaining(m_PRESELECTEDACCOUNTSCheckBox, "enabled", false);
                        }
                        else if (sRunType.Equals("Utility"))
                        {
                            // Utility unchecks the pre-selected accounts box and unlocks it,
                            // undoing an earlier switch to Interim.
                            objResult += SetControlValueContaining(m_PRESELECTEDACCOUNTSCheckBox, false);
                            objResult += SetControlAttributeContaining(m_PRESELECTEDACCOUNTSCheckBox, "enabled", true);
                        }
                    }
                    base.PerformToWindow = true;
                }

                return objResult;
            } //OnClickRunType

            //OnRoutePopupClose [CallChildApplet]
            public Result OnRoutePopupClose(params object[] p_arrAddressRoute)
            {
                // Handles the route popup's return by copying the RouteId of the first selected
                // row into the route box and focusing it. State is not changed here; the route key
                // is looked up later by ValidateAddressRoute during GetControlValues.
                Result objResult = Result.Success;

                if (p_arrAddressRoute != null && p_arrAddressRoute.Length > 0)
                {
                    GridState objRouteGridState = p_arrAddressRoute[0] as GridState;

                    if (objRouteGridState != null)
                    {
                        if (objRouteGridState.SelectedRows.Count > 0)
                        {
                            // Set the address route Text box value.
                            objResult = this.SetControlValueContaining(m_ADDRESSROUTEEditBox, 
                                objRouteGridState.SelectedRows[0].Cells["Route.RouteId"].Value);
                            if (objResult.IsSuccess)
                            {
                                objResult += Page.AddCommand(new CmdSetFocus(GetDecoratedName(m_ADDRESSROUTEEditBox)));
                            }
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                            "GridState NOT FOUND in OnRoutePopupClose.");
                    }
                }

                return objResult;
            } //OnRoutePopupClose

		#endregion Public Event Handlers


		#region Private Methods

            // Clears values in current m_BillRunConfig
            private void ClearBillRunConfigCriteriaValues()
            {
                // Resets only the account criteria. Strings get "****", the route gets 1 and the
                // dates get the DateTime default. SetControlValues skips each of these when
                // refilling the form. A route key of 1 gives no RouteId, because GetRouteId looks
                // up only keys above 1.
                m_BillRunConfig.BillingStatus = "****";
                m_BillRunConfig.AccountArea = "****";
                m_BillRunConfig.AccountClass = "****";
                m_BillRunConfig.MeterReadingRoute = 1;
                m_BillRunConfig.BillingCycle = "****";
                m_BillRunConfig.BillingFromDate = NullDefault.DateTimeDefault;
                m_BillRunConfig.BillingToDate = NullDefault.DateTimeDefault;
            } //ClearBillRunConfigCriteriaValues

            // Clears values in Bill Run Criteria controls
            private Result ClearBillRunCriteriaControlValues()
            {
                // Blanks the criteria boxes in this order: from date, to date, status, class,
                // route, cycle, area. Each step runs only if the ones before it succeeded, so one
                // failure leaves the remaining boxes as they were.
                Result objResult = Result.Success;

                objResult = SetControlValueContaining(m_BILLINGFROMDATEEditBox, NullDefault.DateTimeDefault);

                if (objResult.IsSuccess)
                {
                    objResult += SetControlValueContaining(m_BILLINGTODATEEditBox, NullDefault.DateTimeDefault);
                }

                if (objResult.IsSuccess)
                {
                    objResult += SetControlValueContaining(m_BILLINGSTATUSEditBox, NullDefault.StringDefault);
                }

                if (objResult.IsSuccess)
                {
                    objResult += SetControlValueContaining(m_ACCOUNTCLASSEditBox, NullDefault.StringDefault);
                }

                if (objResult.IsSuccess)
                {
                    objResult += SetControlValueContaining(m_ADDRESSROUTEEditBox, NullDefault.StringDefault);
                }

                if (objResult.IsSuccess)
                {
                    objResult += SetControlValueContaining(m_CYCLEEditBox, NullDefault.StringDefault);
                }

                if (objResult.IsSuccess)
                {
                    objResult += SetControlValueContaining(m_ACCOUNTAREAEditBox, NullDefault.StringDefault);
                }

                return objResult;
            } //ClearBillRunCriteriaControlValues

            // Determine if account controls have been entered.
            private Result CheckAccountInputControlValues(out bool p_bAccountInputsEntered)
            {
                // Stops at the first box whose trimmed text differs from
                // NullDefault.StringDefault. It checks, in order, cycle, route, area, class and
                // billing status. Unlike IsAccountSelectionCritereaProvided, it does not count the
                // pre-selected accounts box.
                Result objResult = Result.Success;
                bool bAccountInputsEntered = false;

                // Check to see that at least 1 account control has been entered.
                string sControlValue = NullDefault.StringDefault;
                objResult = GetFormControlValue(m_CYCLEEditBox, ref sControlValue);
                // Trimming first means text made only of spaces counts as not entered whenever
                // NullDefault.StringDefault is itself blank.
                if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                {
                    // Account input control has been entered.
                    bAccountInputsEntered = true;
                }

                if (objResult.IsSuccess && !bAccountInputsEntered)
                {
                    objResult += GetFormControlValue(m_ADDRESSROUTEEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // Account input control has been entered.
                        bAccountInputsEntered = true;
                    }
                }

                if (objResult.IsSuccess && !bAccountInputsEntered)
                {
                    objResult += GetFormControlValue(m_ACCOUNTAREAEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // Account input control has been entered.
                        bAccountInputsEntered = true;
                    }
                }

                if (objResult.IsSuccess && !bAccountInputsEntered)
                {
                    objResult += GetFormControlValue(m_ACCOUNTCLASSEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // Account input control has been entered.
                        bAccountInputsEntered = true;
                    }
                }

                if (objResult.IsSuccess && !bAccountInputsEntered)
                {
                    objResult += GetFormControlValue(m_BILLINGSTATUSEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // Account input control has been entered.
                        bAccountInputsEntered = true;
                    }
                }

                // The out flag is set even after a failed read, and then reflects only the boxes
                // checked before the failure.
                p_bAccountInputsEntered = bAccountInputsEntered;

                return objResult;
            } //CheckAccountInputControlValues

            // Gets info out of the BillRunTaskCondition
            private Result GetBillRunStateValue(string p_sValueType, out BillRunTaskCondition p_objStateValue)
            {
                // The state value is cast straight to BillRunTaskCondition, so a value of another
                // type throws InvalidCastException. A missing value gives a null out argument
                // together with a NULLComponent error, and callers passing out m_BillRunConfig
                // therefore null the field.
                Result objResult = Result.Success;

                BillRunTaskCondition objStateValue = null;

                object objStateValueType = this.GetStateValue(p_sValueType);

                if (objStateValueType != null)
                {
                    objStateValue = (BillRunTaskCondition)objStateValueType;
                }
                else
                {
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                        "StateValue NOT FOUND in GetBillRunStateValue.");
                }

                p_objStateValue = objStateValue;

                return objResult;
            } //GetBillRunStateValue

            // Gets various server settings/details
            private Result SetBillRunTaskServerDetail()
            {
                // Fills CommitInterval from the billing batch manager configuration under the
                // "CreateBillRunInputs" node. An empty hashtable changes nothing and reports no
                // error. A non-empty table without a "CommitNumber" entry is an error, and so is a
                // missing schedule component in CompList.
                Result objResult = Result.Success;

                IBillRunSchedule objBillRunSchedule = base.CompList.GetByID(m_BILLRUNSCHEDULE) as IBillRunSchedule;

                if (objBillRunSchedule != null)
                {
                    Hashtable objConfigHashTable = new Hashtable();
                       
                    // NOTE: THIS IS ASSUMING THE BILLING SERVER.
                    // Whatever server receives this BatchManagerApplet
                    // should be the server containing the Billing
                    // components and all the config file info including
                    // schedules, etc.  IT IS ASSUMED THAT THE SERVER
                    // THAT THIS TASK MANAGER NAVIGATES TO CONTAINS ALL
                    // OF THIS INFORMATION.
                    objResult += objBillRunSchedule.GetBillingBatchManagerConfigInfo(
                        m_BILLRUNTASKXMLNode, ref objConfigHashTable);

                    if (objConfigHashTable.Count > 0)
                    {
                        object objCommitInterval = objConfigHashTable["CommitNumber"];
                        if (objCommitInterval != null)
                        {
                            // Converter.CastToInt turns the configuration value into the interval.
                            // The commit interval box can override this later, because
                            // GetControlValues reads the box.
                            m_BillRunConfig.CommitInterval = Converter.CastToInt(objCommitInterval);
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                                "BillRunInterval is NULL in GetBillRunTaskServerDetail.");
                        }
                    }
                }
                else
                {
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                        "BillRun component is null in GetBillRunTaskServerDetail.");
                }

                return objResult;
            } //SetBillRunTaskServerDetail

            // Gets the bill type from a key
            private Result GetBillType(int p_iBillTypeKey, out String p_sBillType)
            {
                // Looks up a bill type's display text by key. Keys of 1 or less are not looked up
                // and give NullDefault.StringDefault. For example, the initial BillType of 1
                // leaves the bill type box empty in SetControlValues.
                Result objResult = Result.Success;

                String sBillType = NullDefault.StringDefault;

                if (p_iBillTypeKey > 1)
                {
                    IBillType objBillType = base.NewComponent(m_BILLTYPEMoniker, CurrentUser) as IBillType;
                    if (objBillType != null)
                    {
                        objBillType.BillTypeKey = p_iBillTypeKey;
                        objResult += objBillType.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            // A successful load that found no row also leaves the text at
                            // NullDefault.StringDefault without adding an error.
                            if (!objResult.IsNoDataFound)
                            {
                                sBillType = objBillType.BillType;
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error,
                                "BillType LOAD FAILED in GetBillType.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                            "BillType is NULL in GetBillType.");
                    }
                }

                p_sBillType = sBillType;

                return objResult;
            } //GetBillType

            // Returns the BillRunTaskCondition object that defines all of the criteria for the Bill Run.
            public Result GetCondition(int scheduleKey, out object condition)
			{
				// Reads the form into the condition without saving: allowSave is false, so neither
				// the schedule nor the state is written. The field is then reassigned from state,
				// and that object is returned. The state lookup runs even if the form read failed,
				// but the condition is returned only when both succeeded.
				Result objResult = Result.Success;

                condition = null;

                objResult = GetControlValues(scheduleKey, false);
                objResult += GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out this.m_BillRunConfig);

                if (objResult.IsSuccess)
                {
                    condition = this.m_BillRunConfig;
                }
                
                return objResult;
			} //GetCondition

            /// <summary>
            /// Gets the values entered by the user on the form.  If successful, it 
            /// will save the values to the state so they can be repopulated at a later time.
            /// </summary>
            /// <param name="p_iScheduleKey">The schedule that the values are to be related to.</param>
            /// <param name="allowSave">Indicates whether Bill Run Schedule data should be saved to the database.</param>
            private Result GetControlValues(int p_iScheduleKey, bool allowSave)
            {
                // Reads the form into the condition in a fixed order: run type, bill date, due
                // date, commit interval, pre-selected flag, criteria, then post and output flags.
                // Each step runs only while the result is still successful, so the first failure
                // stops the rest. A missing schedule component is reported at once.
                Result objResult = Result.Success;

                IBillRunSchedule objBillRunSchedule = base.CompList.GetByID(m_BILLRUNSCHEDULE) as IBillRunSchedule;

                if (objBillRunSchedule != null)
                {
                    objResult = GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out this.m_BillRunConfig);
                    String sControlValue = NullDefault.StringDefault;
                    bool bControlValue = NullDefault.BoolDefault;
                    int iControlValue = NullDefault.IntDefault;
                    DateTime dtControlValue = NullDefault.DateTimeDefault;

                    if (objResult.IsSuccess && this.m_BillRunConfig != null)
                    {
                        objResult = GetFormControlValue(m_RUNTYPEDropDown, ref sControlValue);

                        if (objResult.IsSuccess)
                        {
                            // A blank run type is stored as "****", which SetControlValues does
                            // not copy back into the dropdown.
                            m_BillRunConfig.RunType = sControlValue.Trim().Equals(NullDefault.StringDefault) ?
                                "****" : sControlValue;

                            // dtControlValue is reused for every date read. GetFormControlValue
                            // resets it to NullDefault.DateTimeDefault when a box is empty, so an
                            // empty date is stored as that default.
                            objResult += GetFormControlValue(m_BILLDATEEditBox, ref dtControlValue);
                        }

                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.BillDate = dtControlValue;

                            objResult += GetFormControlValue(m_DUEDATEEditBox, ref dtControlValue);
                        }

                        if (objResult.IsSuccess)
                        {

                            bool bShowDates = (bool)this.GetStateValue(m_SVSHOWDATEFIELDS);
                            bool bRequireDates = (bool)this.GetStateValue(m_SVREQUIREDATEFIELDS);

                            if (bShowDates)
                            {
                                // The due date is checked only when the date fields are shown, and
                                // then only if it was entered or dates are required. It must come
                                // strictly after the bill date: a due date equal to the bill date
                                // fails with m_iInvalidDueDate, while one a day later passes.
                                if(dtControlValue != NullDefault.DateTimeDefault || bRequireDates)
                                {
                                    if (dtControlValue <= m_BillRunConfig.BillDate)
                                    {
                                        objResult += ShowErrorMessage(m_iInvalidDueDate, "InvalidDueDate");
                                    }
                                }
                            }
                        }

                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.BillDueDate = dtControlValue;

                            // The commit interval now comes from the box, replacing the value
                            // SetBillRunTaskServerDetail set at creation.
                            objResult += GetFormControlValue(m_COMMITINTERVALEditBox, ref iControlValue);
                        }

                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.CommitInterval = iControlValue;

                            objResult += GetFormControlValue(m_PRESELECTEDACCOUNTSCheckBox, ref bControlValue);
                        }

                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.PreSelectedAccounts = bControlValue;

                            // If the run type is generation, clear the config values.
                            // Otherwise set the values according to the form.
                            if ((BillRunType)Enum.Parse(typeof(BillRunType), m_BillRunConfig.RunType) == BillRunType.Generation)
                            {
                                ClearBillRunConfigCriteriaValues();
                                objResult += ClearBillRunCriteriaControlValues();
                            }
                            else // Set bill run critereas from form.
                            {
                                // Each criterion code is checked against its lookup table before
                                // it is stored; an empty entry is stored as "****". The dates are
                                // taken without any check of their own, so a from date later than
                                // the to date is not rejected here.
                                objResult += GetFormControlValue(m_BILLINGFROMDATEEditBox, ref dtControlValue);
                                if (objResult.IsSuccess)
                                {
                                    m_BillRunConfig.BillingFromDate = dtControlValue;
                                    objResult += GetFormControlValue(m_BILLINGTODATEEditBox, ref dtControlValue);
                                }

                                if (objResult.IsSuccess)
                                {
                                    m_BillRunConfig.BillingToDate = dtControlValue;
                                    objResult += GetFormControlValue(m_BILLINGSTATUSEditBox, ref sControlValue);
                                }

                                if (objResult.IsSuccess)
                                {
                                    // Validate that the Billing Status exists in Billing status Table.
                                    objResult += ValidateBillingStatus(sControlValue);
                                    // The validators return success for a blank value, so a blank
                                    // box is accepted and becomes "****".
                                    if (objResult.IsSuccess)
                                    {
                                        m_BillRunConfig.BillingStatus = sControlValue.Trim().Equals(NullDefault.StringDefault) ?
                                            "****" : sControlValue;

                                        objResult += GetFormControlValue(m_ACCOUNTCLASSEditBox, ref sControlValue);
                                    }
                                }

                                if (objResult.IsSuccess)
                                {
                                    // Validate that the Account Class exists in the Account Class Table.
                                    objResult += ValidateAccountClass(sControlValue);
                                    if (objResult.IsSuccess)
                                    {
                                        m_BillRunConfig.AccountClass = sControlValue.Trim().Equals(NullDefault.StringDefault) ?
                                            "****" : sControlValue;

                                        objResult += GetFormControlValue(m_CYCLEEditBox, ref sControlValue);
                                    }
                                }

                                if (objResult.IsSuccess)
                                {
                                    // Validate that the Billing Cycle exists in the Billing Cycle Table.
                                    objResult += ValidateBillingCycle(sControlValue);
                                    if (objResult.IsSuccess)
                                    {
                                        m_BillRunConfig.BillingCycle = sControlValue.Trim().Equals(NullDefault.StringDefault) ?
                                            "****" : sControlValue;

                                        objResult += GetFormControlValue(m_ADDRESSROUTEEditBox, ref sControlValue);
                                    }
                                }

                                if (objResult.IsSuccess)
                                {
                                    // Validate that the Address Route exists in the Address Route Table.
                                    objResult += ValidateAddressRoute(sControlValue, ref iControlValue);
                                    // ValidateAddressRoute turns the typed RouteId into its
                                    // RouteKey. It returns 1 when the box is blank, so
                                    // MeterReadingRoute becomes 1, the same value the clearing and
                                    // initial paths use.
                                    if (objResult.IsSuccess)
                                    {
                                        m_BillRunConfig.MeterReadingRoute = iControlValue;

                                        objResult += GetFormControlValue(m_ACCOUNTAREAEditBox, ref sControlValue);
                                    }
                                }

                                if (objResult.IsSuccess)
                                {
                                    // Validate that the Account Area exists in the Account Area Table.
                                    objResult += ValidateAccountArea(sControlValue);
                                    if (objResult.IsSuccess)
                                    {
                                        m_BillRunConfig.AccountArea = sControlValue.Trim().Equals(NullDefault.StringDefault) ?
                                            "****" : sControlValue;
                                    }
                                }
                            }
                        }

                        if (objResult.IsSuccess)
                        {
                            objResult += GetFormControlValue(m_POSTBILLSCheckBox, ref bControlValue);
                        }

                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.PostBills = bControlValue;
                            objResult += GetFormControlValue(m_OUTPUTBILLSCheckBox, ref bControlValue);
                        }

                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.OutputBills = bControlValue;
                            // The billing server doesn't yet know enough about the provider to 
                            // set this value so this only gets set in C# on the front end.
                            m_BillRunConfig.RunBy = CurrentUser.Employee.EmployeeID.Trim().Equals(NullDefault.StringDefault) ?
                                "****" : CurrentUser.Employee.EmployeeID;

                            // With allowSave, a schedule that is already loaded is updated.
                            // Otherwise it receives the given schedule key and is added. The
                            // schedule's BillRunScheduleKey is then copied into the condition
                            // before it is saved to state, so SetPreviewPriorToRun can load that
                            // schedule later.
                            if (allowSave)
                            {
                                if (objResult.IsSuccess)
                                {
                                    // Save the BillRunSchedule object
                                    if (objBillRunSchedule.IsLoaded)
                                    {
                                        objResult += UpdateBillRunSchedule(objBillRunSchedule);
                                    }
                                    else
                                    {
                                        // Set the schedule value so that the BillRunSchedule object is related.
                                        objBillRunSchedule.ScheduleKey.ScheduleKey = p_iScheduleKey;
                                        // Add runs only for a schedule that is not loaded yet.
                                        // With the parameterless OnValidate, the key set just
                                        // above is NullDefault.IntDefault.
                                        objResult += AddBillRunSchedule(objBillRunSchedule);
                                    }
                                }

                                if (objResult.IsSuccess)
                                {
                                    // Sets the BillRunSchedule key so that applet is related to BillRunSchedule.
                                    m_BillRunConfig.BillRunScheduleKey = objBillRunSchedule.BillRunScheduleKey;
                                    // State is written only on this saving path. With allowSave
                                    // false, the changes stay in m_BillRunConfig alone.
                                    this.SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunConfig);
                                }
                            }
                        }
                    }
                }
                else
                {
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                        "Null component Billrunschedule in GetControlValues().");
                }

                return objResult;
            } //GetControlValues

            /// <summary>
            /// Thin wrapper; the component's Add result is returned combined with Success.
            /// </summary>
            private Result AddBillRunSchedule(IBillRunSchedule p_objBillRunSchedule)
            {
                Result objResult = Result.Success;
                objResult += p_objBillRunSchedule.Add();
                
                return objResult;
            } //AddBillRunSchedule

            /// <summary>
            /// Thin wrapper; the component's Update result is returned combined with Success.
            /// </summary>
            private Result UpdateBillRunSchedule(IBillRunSchedule p_objBillRunSchedule)
            {
                Result objResult = Result.Success;
                objResult += p_objBillRunSchedule.Update();

                return objResult;
            } //UpdateBillRunSchedule

            // Gets the value of a control on the form that is of type int.
            private Result GetFormControlValue(String p_sControlID, ref int p_iControlValue)
            {
                // All four GetFormControlValue overloads work the same way: the bare ID is
                // decorated and the control value is read. A null value gives the type's
                // NullDefault together with a NOTFOUNDControl error naming the bare ID. This
                // overload converts with Converter.CastToInt.
                Result objResult = Result.Success;
                int iControlValue = NullDefault.IntDefault;
            
                object objControlValue = GetControlValue(GetDecoratedName(p_sControlID));
			    if (objControlValue != null)
			    {
					iControlValue = Converter.CastToInt(objControlValue);
			    }
			    else
			    {
                    objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, 
                        "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
			    }

                p_iControlValue = iControlValue;
    
                return objResult;
            } //GetFormControlValue

            // Gets the value of a control on the form that is of type DateTime.
            private Result GetFormControlValue(String p_sControlID, ref DateTime p_dtControlValue)
            {
                Result objResult = Result.Success;
                DateTime dtControlValue = NullDefault.DateTimeDefault;
            
                object objControlValue = GetControlValue(GetDecoratedName(p_sControlID));
			    if (objControlValue != null)
			    {
                    // An empty string leaves the default date in place, so an empty box is not an
                    // error. Text that Convert.ToDateTime cannot parse throws a FormatException.
                    if (objControlValue.ToString().Length > 0)
                    {
					    dtControlValue = Convert.ToDateTime(objControlValue);
                    }
			    }
			    else
			    {
                    objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, 
                        "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
			    }

                p_dtControlValue = dtControlValue;
    
                return objResult;
            } //GetFormControlValue

            // Gets the value of a control on the form that is of type bool.
            private Result GetFormControlValue(String p_sControlID, ref bool p_bControlValue)
            {
                Result objResult = Result.Success;
                bool bControlValue = NullDefault.BoolDefault;
            
                object objControlValue = GetControlValue(GetDecoratedName(p_sControlID));
			    if (objControlValue != null)
			    {
					// The value is first turned into a string, and then Converter.StringToBoolean
					// decides the checked state.
					bControlValue = Converter.StringToBoolean(Converter.CastToString(objControlValue));
			    }
			    else
			    {
                    objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, 
                        "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
			    }

                p_bControlValue = bControlValue;
    
                return objResult;
            } //GetFormControlValue

            // Gets the value of a control on the form that is of type string.
            private Result GetFormControlValue(String p_sControlID, ref string p_sControlValue)
            {
                Result objResult = Result.Success;
                String sControlValue = NullDefault.StringDefault;
            
                object objControlValue = GetControlValue(GetDecoratedName(p_sControlID));
			    if (objControlValue != null)
			    {
					// The string is returned as read; callers trim it when testing for emptiness.
					sControlValue = Converter.CastToString(objControlValue);
			    }
			    else
			    {
                    objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, 
                        "Control " + p_sControlID + " NOT FOUND in GetFormControlValue.");
			    }

                p_sControlValue = sControlValue;
    
                return objResult;
            } //GetFormControlValue

            // Gets the string Id value of the Routes table row with the passed in key.
            private Result GetRouteId(int p_iRouteKey, out string p_sRouteId)
            {
                // The reverse of ValidateAddressRoute: it loads a route by key and returns its
                // RouteId. Keys of 1 or less skip the lookup and give NullDefault.StringDefault,
                // which is why a route key of 1 leaves the route box empty. A missing row also
                // gives that default without an error.
                Result objResult = Result.Success;

                String sRouteId = NullDefault.StringDefault;

                if (p_iRouteKey > 1)
                {
                    IRoute objRoute = base.NewComponent(m_ADDRESSROUTEMoniker, CurrentUser) as IRoute;
                    if (objRoute != null)
                    {
                        objRoute.RouteKey = p_iRouteKey;
                        objResult += objRoute.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            if (!objResult.IsNoDataFound)
                            {
                                sRouteId = objRoute.RouteId;
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, 
                                "AddressRoute LOAD FAILED in GetRouteId.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                            "AddressRoute is NULL in GetRouteId.");
                    }
                }

                p_sRouteId = sRouteId;
                
                return objResult;
            } //GetRouteId

            // Populates the Run Type drop down box with a list of licensed options.
            private Result PopulateRunType()
            {
                // Adds run types to the dropdown in enum declaration order, by license. Utility
                // and Interim need the purchased "Utility Billing" server license; Generation
                // needs the "CDR Billing" license. Names outside these three branches, None among
                // them, are never added.
                Result objResult = Result.Success;

                DropDownBox objRunType = this.FindControl(m_RUNTYPEDropDown) as DropDownBox;
                if (objRunType != null)
                {
                    string[] arrRunTypes = Enum.GetNames(typeof(BillRunType));
                    BillRunType utilityRunType = BillRunType.None;
                    
                    foreach (string sRunType in arrRunTypes)
                    {
                        utilityRunType = (BillRunType)Enum.Parse(typeof(BillRunType), sRunType);

                        if (utilityRunType == BillRunType.Utility || utilityRunType == BillRunType.Interim)
                        {
                            if (CurrentUser.HasPurchasedServerLicense("Utility Billing"))
                            {
                                objRunType.Items.Add(new DropDownItem(sRunType, sRunType, NullDefault.StringDefault));
                                // Utility is selected whenever Utility or Interim is added, so
                                // with that license the default selection is Utility even though
                                // Interim is also listed.
                                objRunType.SelectedValue = BillRunType.Utility.ToString();
                            }
                        }
                        else if (utilityRunType == BillRunType.Generation && CurrentUser.HasLicense("CDR Billing"))
                        {
                            objRunType.Items.Add(new DropDownItem(sRunType, sRunType, NullDefault.StringDefault));
                        }
                           
                    }

                    // When Generation is the one item listed, the bill type is made optional up
                    // front, the same as choosing Generation in OnClickRunType.
                    if (objRunType.Items.Count == 1 && 
                        objRunType.Items[0].Value == BillRunType.Generation.ToString())
                    {
                        objResult += Page.AddCommand(new CmdSetControlAttribute(
                            GetDecoratedName(m_BILLTYPEEditBox), "Required", false));
                    }
                }
                else
                {
                    objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error,
                    "Control ddRunType NOT FOUND in PopulateRunType.");
                }

                return objResult;
            } //PopulateRunType

            // Sets the initial values for the object created when the task manager is first configured.
            private Result SetBillRunTaskConditionInitialValues()
            {
                Result objResult = Result.Success;
                
                if (m_BillRunConfig != null)
                {
                    // Resets every field of the condition. The key-like fields BillType,
                    // BillRunKey and MeterReadingRoute become 1, which GetBillType and GetRouteId
                    // treat as nothing to look up. SetBillRunTaskServerDetail then fills the
                    // commit interval, and the condition is saved to state even if that step
                    // failed, with its result replacing the one built so far.
                    m_BillRunConfig.CommitInterval = NullDefault.IntDefault;
                
                    // Internal BillRunSchedule Singleton use
                    m_BillRunConfig.Status = "active";
                    m_BillRunConfig.RunBy = NullDefault.StringDefault;
                    m_BillRunConfig.ActivitiesProcessed = NullDefault.IntDefault;
                    m_BillRunConfig.BillsProcessed = NullDefault.DoubleDefault;
                    m_BillRunConfig.BillType = 1;
                    m_BillRunConfig.BillRunKey = 1;
                    
                    // Constructed and Assigned in GetControlValues() in OnValidate()
                    m_BillRunConfig.RunType = NullDefault.StringDefault;
                    m_BillRunConfig.BillDate = NullDefault.DateTimeDefault;
                    m_BillRunConfig.BillDueDate = NullDefault.DateTimeDefault;
                    m_BillRunConfig.BillingFromDate = NullDefault.DateTimeDefault;
                    m_BillRunConfig.BillingToDate = NullDefault.DateTimeDefault;
                    m_BillRunConfig.BillingStatus = NullDefault.StringDefault;
                    m_BillRunConfig.AccountArea = NullDefault.StringDefault;
                    m_BillRunConfig.AccountClass = NullDefault.StringDefault;
                    m_BillRunConfig.MeterReadingRoute = 1;
                    m_BillRunConfig.BillingCycle = NullDefault.StringDefault;
                    m_BillRunConfig.PreSelectedAccounts = NullDefault.BoolDefault;
                    m_BillRunConfig.OutputBills = NullDefault.BoolDefault;
                    m_BillRunConfig.PostBills = NullDefault.BoolDefault;

                    // Completes BillRunConfig with server settings for user.
                    objResult = this.SetBillRunTaskServerDetail();

                    // Set the State Variable with the new values
                    this.SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunConfig);
                }
                else
                {
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                        "BillRunConfig is NULL in SetBillRunTaskConditionInitialValues.");
                }

                return objResult;
            } //SetBillRunTaskConditionInitialValues

            /// <summary>
            /// The reverse of GetControlValues: the state condition is copied into the controls.
            /// Empty values, "****" and default dates or booleans are skipped, so those controls
            /// keep whatever they already showed. It ends with SetPreviewPriorToRun.
            /// </summary>
            private Result SetControlValues()
            {
                Result objResult = Result.Success;
            
                objResult += this.GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out this.m_BillRunConfig);
                if (objResult.IsSuccess && this.m_BillRunConfig != null)
                {
                    // Get the requested bill type string from the BillType component.
                    String sRequestedBillType;
                    // The stored numeric bill type key becomes display text here. A key of 1 or
                    // less, or one with no row, leaves the bill type box as it is.
                    objResult += GetBillType(m_BillRunConfig.BillType, out sRequestedBillType);
                    if (objResult.IsSuccess && sRequestedBillType != null && 
                        !sRequestedBillType.Trim().Equals(NullDefault.StringDefault))
                    {
                        // Set the requested bill type.
                        objResult += SetControlValue(m_BILLTYPEEditBox, sRequestedBillType);
                    }

                    // Set the run type
                    if (objResult.IsSuccess && m_BillRunConfig.RunType != null &&
                        !m_BillRunConfig.RunType.Trim().Equals(NullDefault.StringDefault) &&
                        !m_BillRunConfig.RunType.Trim().Equals("****"))
                    {
                        objResult += SetControlValue(m_RUNTYPEDropDown, m_BillRunConfig.RunType);
                    }
                    
                    // Populate the Commit Interval
                    if (objResult.IsSuccess)
                    {
                        objResult += SetControlValue(m_COMMITINTERVALEditBox, m_BillRunConfig.CommitInterval);
                    }

                    // A stored value equal to NullDefault.BoolDefault is skipped, so only the
                    // other value is written into the checkbox.
                    if (objResult.IsSuccess && m_BillRunConfig.PreSelectedAccounts != NullDefault.BoolDefault)
                    {
                        objResult += SetControlValue(m_PRESELECTEDACCOUNTSCheckBox, m_BillRunConfig.PreSelectedAccounts);
                    }

                    // Check the selected run type to determine which
                    // review display option should be displayed.  Also
                    // get the localized strings when necessary.
                    if (objResult.IsSuccess)
                    {
                        String sControlValue = NullDefault.StringDefault;
                        // The branch follows the dropdown as read back after the run type was set
                        // above, not the stored RunType text. Generation hides the criteria
                        // controls; any other type refills them from the condition.
                        objResult += GetFormControlValue(m_RUNTYPEDropDown, ref sControlValue);

                        if (objResult.IsSuccess)
                        {
                            BillRunType bill_run_type = (BillRunType)Enum.Parse(typeof(BillRunType), sControlValue);

                            if (bill_run_type == BillRunType.Generation)
                            {
                                objResult += ShowBillRunCriteriaControls(false);
                            }
                            else
                            {
                                // Set the bill run critereas
                                if (m_BillRunConfig.BillingFromDate != NullDefault.DateTimeDefault)
                                {
                                    objResult += SetControlValue(m_BILLINGFROMDATEEditBox, m_BillRunConfig.BillingFromDate);
                                }

                                if (objResult.IsSuccess && m_BillRunConfig.BillingToDate != NullDefault.DateTimeDefault)
                                {
                                    objResult += SetControlValue(m_BILLINGTODATEEditBox, m_BillRunConfig.BillingToDate);
                                }

                                if (objResult.IsSuccess && m_BillRunConfig.BillingStatus != null &&
                                    !m_BillRunConfig.BillingStatus.Trim().Equals("****") &&
                                    !m_BillRunConfig.BillingStatus.Trim().Equals(NullDefault.StringDefault))
                                {
                                    objResult += SetControlValue(m_BILLINGSTATUSEditBox, m_BillRunConfig.BillingStatus);
                                }

                                if (objResult.IsSuccess && m_BillRunConfig.AccountClass != null &&
                                    !m_BillRunConfig.AccountClass.Trim().Equals("****") && 
                                    !m_BillRunConfig.AccountClass.Trim().Equals(NullDefault.StringDefault))
                                {
                                    objResult += SetControlValue(m_ACCOUNTCLASSEditBox, m_BillRunConfig.AccountClass);
                                }

                                if (objResult.IsSuccess)
                                {
                                    String sRouteId;
                                    // The route is stored as a key, so it is turned back into a
                                    // RouteId before it is shown; a key of 1 shows nothing.
                                    objResult += GetRouteId(m_BillRunConfig.MeterReadingRoute, out sRouteId);

                                    if (objResult.IsSuccess && sRouteId != null &&
                                        !sRouteId.Trim().Equals(NullDefault.StringDefault))
                                    {
                                        objResult += SetControlValue(m_ADDRESSROUTEEditBox, sRouteId);
                                    }
                                }

                                if (objResult.IsSuccess && m_BillRunConfig.BillingCycle != null && 
                                    !m_BillRunConfig.BillingCycle.Trim().Equals("****") && 
                                    !m_BillRunConfig.BillingCycle.Trim().Equals(NullDefault.StringDefault))
                                {
                                    objResult += SetControlValue(m_CYCLEEditBox, m_BillRunConfig.BillingCycle);
                                }

                                if (objResult.IsSuccess && m_BillRunConfig.AccountArea != null && 
                                    !m_BillRunConfig.AccountArea.Trim().Equals("****") && 
                                    !m_BillRunConfig.AccountArea.Trim().Equals(NullDefault.StringDefault))
                                {
                                    objResult += SetControlValue(m_ACCOUNTAREAEditBox, m_BillRunConfig.AccountArea);
                                }
                            }
                        }
                    }

                    // The bill and due dates and the post and output flags are restored whatever
                    // the run type.
                    if (objResult.IsSuccess && m_BillRunConfig.BillDate != NullDefault.DateTimeDefault)
                    {
                        objResult += SetControlValue(m_BILLDATEEditBox, m_BillRunConfig.BillDate);
                    }

                    if (objResult.IsSuccess && m_BillRunConfig.BillDueDate != NullDefault.DateTimeDefault)
                    {
                        objResult += SetControlValue(m_DUEDATEEditBox, m_BillRunConfig.BillDueDate);
                    }

                    if (objResult.IsSuccess && m_BillRunConfig.PostBills != NullDefault.BoolDefault)
                    {
                        objResult += SetControlValue(m_POSTBILLSCheckBox, m_BillRunConfig.PostBills);
                    }

                    if (objResult.IsSuccess && m_BillRunConfig.OutputBills != NullDefault.BoolDefault)
                    {
                        objResult += SetControlValue(m_OUTPUTBILLSCheckBox, m_BillRunConfig.OutputBills);
                    }

                    if (objResult.IsSuccess)
                    {
                        //Set Preview data
                        objResult += SetPreviewPriorToRun();
                    }

                }

                return objResult;
            } //SetControlValues

            /// <summary>
            /// With _showPreviewToRun set, the saved schedule is loaded by the key stored in the
            /// condition, and nothing happens if no key was saved yet. Without the flag, the listed
            /// preview controls are disabled and hidden.
            /// </summary>
            private Result SetPreviewPriorToRun()
            {
                Result objResult = Result.Success;

                if (_showPreviewToRun)
                {
                    // The key is set by GetControlValues after an add or update, so a task that
                    // has never been saved skips this load.
                    if (m_BillRunConfig.BillRunScheduleKey != NullDefault.IntDefault)
                    {
                        IBillRunSchedule objBillRunSchedule = base.CompList.GetByID(m_BILLRUNSCHEDULE)
                                                              as IBillRunSchedule;
                        if (objBillRunSchedule != null)
                        {
                            objBillRunSchedule.BillRunScheduleKey = m_BillRunConfig.BillRunScheduleKey;
                            objResult += objBillRunSchedule.LoadByKey();
                        }
                        else
                        {
                            objResult +=
                                new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                    "Unable to retrieve BillRunSchedule object from StateValues.");
                        }
                    }
                }
                else
                {
                    // These IDs are used bare and decorated inside HideShowControls.
                    IList<string> lstControls = new List<string>
                                                {
                                                    "lblMyhansen", 
                                                    "lblPriorToRun", 
                                                    "lblIncrementValue", 
                                                    "ebPreview", 
                                                    "dllBillingTimeFrame", 
                                                    "ddSubsequentRunType", 
                                                    "ebIncrementValue"
                                                };
                    objResult += HideShowControls(lstControls, false);
                }

                return objResult;
            } //SetPreviewPriorToRun

            /// <summary>
            /// Queues two commands per control, enabled and Visible, with the same flag. The loop
            /// does not stop on a failure; every result is added together.
            /// </summary>
            private Result HideShowControls(IEnumerable<string> controls, bool showControls)
            {
                Result objResult = Result.Success;

                foreach (String sControlId in controls)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(sControlId),
                                                                                "enabled", showControls));
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(sControlId),
                                                                                "Visible", showControls));
                }

                return objResult;
            }

            // Sets the checkbox text based on whether other account selection criterea have been selected.
            private Result SetPreselectedAccountsCheckBoxText()
            {
                // Labels the pre-selected accounts box "Include" when another account input has
                // text and "Use" otherwise. A failed control read also leads to the "Use" label,
                // because the else branch runs whenever the test fails.
                Result objResult = Result.Success;
                bool bAccountInputsEntered;

                objResult = CheckAccountInputControlValues(out bAccountInputsEntered);

                if (objResult.IsSuccess && bAccountInputsEntered)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_PRESELECTEDACCOUNTSCheckBox), "text", "Include Pre-selected Accounts"));
                }
                else
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_PRESELECTEDACCOUNTSCheckBox), "text", "Use Pre-selected Accounts"));
                }

                return objResult;
            } //SetPreselectedAccountsCheckBoxText

            private Result ShowBillRunCriteriaControls(bool p_bShowControls)
            {
                // The billing from and to boxes are shown or hidden only when ShowDateFields is
                // true, and made required or optional only when RequireDateFields is true. The
                // five lookup boxes are always toggled. Each command is queued only while the
                // result is still successful.
                Result objResult = Result.Success;

                bool bShowDates = (bool)this.GetStateValue(m_SVSHOWDATEFIELDS);
                bool bRequireDates = (bool)this.GetStateValue(m_SVREQUIREDATEFIELDS);

                if (bShowDates)
                {
                    objResult = Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGFROMDATEEditBox), "Visible", p_bShowControls));
                }

                if (objResult.IsSuccess)
                {
                    if (bShowDates)
                    {
                        objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGTODATEEditBox), "Visible", p_bShowControls));
                    }
                }

                if (objResult.IsSuccess)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGSTATUSEditBox), "Visible", p_bShowControls));
                }

                if (objResult.IsSuccess)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_CYCLEEditBox), "Visible", p_bShowControls));
                }

                if (objResult.IsSuccess)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ACCOUNTCLASSEditBox), "Visible", p_bShowControls));
                }

                if (objResult.IsSuccess)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ACCOUNTAREAEditBox), "Visible", p_bShowControls));
                }

                if (objResult.IsSuccess)
                {
                    objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ADDRESSROUTEEditBox), "Visible", p_bShowControls));
                }

                if (objResult.IsSuccess)
                {
                    if (bRequireDates)
                    {
                        objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGFROMDATEEditBox), "Required", p_bShowControls));
                    }
                }

                if (objResult.IsSuccess)
                {
                    if (bRequireDates)
                    {
                        objResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_BILLINGTODATEEditBox), "Required", p_bShowControls));
                    }
                }

                return objResult;
            } //ShowBillRunCriteriaControls

            private Result ShowErrorMessage(int p_iErrorCode, string p_sMessageId)
            {
                // LoadLocalString is given p_sMessageId by ref, so the message ID is replaced by
                // the localized text when Strings exists. If Strings is null, the ID itself
                // becomes the message. If loading fails, that failure is returned instead of the
                // user error.
                Result objResult = Result.Success;

                // Get the message so it can be logged.
                if (ServerApplication.Strings != null)
                {
                    objResult += ServerApplication.Strings.LoadLocalString(ref p_sMessageId, this, p_sMessageId);
                }

                if (objResult.IsSuccess)
                {
                    objResult = new Result(p_iErrorCode, ResultSeverity.UserError, p_sMessageId);
                }

                return objResult;
            } //ShowErrorMessage


            /// <summary>
            /// A blank value passes without a lookup. Otherwise the area is loaded by its code. No
            /// row gives a user error with m_iInvalidAccountArea, a load failure gives FAILEDLoad,
            /// and a null component gives NULLComponent. ValidateAccountClass, ValidateBillingCycle
            /// and ValidateBillingStatus follow the same pattern.
            /// </summary>
            private Result ValidateAccountArea(string p_sControlValue)
            {
                Result objResult = Result.Success;

                if (p_sControlValue.Trim() != NullDefault.StringDefault)
                {
                    IArea account_area = base.NewComponent(m_ACCOUNTAREAMoniker, CurrentUser) as IArea;
                    if (account_area != null)
                    {
                        account_area.Code = p_sControlValue;
                        // This assignment replaces the success result, so the load's own result,
                        // including its no-data flag, is what the method builds on.
                        objResult = account_area.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            if (objResult.IsNoDataFound)
                            {
                                objResult += ShowErrorMessage(m_iInvalidAccountArea, "InvalidAccountArea");
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, 
                            "AccountArea LOAD FAILED in ValidateAccountArea.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                        "AccountArea is NULL in ValidateAccountArea.");
                    }
                }

                return objResult;
            } //ValidateAccountArea

            /// <summary>
            /// Same as ValidateAccountArea, but checks the account class code and reports
            /// m_iInvalidAccountClass when no row is found.
            /// </summary>
            private Result ValidateAccountClass(string p_sControlValue)
            {
                Result objResult = Result.Success;

                if (p_sControlValue.Trim() != NullDefault.StringDefault)
                {
                    IClass account_class = base.NewComponent(m_ACCOUNTCLASSMoniker, CurrentUser) as IClass;
                    if (account_class != null)
                    {
                        account_class.Code = p_sControlValue;
                        objResult = account_class.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            if (objResult.IsNoDataFound)
                            {
                                objResult += ShowErrorMessage(m_iInvalidAccountClass, "InvalidAccountClass");
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, 
                                "AccountClass LOAD FAILED in ValidateAccountClass.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                            "AccountClass is NULL in ValidateAccountClass.");
                    }
                }

                return objResult;
            } //ValidateAccountClass

            /// <summary>
            /// Unlike the other validators, it loads by RouteId through LoadByID and passes back
            /// the row's RouteKey. The key stays 1 when the box is blank, when no row is found or
            /// when the load fails, so callers always receive a number.
            /// </summary>
            private Result ValidateAddressRoute(string p_sControlValue, ref int p_iAddressRouteKey)
            {
                Result objResult = Result.Success;
                int iAddressRouteKey = 1;
                
                if (p_sControlValue.Trim() != NullDefault.StringDefault)
                {
                    IRoute address_route = base.NewComponent(m_ADDRESSROUTEMoniker, CurrentUser) as IRoute;
                    if (address_route != null)
                    {
                        address_route.RouteId = p_sControlValue;
                        objResult = address_route.LoadByID();

                        if (objResult.IsSuccess)
                        {
                            if (objResult.IsNoDataFound)
                            {
                                objResult += ShowErrorMessage(m_iInvalidAddressRoute, "InvalidAddressRoute");
                            }
                            else
                            {
                                iAddressRouteKey = address_route.RouteKey;
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, 
                                "AddressRoute LOAD FAILED in ValidateAddressRoute.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent,
                            ResultSeverity.Error, 
                            "AddressRoute is NULL in ValidateAddressRoute.");
                    }
                }

                p_iAddressRouteKey = iAddressRouteKey;
                
                return objResult;
            } //ValidateAddressRoute

            /// <summary>
            /// Same pattern as ValidateAccountArea, but for the billing cycle code, reporting
            /// m_iInvalidBillingCycle.
            /// </summary>
            private Result ValidateBillingCycle(string p_sControlValue)
            {
                Result objResult = Result.Success;

                if (p_sControlValue.Trim() != NullDefault.StringDefault)
                {
                    ICycle billing_cycle = base.NewComponent(m_BILLINGCYCLEMoniker, CurrentUser) as ICycle;
                    if (billing_cycle != null)
                    {
                        billing_cycle.Code = p_sControlValue;
                        objResult = billing_cycle.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            if (objResult.IsNoDataFound)
                            {
                                objResult += ShowErrorMessage(m_iInvalidBillingCycle, "InvalidBillingCyle");
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error,
                                "BillingCyle LOAD FAILED in ValidateBillingCycle.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                            "BillingCycle is NULL in ValidateBillingCycle.");
                    }
                }

                return objResult;
            } //ValidateBillingCycle

            /// <summary>
            /// Same pattern as ValidateAccountArea, but for the billing status code, reporting
            /// m_iInvalidBillingStatus.
            /// </summary>
            private Result ValidateBillingStatus(string p_sControlValue)
            {
                Result objResult = Result.Success;

                if (p_sControlValue.Trim() != NullDefault.StringDefault)
                {
                    IBillingStatus billing_status = base.NewComponent(m_BILLINGSTATUSMoniker, CurrentUser) as IBillingStatus;
                    if (billing_status != null)
                    {
                        billing_status.Code = p_sControlValue;
                        objResult = billing_status.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            if (objResult.IsNoDataFound)
                            {
                                objResult += ShowErrorMessage(m_iInvalidBillingStatus, "InvalidBillingStatus");
                            }
                        }
                        else
                        {
                            objResult += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, 
                                "BillingStatus LOAD FAILED in ValidateBillingStatus.");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                            "BillingStatus is NULL in ValidateBillingStatus.");
                    }
                }

                return objResult;
            } //ValidateBillingStatus

            // Assigns the first interim bill type.
            private Result AssignFirstInterimBillType()
            {
                // Loads the interim bill types and takes the first one, both for the box text and
                // for the key stored in the condition. If no interim bill type exists, the form
                // and state are left as they were and success is returned.
                Result objResult = Result.Success;

                IBillTypeCollection objBillTypes = base.NewComponent("Welririx.Billing.BillTypeCollection", CurrentUser) as IBillTypeCollection;
                if (objBillTypes != null)
                {
                    objResult += objBillTypes.LoadInterimBillTypes();
                    if (objResult.IsSuccess && !objResult.IsNoDataFound)
                    {
                        base.SetControlValueContaining(m_BILLTYPEEditBox, objBillTypes[0].BillType);

                        // As after a lookup, the condition in state takes the key of the bill type shown.
                        objResult += this.GetBillRunStateValue(m_SVBILLRUNTASKCONDITION, out m_BillRunConfig);
                        if (objResult.IsSuccess)
                        {
                            m_BillRunConfig.BillType = objBillTypes[0].BillTypeKey;
                            this.SaveStateValue(m_SVBILLRUNTASKCONDITION, m_BillRunConfig);
                        }
                    }
                }
                else
                {
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, 
                        "BillTypeCollection component is null in AssignFirstInterimBillType");
                }

                return objResult;
            } //AssignFirstInterimBillType

            // Identifies whether Run Type requires account selection critereas be entered.
            private Result IsAccountSelectionCritereaProvided(ref bool p_AreAccountInputsValid)
            {
                // Decides whether a non-Generation run has any account selection. It checks, in
                // order, cycle, route, area, class, the pre-selected accounts box, then billing
                // status, and stops at the first one found. Both OnValidate overloads rely on it;
                // a failed control read stops the checks and leaves the flag false.
                Result objResult = Result.Success;
                bool bHasSelectionCriterea = false;

                // Verify that at least 1 account selection criterea has been entered.
                string sControlValue = NullDefault.StringDefault;
                objResult += GetFormControlValue(m_CYCLEEditBox, ref sControlValue);
                if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                {
                    // A valid account selection criterea has been selected.
                    bHasSelectionCriterea = true;
                }

                if (objResult.IsSuccess && !bHasSelectionCriterea)
                {
                    objResult += GetFormControlValue(m_ADDRESSROUTEEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // A valid account selection criterea has been selected.
                        bHasSelectionCriterea = true;
                    }
                }

                if (objResult.IsSuccess && !bHasSelectionCriterea)
                {
                    objResult += GetFormControlValue(m_ACCOUNTAREAEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // A valid account selection criterea has been selected.
                        bHasSelectionCriterea = true;
                    }
                }

                if (objResult.IsSuccess && !bHasSelectionCriterea)
                {
                    objResult += GetFormControlValue(m_ACCOUNTCLASSEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // A valid account selection criterea has been selected.
                        bHasSelectionCriterea = true;
                    }
                }

                if (objResult.IsSuccess && !bHasSelectionCriterea)
                {
                    bool bUsePreselectedAccounts = false;
                    // A checked pre-selected accounts box counts as a criterion on its own, which
                    // is how an Interim run, where OnClickRunType checks and locks the box, passes
                    // validation without other criteria.
                    objResult += GetFormControlValue(m_PRESELECTEDACCOUNTSCheckBox, ref bUsePreselectedAccounts);
                    if (objResult.IsSuccess)
                    {
                        if (bUsePreselectedAccounts)
                        {
                            // A valid account selection criterea has been selected.
                            bHasSelectionCriterea = true;
                        }
                    }
                }

                if (objResult.IsSuccess && !bHasSelectionCriterea)
                {
                    objResult += GetFormControlValue(m_BILLINGSTATUSEditBox, ref sControlValue);
                    if (objResult.IsSuccess && sControlValue.Trim() != NullDefault.StringDefault)
                    {
                        // A valid account selection criterea has been selected.
                        bHasSelectionCriterea = true;
                    }
                }

                // Written through the ref parameter even when a read failed; the result tells the
                // caller whether the flag can be trusted.
                p_AreAccountInputsValid = bHasSelectionCriterea;

                return objResult;
            } //IsAccountSelectionCritereaProvided
        #endregion Private Methods
    }
}
