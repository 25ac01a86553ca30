<%@ Page Language="C#" %>
<script runat="server">
	// Set as the tool pane sets it, from the weather.xslt that ships with the part.
	void Page_Init()
	{
		Weather.XSLT = System.IO.File.ReadAllText(Server.MapPath("~/_layouts/weather.xslt"));
	}
</script>
<html>
<head><title>BrariTro web parts</title></head>
<body>
<form runat="server">
	<h3>Calendar</h3>
	<bt:CalendarWebpart ID="Calendar" runat="server" ListName="Company Calendar" EventNumber="3" TodayColor="#d6e8ff" />
	<h3>Pictures</h3>
	<bt:ImageGalleryPart ID="Pictures" runat="server" Library="Pictures" DelaySeconds="3" ImageHeight="120" />
	<h3>Stock quotes</h3>
	<bt:StockWebpart ID="Stocks" runat="server" MyProperty="MSFT,IBM,ORCL" Interval="60" />
	<h3>Site users</h3>
	<bt:UsersWebpart ID="Users" runat="server" />
	<h3>Weather</h3>
	<bt:WeatherWebpart ID="Weather" runat="server" MyProperty="10001" />
</form>
</body>
</html>
