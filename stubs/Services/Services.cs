// Stand-in for the outside stock quote and weather services that the stock and weather views ask:
// not those services, a small HTTP server on 127.0.0.1 that answers from the data files beside it,
// quotes.csv (symbol,price,change) and weather.xml, read anew for each request.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public static class Services
{
	public static void Start(string prefix, string dataDir)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		new Thread(() => { while (true) Answer(listener.GetContext(), dataDir); }) { IsBackground = true }.Start();
	}

	// GET /quotes?s=SYMBOL,SYMBOL answers a line symbol,price,change for each symbol;
	// GET /weather?zip=ZIPCODE answers that zipcode's weather element, or 404.
	static void Answer(HttpListenerContext context, string dataDir)
	{
		string body;
		if (context.Request.Url.AbsolutePath == "/quotes")
		{
			string[] quotes = File.ReadAllLines(Path.Combine(dataDir, "quotes.csv"));
			body = string.Join("\n", (context.Request.QueryString["s"] ?? "").Split(',')
				.Select(s => s.Trim().ToUpperInvariant()).Where(s => s != "")
				.Select(s => quotes.FirstOrDefault(q => q.StartsWith(s + ",")) ?? s + ",N/A,N/A"));
		}
		else
		{
			XElement weather = XElement.Load(Path.Combine(dataDir, "weather.xml")).Elements()
				.FirstOrDefault(w => (string)w.Attribute("zip") == context.Request.QueryString["zip"]);
			if (weather == null)
				context.Response.StatusCode = 404;
			body = weather == null ? "No weather for this zipcode." : weather.ToString();
		}
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static void Main(string[] args)
	{
		Start("http://127.0.0.1:8081/", args.Length > 0 ? args[0] : "stubs/Services");
		Console.WriteLine("Quote and weather stand-in on http://127.0.0.1:8081/");
		Thread.Sleep(Timeout.Infinite);
	}
}
