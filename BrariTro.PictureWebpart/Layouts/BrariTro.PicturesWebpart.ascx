<%@ Control Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="BrariTro.PictureWebpart" %>
<script runat="server">
	ImageGalleryPart part;
	SPWeb web;
	SPListItemCollection pictures;

	void Page_Init()
	{
		part = (ImageGalleryPart)Parent;
		web = SPContext.Current.Site.OpenWeb(part.CurrentSite);
		SPList library = web.Lists[part.Library];
		pictures = part.CurrentView == "" ? library.Items : library.GetItems(library.Views[part.CurrentView]);
	}
</script>
<div id="<%= ClientID %>">
<% for (int i = 0; i < pictures.Count; i++) { %>
	<img src="<%= web.Url + "/" + pictures[i].Url %>" height="<%= part.ImageHeight %>"<%= part.Slideshowmode && i > 0 ? " style=\"display:none\"" : "" %> />
<% } %>
</div>
<% if (part.Slideshowmode) { %>
<script type="text/javascript">
	(function () {
		var pictures = document.getElementById('<%= ClientID %>').getElementsByTagName('img'), shown = 0;
		setInterval(function () {
			pictures[shown].style.display = 'none';
			shown = (shown + 1) % pictures.length;
			pictures[shown].style.display = '';
		}, <%= part.DelaySeconds * 1000 %>);
	})();
</script>
<% } %>
