namespace Welririx.MyWelririx
{
    using System;
    using System.Collections.Generic;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Configuration;
    using Welririx.Core.Reporting;
    using Welririx.GIS;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;

    /// <summary>
    /// DORVEREN: Provides functionality for adding, updating and executing queries on maps.
    /// </summary>
    public class DorverenGISQueryApplet : ChildVisualApplet
    {
        /// <summary>
        /// ID under which SetDefaultValues registers the IMapQuery component. Every handler fetches
        /// the query by this ID, so SetDefaultValues must run before any of them.
        /// </summary>
        protected const string _mapQuery = "MapQuery";
        /// <summary>
        /// True when saving should call Add and false when it should call Update. It is kept in the
        /// state file so it survives between requests.
        /// </summary>
        protected bool _IsAdd = false;

        /// <summary>
        /// Reads from the state file to retrieve the state of the applet
        /// </summary>
        protected override Welririx.Core.Result RetrieveStateSettings()
        {
            Result res = base.RetrieveStateSettings();
            // The key "IsAdd" must match the one used in SaveStateSettings and
            // CleanUpStateSettings.
            this._IsAdd = (bool)this.GetStateValue("IsAdd");

            return res;
        }

        /// <summary>
        /// Saves the current state of the applet to the state file
        /// </summary>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
            this.SaveStateValue("IsAdd", this._IsAdd);
        }

