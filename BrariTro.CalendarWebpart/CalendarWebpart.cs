using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;

namespace BrariTro.CalendarWebpart
{
	[Guid("aad700c1-99b3-4478-80ed-97c31a56ce78")]
	public class CalendarWebpart : Microsoft.SharePoint.WebPartPages.WebPart
	{
		bool _error = false;
		string _myProperty = null;
		Control _childControl = null;
		private string _userControlVirtualPath = "/_layouts/BrariTro.CalendarWebpart.ascx";
		private string currentSite = "/";
		private string listName = string.Empty;


        // Number of events shown, configurable as a web part option
        private int eventNumber = 3;        

        // Color used for today, configurable as a web part option
        private String todaycolor = "#d6e8ff";

		private string _errMessage = string.Empty;

		[Personalizable]
		[Category("Calendar Settings")]
		[WebBrowsable(false)]
		[WebDisplayName("User Control Virtual Path")]
		[WebDescription("User Control Virtual Path")]
		[DefaultValue("")]
		public string UserControlVirtualPath
		{
			get
			{
				return _userControlVirtualPath;
			}
			set
			{
				_userControlVirtualPath = value;
			}
		}


		[Personalizable]
		[Category("Calendar Settings")]
		[WebBrowsable(true)]
		[WebDisplayName("SharePoint Site, example \"/\" for root site")]
		[WebDescription("SharePoint Site")]
		[DefaultValue("")]
		public string CurrentSite
		{
			get
			{
				return currentSite;
			}
			set
			{
				currentSite = value;
			}
		}

		[Personalizable]
		[Category("Calendar Settings")]
		[WebBrowsable(true)]
		[WebDisplayName("List Name, example \"Company Calendar\"")]
		[WebDescription("List Name")]
		[DefaultValue("")]
		public string ListName
		{
			get
			{
				return listName;
			}
			set
			{
				listName = value;
			}
		}

        /**
         * Adds Today color Property value within the web part configuration 
         * panel. 
         * */
        [Personalizable]
        [Category("Calendar Settings")]
        [WebBrowsable(true)]
        [WebDisplayName("Today Color")]
        [WebDescription("Today Color")]
        [DefaultValue("")]
        public string TodayColor {
            get {
                return todaycolor;
            }
            set {
                todaycolor = value;
            }
        }

        /***
         * Adds event number control to web part configuration panel 
         * to allow users to set how many events to pull for calendar preview 
         * */
        [Personalizable]
        [Category("Calendar Settings")]
        [WebBrowsable(true)]
        [WebDisplayName("Event Number")]
        [WebDescription("Event Number")]
        [DefaultValue("")]
        public int EventNumber {
            get {
                return eventNumber;
            }
            set {
                eventNumber = value;
            }
        }


		public CalendarWebpart()
		{
			// Allows every property, including the site, list, colour and event count, to be
			// exported with the web part.
			this.ExportMode = WebPartExportMode.All;
		}

		protected override void CreateChildControls()
		{
			loadcontrol();
		}

		//Load control once
		void loadcontrol()
		{
			//Our own error trapping, lets us show friendlier messages
			if (_error) return; //Do nothing because we are already handling an error

			// With no list name set, the editor sees a prompt instead of an empty part.
			try
			{
				//Do not load control until they have specified a list to read from
				if (ListName != "")
				{
					//We only load the control if its not already loaded (this gets called more than once)
					if (_childControl != null) return;

					// Loaded at most once per instance because _childControl is checked just
					// above. A bad path throws here and ends in HandleException.
					_childControl = Page.LoadControl(_userControlVirtualPath);

					// Inserted at index 0 so the user control renders ahead of any controls
					// already in the collection.
					if (_childControl != null)
						Controls.AddAt(0, _childControl);
				}
				else
				{
                    Label label = new Label();

					// The part's own ID is passed to the tool pane script so the link opens the
					// settings for this web part rather than another one on the page.
					label.Text = "<br>&nbsp;Please <a " +
					    "href=\"javascript:MSOTlPn_ShowToolPane2Wrapper('Edit', this, '" +
					    this.ID +
					    "')\">open the tool pane</a> to configure this webpart.<br><br>";

					Controls.Add(label);
				}
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}
		}


		protected override void OnLoad(EventArgs e)
		{
			if (!_error)
			{
				try
				{
					base.OnLoad(e);
					// Runs CreateChildControls if it has not already run. An exception from
					// loading the user control is caught below rather than breaking the page.
					EnsureChildControls();
				}
				catch (Exception ex)
				{
					HandleException(ex);
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
		}

		void HandleException(Exception ex)
		{
			// Set before anything else so later calls to loadcontrol and OnLoad do nothing;
			// nothing in this class resets it.
			_error = true;
			// Clearing first drops the loaded user control or the prompt label, so only the error
			// message is rendered in place of the part.
			Controls.Clear();
			Controls.Add(new LiteralControl(ex.Message));
		}
	}
}
