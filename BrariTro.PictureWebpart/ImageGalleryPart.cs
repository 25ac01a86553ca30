/*
 * Holds gallery settings (site, picture library, view, slideshow mode, slide delay and image
 * height) that users can edit and personalize in the browser tool pane, and renders by loading a
 * user control from a fixed layouts path. The settings sit in plain backing fields behind
 * attributed properties. OnPreRender creates the user control once and inserts it ahead of any
 * other child controls.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;
using System.Runtime.InteropServices;

namespace BrariTro.PictureWebpart
{
    /// <summary>
    /// The fixed Guid gives this web part class a stable COM identity.
    /// </summary>
    [Guid("2b952d27-f520-4e07-9013-5ce942f37b07")]
    public class ImageGalleryPart : WebPart
    {

        /// <summary>
        /// Holds the loaded user control. While it is non-null, OnPreRender skips loading, so the
        /// control is added only once per instance.
        /// </summary>
        Control _childControl = null;
        /// <summary>
        /// The DelaySeconds setter uses this as its floor. It is a plain field, not a
        /// personalizable setting.
        /// </summary>
        int minDelaySeconds = 3; // hard-coded minimum delay
        private String _errMessage = String.Empty;
        /// <summary>
        /// Virtual path under the SharePoint layouts folder that is passed to Page.LoadControl. An
        /// empty string here turns off loading in OnPreRender.
        /// </summary>
        private string _userControlVirtualPath ="/_layouts/BrariTro.PicturesWebpart.ascx";

        private String currentSite = "/";
        [WebDescription("SharePoint Site, example \"/\" for root site")]
        [Personalizable]
        [Category("Miscellaneous")]
        [DefaultValue("")]
        [WebBrowsable(true)]
        [WebDisplayName("SharePoint Site, example \"/\" for root site")]    // Sets the display name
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
        private String library = String.Empty;
        [WebDescription("Picture Library Name, example \"Pictures\"")]
        [WebDisplayName("Picture Library Name, example \"Pictures\"")]    // Sets the display name
        [Personalizable]
        [Category("Miscellaneous")]
        [DefaultValue("")]
        [WebBrowsable(true)]
        public String Library
        {
            get
            {
                return library;
            }
            set
            {
                library = value;
            }
        }

        private String currentView = String.Empty;
        [DefaultValue("")]
        [WebDisplayName("Library Filter/View")]    // Sets the display name
        [WebDescription("Library Filter/View")]
        [Category("Miscellaneous")]
        [Personalizable]
        [WebBrowsable(true)]
        public String CurrentView
        {
            get
            {
                return currentView;
            }
            set
            {
                currentView = value;
            }
        }

        private bool slideshowmode = true;
        [WebDescription("Slideshow Mode")]
        [Personalizable]
        [WebDisplayName("Slideshow Mode")]    // Sets the display name
        [Category("Miscellaneous")]
        [DefaultValue(false)]
        [WebBrowsable()]
        public bool Slideshowmode
        {
            get
            {
                return slideshowmode;
            }
            set
            {
                slideshowmode = value;
            }
        }

        /// <summary>
        /// The initial 4 is assigned directly, not through the setter, so it is not clamped, but it
        /// is already above the minimum.
        /// </summary>
        private int delaySeconds = 4;   // set an initial value
        [Personalizable]
        [WebDescription("Slideshow Delay (in secs)")]
        [Category("Miscellaneous")]
        [DefaultValue(4)]
        [WebBrowsable()]
        [WebDisplayName("Slideshow Delay (in secs)")]    // Sets the display name
        public int DelaySeconds
        {
            get
            {
                return delaySeconds;
            }
            set
            {
                // Values below the minimum are raised to it: 1 or a negative value becomes 3,
                // while 5 is kept as 5.
                if (value < minDelaySeconds)
                    delaySeconds = minDelaySeconds;
                else
                    delaySeconds = value;
            }
        }

        private int imageHeight = 120;
        [WebBrowsable()]
        [WebDisplayName("Image Height")]    // Sets the display name
        [WebDescription("Image Height")]    // Sets the additional description text
        [DefaultValue(4)]                       // Sets the default value
        [Personalizable()]                      // Sets the personalization scope
        [Category("Miscellaneous")]             // Sets the group name in which the property appears
        public int ImageHeight
        {
            get
            {
                return imageHeight;
            }
            set
            {
                imageHeight = value;
            }
        }

        public ImageGalleryPart()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (_userControlVirtualPath != String.Empty)
            {
                
                // Returning here stops a second copy from being added if pre-render runs again on
                // the same instance.
                if (_childControl != null)
                    return;

                // LoadControl builds the control from the .ascx file found at the virtual path.
                _childControl = Page.LoadControl(_userControlVirtualPath);

                // Index 0 puts the user control before any other child controls, so it renders
                // first.
                if (_childControl != null)
                    Controls.AddAt(0, _childControl);
            }
        }
        
    }
}
