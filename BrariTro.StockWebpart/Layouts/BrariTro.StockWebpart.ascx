<%@ Control Language="C#" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="System.Net" %>
<%@ Import Namespace="BrariTro.StockWebpart" %>
<script runat="server">
	StockWebpart part;
	string[] quotes;

	// The quote service answers a line symbol,price,change for each symbol asked.
	void Page_Init()
	{
		part = (StockWebpart)Parent;
		string url = ConfigurationManager.AppSettings["QuoteService"] + "?s=" + Uri.EscapeDataString(part.MyProperty);
		using (WebClient client = new WebClient())
			quotes = client.DownloadString(url).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
	}
</script>
<table cellpadding="3" cellspacing="0">
	<tr><th align="left">Symbol</th><th align="right">Price</th><th align="right">Change</th></tr>
<% foreach (string line in quotes) {
	string[] quote = line.Split(','); %>
	<tr><td><%= Server.HtmlEncode(quote[0]) %></td><td align="right"><%= Server.HtmlEncode(quote[1]) %></td><td align="right"><%= Server.HtmlEncode(quote[2]) %></td></tr>
<% } %>
</table>
<script type="text/javascript">
	setTimeout(function () { location.reload(); }, '<%= HttpUtility.JavaScriptStringEncode(part.Interval) %>' * 1000);
</script>
