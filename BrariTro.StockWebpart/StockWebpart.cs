/*
 * A SharePoint web part that hosts a user control loaded from the layouts folder, and offers two
 * shared, personalizable text settings in the editor pane: a comma-separated stock list and a
 * refresh interval. The control is added during OnInit, and OnLoad then runs the base load and
 * ensures child controls. Both phases pass any exception to HandleException, which sets a shared
 * error flag and swaps all content for the exception message.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web;

namespace BrariTro.StockWebpart
{
    [Guid("7e93686f-b5d6-4352-9d66-883f96932525")]
    public class StockWebpart : Microsoft.SharePoint.WebPartPages.WebPart
    {        
        /// <summary>
        /// Set only by HandleException; once true, OnInit and OnLoad skip their work so the message
        /// literal stays the sole child.
        /// </summary>
        private bool _error = false;

        private string _myProperty = null;
        private string _interval = null;
        [
        WebBrowsable(true),
        Personalizable(PersonalizationScope.Shared),
        Category("Stock Quote Settings"),
        WebDisplayName("List of stocks (seperated by commas)")
        ]
        public string MyProperty
        {
            get
            {
                // A null backing field is turned into an empty string, so the getter never returns
                // null.
                if (_myProperty == null)
                {
                    _myProperty = "";
                }
                return _myProperty;
            }
            set
            {
                _myProperty = value;
            }
        }

        [
        WebBrowsable(true),
        Personalizable(PersonalizationScope.Shared),
        // Section that the property belongs to
        Category("Stock Quote Settings"),
        // Friendly name for the property
        WebDisplayName("Refresh Interval (in seconds)")
        ]
        public string Interval
        {
            get
            {
                // When no value is set, this defaults to "100"; it is kept as text and not parsed
                // or range-checked here.
                if (_interval == null)
                {
                    _interval = "100";
                }
                return _interval;
            }
            set
            {
                _interval = value;
            }
        }

        // Constructor
        public StockWebpart()
        {
            // All lets export include these shared property values.
            this.ExportMode = WebPartExportMode.All;
        }

        // Control Setup
        protected override void CreateChildControls()
        {
        }

        // Initialization
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!_error)
            {
                try
                {
                    base.CreateChildControls();
                    // The path is rooted at /_layouts; if loading fails, the exception goes to
                    // HandleException instead of breaking the page.
                    this.Controls.Add(this.Page.LoadControl("/_layouts/BrariTro.StockWebpart.ascx"));
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        // Handle any onload events
        protected override void OnLoad(EventArgs e)
        {
            if (!_error)
            {
                try
                {
                    base.OnLoad(e);
                    // The local CreateChildControls override adds nothing, so the control added in
                    // OnInit stays the content.
                    EnsureChildControls();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        private void HandleException(Exception ex)
        {
            _error = true;
            // Clearing first removes the user control, leaving only the error text.
            this.Controls.Clear();
            LiteralControl ctrl = new LiteralControl(ex.Message);
            this.Controls.Add(ctrl);
        }
    }
}
