/*
 * Renders, in a SharePoint web part, an HTML table of the current site's groups with their member
 * users, then users granted permissions directly rather than through a group. OnLoad calls
 * EnsureChildControls, which runs CreateChildControls to build the markup as one string inside a
 * Label. Any exception sets _error and replaces the controls with the exception message.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace BrariTro.UsersWebpart
{
	[Guid("6930258a-1eb5-4b13-a013-6c1e671b5fa0")]
	public class UsersWebpart : Microsoft.SharePoint.WebPartPages.WebPart
	{
		/// <summary>
		/// Once true, OnLoad and CreateChildControls skip their work, so the error message remains
		/// the only output.
		/// </summary>
		private bool _error = false;
		private string _myProperty = null;


		[WebBrowsable(false),
		Category("My Property Group"),
		WebDisplayName("MyProperty"),
		WebDescription("Meaningless Property"),
		Personalizable(PersonalizationScope.Shared)
		]

		public string MyProperty
		{
			get
			{
				// A null value, including one assigned through the setter, reads back as "Hello
				// SharePoint".
				if (null == _myProperty)
				{
					_myProperty = "Hello SharePoint";
				}
				return _myProperty;
			}

			set
			{
				_myProperty = value;
			}
		}

		public UsersWebpart()
		{
			// All lets every property be written out when the part is exported.
			this.ExportMode = WebPartExportMode.All;
		}

		protected override void CreateChildControls()
		{
			if (!_error)
			{
				try
				{
					base.CreateChildControls();
					SPGroupCollection groups = SPContext.Current.Web.Groups;

					string output = "<table cellpadding=3 cellspacing=3><tr><td><u>Groups</u><br>";
					foreach (SPGroup group in groups)
					{
						// Names are HTML-encoded before insertion, while the numeric IDs are added
						// as they are.
						output += "<a href=\"" + SPContext.Current.Web.Url + "/_layouts/people.aspx?MembershipGroupId=" + group.ID + "\"><b>" + SPHttpUtility.HtmlEncode(group.Name) + "</b></a><br>";
						SPUserCollection users = group.Users;
						foreach (SPUser user in users)
							output += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"" + SPContext.Current.Web.Url + "/_layouts/userdisp.aspx?Force=True&ID=" + user.ID + "\">" + SPHttpUtility.HtmlEncode(user.Name) + "</a><br>";
					}
					// This first pass only decides whether the "Explicit Users" heading is needed,
					// so no empty heading appears when no permission belongs to a single user.
					bool hasExplicitUsers = false;
					foreach (SPPermission perm in SPContext.Current.Web.Permissions)
					{
						if (perm.Member is SPUser)
						{
							hasExplicitUsers = true;
							break;
						}
					}
					if (hasExplicitUsers)
					{
						output += "<br><u>Explicit Users</u><br>";
						foreach (SPPermission perm in SPContext.Current.Web.Permissions)
						{
							if (perm.Member is SPUser)
							{
								SPUser user = (SPUser)perm.Member;
								output += "<a href=\"" + SPContext.Current.Web.Url + "/_layouts/userdisp.aspx?Force=True&ID=" + user.ID + "\">" + SPHttpUtility.HtmlEncode(user.Name) + "</a><br>";
							}
						}
					}

					Label label = new Label();
					label.Text = output + "</td></tr></table>";
					this.Controls.Add(label);
				}
				catch (Exception ex)
				{
					HandleException(ex);
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!_error)
			{
				try
				{
					base.OnLoad(e);

					// CreateChildControls runs here, so an exception while building is caught here
					// too.
					this.EnsureChildControls();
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
			// Clearing drops any controls already added, such as the Label.
			this.Controls.Clear();
			Controls.Add(new LiteralControl(ex.Message));
		}
	}
}
