<%@ Control Language="C#" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="BrariTro.CalendarWebpart" %>
<script runat="server">
	CalendarWebpart part;
	SPListItem[] events;

	// Read when the part adds this control, so that a missing web or list ends in the part's error message.
	void Page_Init()
	{
		part = (CalendarWebpart)Parent;
		SPList list = SPContext.Current.Site.OpenWeb(part.CurrentSite).Lists[part.ListName];
		events = list.Items.Where(item => Convert.ToDateTime(item["EventDate"]) >= DateTime.Today)
			.OrderBy(item => Convert.ToDateTime(item["EventDate"])).Take(part.EventNumber).ToArray();
	}
</script>
<table cellpadding="3" cellspacing="0">
<% foreach (SPListItem item in events) {
	DateTime date = Convert.ToDateTime(item["EventDate"]); %>
	<tr<%= date.Date == DateTime.Today ? " style=\"background-color:" + Server.HtmlEncode(part.TodayColor) + "\"" : "" %>>
		<td><b><%= Server.HtmlEncode((string)item["Title"]) %></b></td>
		<td><%= date.ToString("ddd d MMM yyyy") %></td>
		<td><%= date.ToString("HH:mm") %></td>
	</tr>
<% } %>
</table>
