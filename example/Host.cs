// Serves the example site over HTTP on 127.0.0.1 through ASP.NET's own hosting: it does SharePoint's
// part of hosting the web parts and no more. Pages go through ASP.NET, picture files are sent as they are.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace BrariTro.Example
{
	public class Host : MarshalByRefObject
	{
		public static Host Create(string siteDir)
		{
			return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Path.GetFullPath(siteDir));
		}

		public string Process(string page, string query, Uri url)
		{
			StringWriter output = new StringWriter();
			HttpRuntime.ProcessRequest(new WorkerRequest(page, query, output, url));
			return output.ToString();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		// Gives ASP.NET the host and port that the browser asked, so that the addresses built from the
		// request point back at this server, and the whole page path, which Mono's SimpleWorkerRequest
		// would cut at its first '/' into page and path info.
		class WorkerRequest : SimpleWorkerRequest
		{
			readonly string page;
			readonly Uri url;

			public WorkerRequest(string page, string query, TextWriter output, Uri url) : base(page, query, output)
			{
				this.page = page;
				this.url = url;
			}

			public override string GetFilePath()
			{
				return "/" + page;
			}

			public override string GetPathInfo()
			{
				return "";
			}

			public override string GetKnownRequestHeader(int index)
			{
				return index == HeaderHost ? url.Host : base.GetKnownRequestHeader(index);
			}

			public override int GetLocalPort()
			{
				return url.Port;
			}
		}

		static void Main(string[] args)
		{
			string siteDir = args.Length > 0 ? args[0] : "example";
			Host host = Create(siteDir);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:8080/");
			listener.Start();
			Console.WriteLine("Serving " + siteDir + " on http://127.0.0.1:8080/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string page = context.Request.Url.AbsolutePath.TrimStart('/');
				string file = Path.Combine(siteDir, page);
				string type = MimeMapping.GetMimeMapping(file);
				byte[] body;
				if (type.StartsWith("image/") && File.Exists(file))
				{
					context.Response.ContentType = type;
					body = File.ReadAllBytes(file);
				}
				else
				{
					context.Response.ContentType = "text/html; charset=utf-8";
					string query = context.Request.Url.Query.TrimStart('?');
					page = page == "" ? "default.aspx" : page;
					string html;
					try
					{
						html = host.Process(page, query, context.Request.Url);
					}
					catch (AppDomainUnloadedException)
					{
						// ASP.NET ends the site's domain when its bin or web.config changes: start it anew.
						host = Create(siteDir);
						html = host.Process(page, query, context.Request.Url);
					}
					body = Encoding.UTF8.GetBytes(html);
				}
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
	}
}
