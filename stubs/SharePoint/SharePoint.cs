// Stand-in for SharePoint, the host that the web parts run in: not SharePoint, only the members that
// the parts and their views call. The content of the site (webs, users, groups, permissions, lists and
// their items) is read for each request from the site's App_Data/SharePoint.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// Unlike SharePoint, whose SPContext.Current is null outside a web request, this stub reads
	/// HttpContext.Current without a check and throws when there is no request.
	/// </summary>
	public class SPContext
	{
		public static SPContext Current
		{
			get
			{
				HttpContext http = HttpContext.Current;
				if (http.Items[typeof(SPContext)] == null)
					http.Items[typeof(SPContext)] = new SPContext(http);
				return (SPContext)http.Items[typeof(SPContext)];
			}
		}

		SPContext(HttpContext http)
		{
			XElement data = XElement.Load(http.Server.MapPath("~/App_Data/SharePoint.xml"));
			Site = new SPSite(data, http.Request.Url.GetLeftPart(UriPartial.Authority));
			// The current web is the one whose address holds the requested page most closely.
			Web = Site.OpenWeb(data.Elements("web").Select(w => ((string)w.Attribute("url")).TrimEnd('/'))
				.Where(url => http.Request.FilePath.StartsWith(url + "/")).OrderBy(url => url.Length).Last());
		}

		public SPSite Site { get; private set; }
		public SPWeb Web { get; private set; }
	}

	public class SPSite
	{
		readonly XElement data;
		readonly string authority;
		internal readonly Dictionary<int, SPMember> Members = new Dictionary<int, SPMember>();

		internal SPSite(XElement data, string authority)
		{
			this.data = data;
			this.authority = authority;
			foreach (XElement user in data.Elements("user"))
				Members[(int)user.Attribute("id")] = new SPUser { ID = (int)user.Attribute("id"), Name = (string)user.Attribute("name") };
			foreach (XElement group in data.Elements("group"))
			{
				SPGroup spGroup = new SPGroup { ID = (int)group.Attribute("id"), Name = (string)group.Attribute("name") };
				foreach (string id in ((string)group.Attribute("users") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					spGroup.Users.Add((SPUser)Members[int.Parse(id)]);
				Members[spGroup.ID] = spGroup;
			}
		}

		public SPWeb OpenWeb(string url)
		{
			XElement web = data.Elements("web").FirstOrDefault(w => ((string)w.Attribute("url")).TrimEnd('/') == url.TrimEnd('/'));
			if (web == null)
				throw new FileNotFoundException("There is no web at \"" + url + "\".");
			return new SPWeb(this, web, authority + url.TrimEnd('/'));
		}
	}

	public class SPWeb
	{
		internal SPWeb(SPSite site, XElement web, string url)
		{
			Url = url;
			foreach (XElement permission in web.Elements("permission"))
				Permissions.Add(new SPPermission { Member = site.Members[(int)permission.Attribute("member")] });
			// The web's groups are those that hold a permission on it.
			Groups.AddRange(Permissions.Select(p => p.Member).OfType<SPGroup>());
			Lists.AddRange(web.Elements("list").Select(list => new SPList(list)));
		}

		public string Url { get; private set; }
		public SPGroupCollection Groups { get; } = new SPGroupCollection();
		public SPPermissionCollection Permissions { get; } = new SPPermissionCollection();
		public SPListCollection Lists { get; } = new SPListCollection();
	}

	public class SPMember
	{
		public int ID { get; internal set; }
		public string Name { get; internal set; }
	}

	public class SPUser : SPMember
	{
	}

	public class SPGroup : SPMember
	{
		public SPUserCollection Users { get; } = new SPUserCollection();
	}

	public class SPPermission
	{
		public SPMember Member { get; internal set; }
	}

	public class SPUserCollection : List<SPUser>
	{
	}

	public class SPGroupCollection : List<SPGroup>
	{
	}

	public class SPPermissionCollection : List<SPPermission>
	{
	}

	public class SPListCollection : List<SPList>
	{
		public SPList this[string title]
		{
			get { return Find(list => list.Title == title) ?? throw new ArgumentException("List '" + title + "' does not exist on this web."); }
		}
	}

	public class SPList
	{
		internal SPList(XElement list)
		{
			Title = (string)list.Attribute("title");
			Items.AddRange(list.Elements("item").Select(item => new SPListItem(item)));
			foreach (XElement view in list.Elements("view"))
				Views[(string)view.Attribute("name")] = new SPView { Field = (string)view.Attribute("field"), Value = (string)view.Attribute("value") };
		}

		public string Title { get; private set; }
		public SPListItemCollection Items { get; } = new SPListItemCollection();
		public Dictionary<string, SPView> Views { get; } = new Dictionary<string, SPView>();

		// A view selects the items whose field holds its value.
		public SPListItemCollection GetItems(SPView view)
		{
			// SharePoint runs the view's query. This stub only compares one field with plain
			// string equality, with no ordering and no row limit.
			SPListItemCollection items = new SPListItemCollection();
			items.AddRange(Items.Where(item => (string)item[view.Field] == view.Value));
			return items;
		}
	}

	public class SPView
	{
		internal string Field, Value;
	}

	public class SPListItemCollection : List<SPListItem>
	{
	}

	public class SPListItem
	{
		readonly XElement item;

		internal SPListItem(XElement item)
		{
			this.item = item;
		}

		public object this[string field]
		{
			// Every field comes back as a string or null here, where SharePoint gives typed values
			// such as a DateTime for a date field.
			get { return (string)item.Attribute(field); }
		}

		public string Url
		{
			get { return (string)item.Attribute("Url"); }
		}
	}
}

namespace Microsoft.SharePoint.Utilities
{
	public static class SPHttpUtility
	{
		public static string HtmlEncode(string value)
		{
			return HttpUtility.HtmlEncode(value);
		}
	}
}

namespace Microsoft.SharePoint.WebPartPages
{
	public abstract class WebPart : System.Web.UI.WebControls.WebParts.WebPart
	{
	}
}

namespace Microsoft.SharePoint.WebControls
{
	// SharePoint draws each part in its own chrome; this adapter draws a plain div around the part's
	// children in place of ASP.NET's WebPart rendering, which Mono does not implement.
	public class WebPartChromeAdapter : ControlAdapter
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"webpart\">");
			RenderChildren(writer);
			writer.Write("</div>");
		}
	}
}