        /// <summary>
        /// Clean up state settings on a save
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("IsAdd");
        }
        
        /// <summary>
        /// Creates the components that are used in the screen
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            res = base.SetDefaultValues();
            // Registers the single IMapQuery that all later handlers read and change.
            base.CompList.Add(this.NewComponent<IMapQuery>(), _mapQuery);
            return res;
        }

        /// <summary>
        /// Initializes the view to Add
        /// </summary>
        public override Result InitView()
        {
            Result res = Result.Success;
            // Add mode leaves the component with its default values and only opens the window.
            this._IsAdd = true;

            String title = "";
            res += ServerApplication.Strings.LoadLocalString(out title, this, "QueryAddTitle");
            res += base.OpenModalWindow(base.PagePath + "/DorverenGISQuery.aspx", 850, 771, title);
            return res;
        }

        /// <summary>
        /// Initializes the view to an update
        /// </summary>
        public override Result InitView(Object queryKey)
        {
            Result res = Result.Success;
            this._IsAdd = false;

            // Load Components with the supplied params
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // The key must be boxed as an Int32; any other boxed type fails this cast.
            query.MapQueryKey = (Int32)queryKey;
            // This replaces the accumulated result rather than adding to it. The window opens only
            // if a row was actually found for the key.
            res = query.LoadByKey();
            if (res.IsSuccess && !res.IsNoDataFound)
            {
                String title = "";
                res += ServerApplication.Strings.LoadLocalString(out title, this, "QueryUpdateTitle");
                res += base.OpenModalWindow(base.PagePath + "/DorverenGISQuery.aspx", 850, 771, title);
            }
            return res;
        }

        /// <summary>
        /// Initializes the view to a duplicate of a map queryset
        /// </summary>
        public Result InitView(IMapQuery GISQueryToDuplicate)
        {
            Result res = Result.Success;
            // A duplicate is saved through Add, so the source query is never updated.
            this._IsAdd = true;

            // Load Components with the supplied params
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // IsSystem is set only after this copy, so the copy cannot bring it back.
            res += query.CopyFrom(GISQueryToDuplicate, false, true);  // Before copying to IsSystem override
            if (res.IsSuccess)
            {
                // SetupPage disables every field for system queries, so clearing this keeps the
                // duplicate editable.
                query.IsSystem = false; // Override IsSystem
                String title = "";
                res += ServerApplication.Strings.LoadLocalString(out title, this, "QueryAddTitle");
                res += base.OpenModalWindow(base.PagePath + "/DorverenGISQuery.aspx", 850, 771, title);
            }
            return res;
        }

        /// <summary>
        /// Prepares the applet and its components for display.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            // Setup Options on first Load
            if (this._IsAdd)
            {
                // Sets the duplicate-query command on the action button, and only in add mode.
                res += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btnAction", true, "cmdIdDuplicateQuery", false));
            }

            // SetupPage runs before the permission check, so fields enabled here can still be
            // disabled there.
            res += this.SetupPage();
            if (!this._IsAdd)
            {
                // Only existing queries are checked for update access; add mode skips the check.
                res += this.CheckUpdatePermission();
            }

            res += base.InitialLoad();
            return res;
        }

        /// <summary>
        /// Validates the current state of the form and then saves or updates the current map query.
        /// </summary>
        public Result OnSaveQuery()
        {
            Result res = Result.Success;

            if(base.ValidatePageControls())
            {
                res = base.ValidateChildApplets();
                // Nothing is saved unless page validation passes and the child applets return a
                // successful Information-level result.
                if(res.IsSuccess && res.Severity == ResultSeverity.Information)
                {
                    IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
                    if (this._IsAdd)
                    {
                        res += query.Add();
                    }
                    else
                    {
                        res += query.Update();
                    }

                    // Close the modal window if we was a success
                    if(res.IsSuccess)
                    {
                        res += base.CloseModalView();
                    }
                    // A result with code 6011 is reset to success and shown as the
                    // DuplicateQueryName message on the name field.
                    if(res.Code == 6011L)
                    {
                        res = Result.Success;
                        string message = "";
                        res += ServerApplication.Strings.LoadLocalString(out message, this, "DuplicateQueryName");
                        if (res.IsSuccess)
                        {
                            base.SetValidationMessage("ebName", message);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user selects to choose adhoc report
        /// </summary>
        public Result OnSelectAdHocReport()
        {
            Result res = Result.Success;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);

            // Show only if this is an adhoc query
            if (query.QueryType == QueryType.AdHocReport)
            {
                res += base.CallChildApplet("Welririx.Core.Reporting.AdHocReportPopupApplet", new EventDelegate(this.OnSelectAdHocReportPopupClosed),
                    new object[] { true });
            }

            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user has closed the report selection applet
        /// </summary>
        public Result OnSelectAdHocReportPopupClosed(params object[] parameters)
        {
            Result res = Result.Success;
            // An empty array means no report was chosen, and nothing changes.
            if (parameters.Length > 0)
            {
                // Lookup the report so we can use the reporttype and tablemoniker below
                IAdhocReport adHocReport = this.NewComponent<IAdhocReport>();
                adHocReport.ReportKey = Converter.CastToInt(parameters[0]);
                res = adHocReport.LoadByKey();

                if (res.IsSuccess)
                {
                    // A component is built from the report's TableMoniker. The report is accepted
                    // only if that component is an IGISComponent.
                    IComponent comp = this.NewComponent(adHocReport.TableMoniker);
                    if (comp is Welririx.GISLib.IGISComponent)
                    {
                        IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
                        // Only the key is stored on the query; the edit box shows the report's
                        // name.
                        query.AdHocReport.ReportKey = Converter.CastToInt(parameters[0]);
                        res += base.SetControlValueContaining("ebAdHocReport", adHocReport.ReportName);
                    }
                    else
                    {
                        string message = "";
                        // The error message includes the rejected TableMoniker.
                        res += ServerApplication.Strings.LoadLocalString(out message, this, "NotAValidMapComponent", adHocReport.TableMoniker);
                        res += base.OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                    }
                }

            }
            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user selects to choose adhoc report filter
        /// </summary>
        public Result OnSelectAdHocReportFilter()
        {
            Result res = Result.Success;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);

            // Show only if this is date filterable
            if (query.AllowsDateFiltering && query.QueryType == Welririx.GIS.QueryType.AdHocReport
                && query.AdHocReport.ReportKey > 1) // Has SelectAll Report been selected?
            {
                res += base.CallChildApplet("Welririx.Core.Reporting.AdHocReportFilterPopupApplet", new EventDelegate(this.OnSelectAdHocReportFilterPopupClosed),
                    new object[] { query.AdHocReport.ReportKey });
            }

            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user has closed the report filter selection applet
        /// </summary>
        public Result OnSelectAdHocReportFilterPopupClosed(params object[] parameters)
        {
            Result res = Result.Success;
            if (parameters.Length > 0)
            {
                // Lookup the report so we can use the reporttype and tablemoniker below
                IAdhocReportFilter adHocReportFilter = this.NewComponent<IAdhocReportFilter>();
                adHocReportFilter.ReportFilterKey = Converter.CastToInt(parameters[0]);
                res = adHocReportFilter.LoadByKey();

                // A filter key that finds no row leaves the query's filter unchanged and shows no
                // message.
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    // Validate that this is not a filter containing the @EmpId value
                    if (adHocReportFilter.PropertyValue.Contains("@EmpId") || adHocReportFilter.PropertyValue.Contains("@UserKey"))
                    {
                        string message = "";
                        res += ServerApplication.Strings.LoadLocalString(out message, this, "NotAValidPropertyValue");
                        res += base.OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                    }
                    else
                    {
                        IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
                        query.AdHocReportFilter.ReportFilterKey = Converter.CastToInt(parameters[0]);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Event triggered from the UI to open the duplicate query screen
        /// </summary>
        public Result OnDuplicateQuery(params object[] parameters)
        {
            Result res = Result.Success;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            if (query != null)
            {
                // Passes the current query as the argument when opening a new instance of this
                // applet.
                res += base.OpenApplet("Welririx.MyWelririx.DorverenGISQueryApplet", query);
            }
            return res;
        }

        /// <summary>
        /// Tests the sql statement to make sure that it returns rows
        /// </summary>
        public Result OnCheckQuery(params object[] parameters)
        {
            Result res = Result.Success;
            string message = "";
            // Validate that this is a valid query
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // The query runs only after ValidateQuery succeeds. The success message is shown only
            // if both steps succeed.
            res += query.ValidateQuery();
            if (res.IsSuccess)
            {
                // Show the message that it was successfull
                res += ExecuteQuery();
                if (res.IsSuccess)
                {
                    res += ServerApplication.Strings.LoadLocalString(out message, this, "SQLCheckSuccessful");
                    res += base.OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Information);
                }
            }
            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user selects the query type.
        /// </summary>
        public Result OnQueryTypeSelected(params object[] parameters)
        {
            Result res = Result.Success;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // Reads the type from the ddbType control rather than from the component, so it
            // follows the user's new choice.
            QueryType queryType = this.GetQueryType();

            // These settings match the SQL branch of SetupPage and must be kept in step with it.
            if (queryType == QueryType.SQLQuery)
            {
                // Setup for sql type query
                base.SetControlAttribute("ebComponent", "Required", "True");
                base.SetControlAttribute("ebSQLQuery", "Required", "True");
                base.SetControlAttribute("ebSQLQuery", "enabled", "True");
                base.SetControlAttribute("ebOrderBy", "enabled", "True");
                if (query.AllowsDateFiltering)
                {
                    base.SetControlAttribute("ebDateFilter", "enabled", "True");
                    base.SetControlAttribute("ebDateFilter", "Required", "True");
                }
                else
                {
                    base.SetControlAttribute("ebDateFilter", "enabled", "False");
                    base.SetControlAttribute("ebDateFilter", "Required", "False");
                }
                base.SetControlAttribute("ebAdHocReport", "Required", "False");
                base.SetControlAttribute("ebAdHocReport", "enabled", "False");
                base.SetControlAttribute("ebAdHocReportFilter", "ShowPopupWhenDisabled", "False");
                base.SetControlAttribute("ebAdHocReportFilter", "Required", "False");
            }
            else
            {
                // Setup for adhoc type query
                base.SetControlAttribute("ebComponent", "Required", "False");
                base.SetControlAttribute("ebSQLQuery", "Required", "False");
                base.SetControlAttribute("ebSQLQuery", "enabled", "False");
                base.SetControlAttribute("ebDateFilter", "enabled", "False");
                base.SetControlAttribute("ebDateFilter", "Required", "False");
                base.SetControlAttribute("ebOrderBy", "enabled", "False");
                base.SetControlAttribute("ebAdHocReport", "Required", "True");
                base.SetControlAttribute("ebAdHocReport", "enabled", "True");
                // When date filtering is allowed, an ad hoc query must have a report filter.
                if (query.AllowsDateFiltering)
                {
                    base.SetControlAttribute("ebAdHocReportFilter", "Required", "True");
                }
                else
                {
                    base.SetControlAttribute("ebAdHocReportFilter", "Required", "False");
                }
            }

            return res;
        }

        /// <summary>
        /// Show the component list for popup the select component
        /// </summary>
        public Result OnSelectComponent()
        {
            Result res = Result.Success;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // The component list is offered only for SQL queries.
            if (query.QueryType == QueryType.SQLQuery)
            {
                // Get the list of components
                res += base.CallChildApplet("Welririx.MyWelririx.ComponentSelectionApplet", new EventDelegate(this.OnComponentPopupClosed));
            }
            return res;
        }

        /// <summary>
        /// Called when the component list is popup
        /// </summary>
        public Result OnComponentPopupClosed(params object[] parameters)
        {
            Result res = Result.Success;
            if (parameters.Length > 0)
            {
                // The first parameter is cast to string, so the popup must return the component
                // name as a string.
                res += base.SetControlValueContaining("ebComponent", (string)parameters[0]);
            }
            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user wants to preview the adhoc report.
        /// </summary>
        public Result OnRunAdHocReport()
        {
            Result res = Result.Success;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // Keys of 1 or less open no preview.
            if (query.AdHocReport.ReportKey > 1) // Has SelectAll Report been selected?
            {
                // Passing null as the delegate means no callback runs when the report viewer
                // closes.
                res += base.CallChildApplet("Welririx.Core.Reporting.AdhocReportingApplet",
                    null, new object[] { query.AdHocReport.ReportKey, true });
            }
            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user lost focus
        /// </summary>
        public Result DisableDateFilter(params Object[] parameters)
        {
            Result res = Result.Success;

            // Disable the date filter
            base.SetControlAttribute("ebDateFilter", "enabled", "False");
            base.SetControlAttribute("ebDateFilter", "Required", "False");
            base.SetControlAttribute("ebAdHocReportFilter", "Required", "False");

            return res;
        }

        /// <summary>
        /// Event triggered from the UI, performed when the user gains focus
        /// </summary>
        public Result EnableDateFilter(params Object[] parameters)
        {
            Result res = Result.Success;
            string type = base.GetControlValueContaining<string>("ddbType");
            QueryType queryType = this.GetQueryType();

            // SQL queries need the date filter box, while ad hoc queries need a report filter
            // instead.
            if (queryType == QueryType.SQLQuery)
            {
                // Enable the date filter
                base.SetControlAttribute("ebDateFilter", "Required", "True");
                base.SetControlAttribute("ebDateFilter", "enabled", "True");
            }
            else
            {
                base.SetControlAttribute("ebAdHocReportFilter", "Required", "True");
            }

            return res;
        }

        /// <summary>
        /// Handles cancel button clicked event
        /// </summary>
        public Result OnCancel()
        {
            Result res = Result.Success;
            res = base.CloseModalView();

            return res;
        }

        /// <summary>
        /// Gets the type of query that is selected
        /// </summary>
        private QueryType GetQueryType()
        {
            // The ddbType value must parse as a QueryType name.
            return EnumerationUtil.GetValue<QueryType>(base.GetControlValueContaining<string>("ddbType"));
        }

        /// <summary>
        /// Called by InitialLoad to initialize the UI page.
        /// </summary>
        private Result SetupPage()
        {
            Result res = Result.Success;

            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            // System queries are read-only, so every editable field is disabled and both popups
            // are suppressed.
            if (query.IsSystem)
            {
                // Setup for system query
                base.SetControlAttribute("ebName", "Enabled", "False");
                base.SetControlAttribute("ebDescription", "Enabled", "False");
                base.SetControlAttribute("ebComponent", "Enabled", "False");
                base.SetControlAttribute("ebComponent", "ShowPopupWhenDisabled", "False");
                base.SetControlAttribute("ddbType", "Enabled", "False");
                base.SetControlAttribute("cbAllowDateFiltering", "Enabled", "False");
                base.SetControlAttribute("ebSQLQuery", "Enabled", "False");
                base.SetControlAttribute("ebDateFilter", "Enabled", "False");
                base.SetControlAttribute("ebOrderBy", "Enabled", "False");
                base.SetControlAttribute("ebAdHocReport", "Enabled", "False");
                base.SetControlAttribute("ebAdHocReport", "ShowPopupWhenDisabled", "False");
                base.SetControlAttribute("ebAdHocReportFilter", "Enabled", "False");
                base.SetControlAttribute("ebAdHocReportFilter", "ShowPopupWhenDisabled", "False");
            }
            else
            {
                if (query.QueryType == QueryType.SQLQuery)
                {
                    // Setup for sql type query
                    base.SetControlAttribute("ebComponent", "Required", "True");
                    base.SetControlAttribute("ebSQLQuery", "Required", "True");
                    base.SetControlAttribute("ebSQLQuery", "Enabled", "True");
                    base.SetControlAttribute("ebOrderBy", "Enabled", "True");
                    if (query.AllowsDateFiltering)
                    {
                        base.SetControlAttribute("ebDateFilter", "Enabled", "True");
                        base.SetControlAttribute("ebDateFilter", "Required", "True");
                    }
                    else
                    {
                        base.SetControlAttribute("ebDateFilter", "Enabled", "False");
                        base.SetControlAttribute("ebDateFilter", "Required", "False");
                    }
                    base.SetControlAttribute("ebAdHocReport", "Enabled", "False");
                    base.SetControlAttribute("ebAdHocReportFilter", "Enabled", "False");
                }
                else
                {
                    // Setup for adhoc type query
                    base.SetControlAttribute("ebComponent", "Required", "False");
                    base.SetControlAttribute("ebSQLQuery", "Required", "False");
                    base.SetControlAttribute("ebSQLQuery", "Enabled", "False");
                    base.SetControlAttribute("ebDateFilter", "Enabled", "False");
                    base.SetControlAttribute("ebDateFilter", "Required", "False");
                    base.SetControlAttribute("ebOrderBy", "Enabled", "False");
                    base.SetControlAttribute("ebAdHocReport", "Required", "True");
                    base.SetControlAttribute("ebAdHocReport", "Enabled", "True");
                    if(query.AllowsDateFiltering)
                    {
                        base.SetControlAttribute("ebAdHocReportFilter", "Required", "True");
                    }
                    else
                    {
                        base.SetControlAttribute("ebAdHocReportFilter", "Required", "False");
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Makes sure the logged in user has update permissions of IFAC_COREFEATURES>42700
        /// </summary>
        private Result CheckUpdatePermission()
        {
            Result res = Result.Success;

            // Disable update/delete function if user canot update
            if (!base.CurrentUser.HasAccess(42700))
            {
                res += base.Page.AddCommand(new CmdSetInternalButtonDisabled("btSave", true));

                // Setup page so no editting is allowed
                base.SetControlAttribute("ebName", "Enabled", "False");
                base.SetControlAttribute("ebDescription", "Enabled", "False");
                // The access ID and map symbol fields are locked only here; SetupPage does not
                // touch them.
                base.SetControlAttribute("ebAccessID", "Enabled", "False");
                base.SetControlAttribute("ebComponent", "Enabled", "False");
                base.SetControlAttribute("ebComponent", "ShowPopupWhenDisabled", "False");
                base.SetControlAttribute("ebMapSymbol", "Enabled", "False");
                base.SetControlAttribute("ddbType", "Enabled", "False");
                base.SetControlAttribute("cbAllowDateFiltering", "Enabled", "False");
                base.SetControlAttribute("ebSQLQuery", "Enabled", "False");
                base.SetControlAttribute("ebDateFilter", "Enabled", "False");
                base.SetControlAttribute("ebOrderBy", "Enabled", "False");
                base.SetControlAttribute("ebAdHocReport", "Enabled", "False");
                base.SetControlAttribute("ebAdHocReport", "ShowPopupWhenDisabled", "False");
                base.SetControlAttribute("ebAdHocReportFilter", "Enabled", "False");
                base.SetControlAttribute("ebAdHocReportFilter", "ShowPopupWhenDisabled", "False");
            }

            return res;
        }

        /// <summary>
        /// Executes the query on the underlying database.
        /// </summary>
        private Result ExecuteQuery()
        {
            Result res = Result.Success;
            DateTime startDate = NullDefault.DateTimeDefault;
            DateTime endDate = NullDefault.DateTimeDefault;
            IMapQuery query = (IMapQuery)base.CompList.GetByID(_mapQuery);
            List<IComponent> mapComponents = new List<IComponent>();
            // This is a test run only; the returned map components are not used.
            if (query.AllowsDateFiltering)
            {
                // The date window runs five days from now, so a check started at 09:00 on day 1
                // covers up to 09:00 on day 6.
                startDate = DateTime.Now;
                endDate = DateTime.Now.AddDays(5); // Add 5 days to our datetime date parameter
                res += query.Execute(startDate, endDate, out mapComponents);
            }
            else
            {
                res += query.Execute( out mapComponents);
            }
            return res;
        }
    }
}
