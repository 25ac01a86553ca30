using System;
using System.Web;
using System.Web.UI;
using System.Xml.Xsl;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;


namespace BrariTro.WeatherWebpart
{
    [Guid("cbe476af-9ed9-4c7b-9a76-2a6af730e5e6")]
	public class WeatherWebpart : Microsoft.SharePoint.WebPartPages.WebPart
	{
        /// <summary>
        /// Set only by HandleException; once true, OnLoad and OnPreRender skip all their work for
        /// the rest of this instance's life, so the error message stays the only output.
        /// </summary>
        bool _error = false;
		[Category("Weather Webpart Setting"),
		 WebDisplayName("Zipcode"),
		 WebBrowsable(true),
		 Personalizable(PersonalizationScope.Shared)]
		public string MyProperty 
        {
            get 
            {
                // A null backing field becomes an empty string, so the check against "" in
                // OnPreRender treats an unset zipcode as unconfigured.
                if (_myProperty == null)
                {
                    _myProperty = "";
                }

                return _myProperty; 
            }
            set { _myProperty = value; }
        }

        string _myProperty = null;

        [Category("Weather Webpart Setting")]
        [WebDisplayName("XSLT")]
        [WebBrowsable(true)]
        [Personalizable(PersonalizationScope.Shared)]
        public string XSLT
        {
            get
            {
                try
                {
                    // The stylesheet is fetched only while the field is null; a failed download
                    // stores "", which is not null, so later reads return "" without trying again.
                    if (_xslt == null)
                    {
                        using (System.Net.WebClient client = new System.Net.WebClient())
                        {
                            // Sends the credentials of the current security context with the
                            // request.
                            client.UseDefaultCredentials = true;
                            _xslt = client.DownloadString("http://intranet.example/_layouts/weather.xslt");
                        }
                    }
                }
                catch (Exception)
                {
                    _xslt = "";
                }

                return _xslt;
            }
            set { _xslt = value; }
        }

        string _xslt;

        public WeatherWebpart()
        {
            // Lets every property value, including XSLT, be written out when the web part is
            // exported.
            ExportMode = WebPartExportMode.All;
        }

        /// <summary>
        /// Left empty because controls are added in OnPreRender, so the call to EnsureChildControls
        /// in OnLoad adds nothing.
        /// </summary>
        protected override void CreateChildControls()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!_error)
            {
                try
                {
                    base.OnLoad(e);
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
            if (!_error)
            {
				try
				{
					base.OnPreRender(e);
                    // With an empty zipcode, a prompt is shown instead of the user control, and
                    // its link uses this part's ID to open the tool pane.
                    if (MyProperty != "")
                    {
                        Controls.Add(Page.LoadControl("/_layouts/BrariTro.WeatherWebpart.ascx"));
                    }
                    else
                    {
                        Label lblError = new Label();
                        lblError.Text = "<br>&nbsp;Please <a href=\"javascript:MSOTlPn_ShowToolPane2Wrapper('Edit', this, '" + base.ID + "')\">open the tool pane</a> to configure this webpart.<br><br>";
                        Controls.Add(lblError);
                    }
				}
				catch (Exception ex)
				{
					HandleException(ex);
				}
			}
        }

        private void HandleException(Exception ex)
        {
            // Clears any controls already added, so only the exception message is rendered.
            _error = true;
            Controls.Clear();
            Controls.Add(new LiteralControl(ex.Message));
        }
	}
}
