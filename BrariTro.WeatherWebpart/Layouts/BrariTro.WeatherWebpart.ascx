<%@ Control Language="C#" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Net" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="System.Xml.Xsl" %>
<%@ Import Namespace="BrariTro.WeatherWebpart" %>
<script runat="server">
	string weather;

	// The weather service answers the zipcode's weather as XML, which the part's XSLT turns into HTML.
	void Page_Init()
	{
		WeatherWebpart part = (WeatherWebpart)Parent;
		string xml;
		using (WebClient client = new WebClient())
			xml = client.DownloadString(ConfigurationManager.AppSettings["WeatherService"] + "?zip=" + Uri.EscapeDataString(part.MyProperty));
		XslCompiledTransform transform = new XslCompiledTransform();
		transform.Load(XmlReader.Create(new StringReader(part.XSLT)));
		StringWriter output = new StringWriter();
		transform.Transform(XmlReader.Create(new StringReader(xml)), null, output);
		weather = output.ToString();
	}
</script>
<%= weather %>
