using System;
using System.IO;
using System.Text.RegularExpressions;
using BrariTro.Example;
using Xunit;

// A site of the tests' own: the example's assemblies, views, Global.asax and web.config (pointed at a
// quote and weather stand-in of its own on port 8091), its own data, and a page for each test.
public class TestSite
{
	/// <summary>
	/// A new GUID in the folder name keeps each run's site apart from earlier ones.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "braritro-" + Guid.NewGuid().ToString("N"));
	readonly Host host;
	/// <summary>
	/// Counts pages so that each Render writes a new file (page1.aspx, page2.aspx and so on) and
	/// leaves earlier tests' pages as they are.
	/// </summary>
	int pages;

	public TestSite()
	{
		// The example folder is found four levels above the test assembly's output folder, so this
		// depends on the build's folder layout.
		string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example");
		foreach (string folder in new[] { "bin", "_layouts" })
		{
			Directory.CreateDirectory(Path.Combine(dir, folder));
			foreach (string file in Directory.GetFiles(Path.Combine(example, folder)))
				File.Copy(file, Path.Combine(dir, folder, Path.GetFileName(file)));
		}
		File.Copy(Path.Combine(example, "Global.asax"), Path.Combine(dir, "Global.asax"));
		File.WriteAllText(Path.Combine(dir, "web.config"), File.ReadAllText(Path.Combine(example, "web.config")).Replace(":8081/", ":8091/"));
		Directory.CreateDirectory(Path.Combine(dir, "App_Data"));
		Directory.CreateDirectory(Path.Combine(dir, "teams"));
		// day(n) gives today plus n days at 09:00 in sortable form, so the Today event shows as
		// 09:00.
		Func<int, string> day = days => DateTime.Today.AddDays(days).AddHours(9).ToString("s");
		// Ann's name parses to text holding a raw <b> tag, which checks encoding. Owners, Members
		// and Eve all hold permissions on the root web, which makes Eve its one explicit user,
		// while /teams has only Members. The five events straddle today so that a limit of three
		// keeps Today, Soon and Later. The Red view selects only a.png.
		File.WriteAllText(Path.Combine(dir, "App_Data/SharePoint.xml"), @"<site>
			<user id='1' name='Ann &lt;b&gt;Lee' /><user id='2' name='Bob' /><user id='3' name='Eve' />
			<group id='10' name='Owners' users='1' /><group id='11' name='Members' users='2' />
			<web url='/'>
				<permission member='10' /><permission member='11' /><permission member='3' />
				<list title='Events'>
					<item Title='Later' EventDate='" + day(5) + @"' /><item Title='Past' EventDate='" + day(-1) + @"' />
					<item Title='Last' EventDate='" + day(9) + @"' /><item Title='Soon' EventDate='" + day(2) + @"' />
					<item Title='Today' EventDate='" + day(0) + @"' />
				</list>
				<list title='Pictures'>
					<view name='Red' field='Tag' value='red' />
					<item Url='Pictures/a.png' Tag='red' /><item Url='Pictures/b.png' Tag='blue' />
				</list>
			</web>
			<web url='/teams'><permission member='11' /></web>
		</site>");
		File.WriteAllText(Path.Combine(dir, "quotes.csv"), "AAA,10.50,+0.25\nBBB,7.00,-1.10\n");
		File.WriteAllText(Path.Combine(dir, "weather.xml"), "<forecasts><weather zip='12345'><place>Springfield</place><temperature>64</temperature><conditions>Rain</conditions></weather></forecasts>");
		// Serves quotes.csv and weather.xml from this folder, the only known zipcode being 12345.
		Services.Start("http://127.0.0.1:8091/", dir);
		// The host is created last, once bin and web.config are in place, since ASP.NET ends the
		// site's domain when either changes.
		host = Host.Create(dir);
	}

	// Serves a page in the given folder that holds the markup in its form.
	public string Render(string markup, string folder = "")
	{
		// With folder "teams/" the page is, for example, teams/page3.aspx, which SPContext places
		// in the /teams web.
		string page = folder + "page" + ++pages + ".aspx";
		File.WriteAllText(Path.Combine(dir, page), "<%@ Page Language=\"C#\" %><form runat=\"server\">" + markup + "</form>");
		return host.Process(page, "", new Uri("http://127.0.0.1:8080/"));
	}
}

public class WebPartTests : IClassFixture<TestSite>
{
	/// <summary>
	/// Loads the XSLT into the part with ID W at Page_Init, so the weather tests must use that ID.
	/// </summary>
	const string SetXslt = "<script runat=\"server\">void Page_Init() { W.XSLT = System.IO.File.ReadAllText(Server.MapPath(\"~/_layouts/weather.xslt\")); }</script>";
	readonly TestSite site;

