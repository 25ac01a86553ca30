<%@ Application Language="C#" %>
<script runat="server">
	// SharePoint draws web parts in its own chrome: the stand-in's adapter does so here.
	void Application_BeginRequest()
	{
		Request.Browser.Adapters[typeof(System.Web.UI.WebControls.WebParts.WebPart)] =
			typeof(Microsoft.SharePoint.WebControls.WebPartChromeAdapter);
	}
</script>