	public WebPartTests(TestSite site)
	{
		this.site = site;
	}

	[Fact]
	public void UsersListsGroupsWithTheirUsersThenExplicitUsersEncoded()
	{
		string html = site.Render("<bt:UsersWebpart ID=\"U\" runat=\"server\" />");
		// Each group's link is followed by its users, indented; the raw tag must not come through.
		Assert.Contains("<a href=\"http://127.0.0.1:8080/_layouts/people.aspx?MembershipGroupId=10\"><b>Owners</b></a><br>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"http://127.0.0.1:8080/_layouts/userdisp.aspx?Force=True&ID=1\">Ann &lt;b&gt;Lee</a>", html);
		Assert.Contains("MembershipGroupId=11\"><b>Members</b></a><br>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<a href=\"http://127.0.0.1:8080/_layouts/userdisp.aspx?Force=True&ID=2\">Bob</a>", html);
		// Eve holds a permission by herself, not through a group, so she comes under Explicit
		// Users.
		Assert.Contains("<br><u>Explicit Users</u><br><a href=\"http://127.0.0.1:8080/_layouts/userdisp.aspx?Force=True&ID=3\">Eve</a>", html);
		Assert.DoesNotContain("Ann <b>", html);
	}

	[Fact]
	public void UsersHasNoExplicitUsersWhenOnlyGroupsHoldPermissions()
	{
		// In /teams only Members holds a permission, so neither Owners nor an explicit user should
		// appear.
		string html = site.Render("<bt:UsersWebpart ID=\"U\" runat=\"server\" />", "teams/");
		Assert.Contains("MembershipGroupId=11\"><b>Members</b>", html);
		Assert.DoesNotContain("Owners", html);
		Assert.DoesNotContain("Explicit Users", html);
	}

	[Fact]
	public void CalendarListsTheNextEventsSoonestFirstWithTodayOnTodayColor()
	{
		string html = site.Render("<bt:CalendarWebpart ID=\"C\" runat=\"server\" ListName=\"Events\" EventNumber=\"3\" TodayColor=\"#ff0000\" />");
		Assert.Matches("<tr style=\"background-color:#ff0000\">\\s*<td><b>Today</b></td>\\s*<td>" + DateTime.Today.ToString("ddd d MMM yyyy") + "</td>\\s*<td>09:00</td>", html);
		// Only the Today row is colored. Past lies before today and Last is the fourth upcoming
		// event, beyond EventNumber 3.
		Assert.Single(Regex.Matches(html, "background-color"));
		Assert.True(html.IndexOf("Today") < html.IndexOf("Soon") && html.IndexOf("Soon") < html.IndexOf("Later"));
		Assert.DoesNotContain("Past", html);
		Assert.DoesNotContain("Last", html);
	}

	[Fact]
	public void CalendarWithoutListNamePromptsForThisPartsToolPane()
	{
		Assert.Contains("MSOTlPn_ShowToolPane2Wrapper('Edit', this, 'C')\">open the tool pane</a>", site.Render("<bt:CalendarWebpart ID=\"C\" runat=\"server\" />"));
	}

	[Fact]
	public void CalendarWithAMissingListShowsTheErrorAlone()
	{
		// The message is the one SPListCollection's indexer throws for an unknown title.
		Assert.Contains("<div class=\"webpart\">List 'Nope' does not exist on this web.</div>", site.Render("<bt:CalendarWebpart ID=\"C\" runat=\"server\" ListName=\"Nope\" />"));
	}

	[Fact]
	public void PicturesShowsTheLibraryAtImageHeight()
	{
		string html = site.Render("<bt:ImageGalleryPart ID=\"P\" runat=\"server\" Library=\"Pictures\" Slideshowmode=\"false\" ImageHeight=\"77\" />");
		Assert.Contains("<img src=\"http://127.0.0.1:8080/Pictures/a.png\" height=\"77\" />", html);
		Assert.Contains("<img src=\"http://127.0.0.1:8080/Pictures/b.png\" height=\"77\" />", html);
		Assert.DoesNotContain("setInterval", html);
	}

	[Fact]
	public void PicturesOfANamedViewAreOnlyThoseItSelects()
	{
		string html = site.Render("<bt:ImageGalleryPart ID=\"P\" runat=\"server\" Library=\"Pictures\" CurrentView=\"Red\" />");
		Assert.Contains("Pictures/a.png", html);
		Assert.DoesNotContain("Pictures/b.png", html);
	}

	[Fact]
	public void SlideshowShowsOnePictureAndMovesOnEveryThreeSecondsAtLeast()
	{
		string html = site.Render("<bt:ImageGalleryPart ID=\"P\" runat=\"server\" Library=\"Pictures\" DelaySeconds=\"1\" />");
		// Without ImageHeight the pictures are 120 high. Only the first picture shows, and the
		// rest are hidden.
		Assert.Contains("Pictures/a.png\" height=\"120\" />", html);
		Assert.Contains("Pictures/b.png\" height=\"120\" style=\"display:none\" />", html);
		// A DelaySeconds of 1 still yields a 3000 ms interval.
		Assert.Matches("setInterval\\([^<]*\\}, 3000\\);", html);
	}

	[Fact]
	public void StockShowsEachSymbolsPriceAndChangeAndReloadsEveryInterval()
	{
		string html = site.Render("<bt:StockWebpart ID=\"S\" runat=\"server\" MyProperty=\"aaa, BBB\" Interval=\"30\" />");
		Assert.Contains("<tr><td>AAA</td><td align=\"right\">10.50</td><td align=\"right\">+0.25</td></tr>", html);
		Assert.Contains("<tr><td>BBB</td><td align=\"right\">7.00</td><td align=\"right\">-1.10</td></tr>", html);
		Assert.Contains("location.reload(); }, '30' * 1000);", html);
	}

	[Fact]
	public void StockWithoutIntervalReloadsEvery100Seconds()
	{
		Assert.Contains("location.reload(); }, '100' * 1000);", site.Render("<bt:StockWebpart ID=\"S\" runat=\"server\" MyProperty=\"AAA\" />"));
	}

	[Fact]
	public void WeatherWritesTheZipcodesWeatherThroughTheXslt()
	{
		string html = site.Render(SetXslt + "<bt:WeatherWebpart ID=\"W\" runat=\"server\" MyProperty=\"12345\" />");
		Assert.Contains("<div><b>Springfield</b><br>64°F, Rain</div>", html);
	}

	[Fact]
	public void WeatherWithoutZipcodePromptsForThisPartsToolPane()
	{
		Assert.Contains("MSOTlPn_ShowToolPane2Wrapper('Edit', this, 'W')\">open the tool pane</a>", site.Render(SetXslt + "<bt:WeatherWebpart ID=\"W\" runat=\"server\" />"));
	}

	[Fact]
	public void WeatherOfAnUnknownZipcodeShowsTheErrorAlone()
	{
		Assert.Matches("<div class=\"webpart\">[^<]*404[^<]*</div>", site.Render(SetXslt + "<bt:WeatherWebpart ID=\"W\" runat=\"server\" MyProperty=\"99999\" />"));
	}
}
