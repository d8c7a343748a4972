// Stand-in for the game's server over HTTP: an HttpListener on 127.0.0.1 that hands the client's posted packets
// (form field "Packet") and crash reports (POST /report) to the Store, and answers GET /systemtime with its clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
	public class StandIn
	{
		private HttpListener mListener;
		private Store mStore;

		public Store store { get { return mStore; } }
		public string url { get; private set; }

		public StandIn(string dataPath)
		{
			mStore = new Store(dataPath);
		}

		// Listens at the port, or at a free one when it is 0: a free port that another program takes before the
		// listener binds it is passed over for the next.
		public void Start(int port)
		{
			for(int attempt = 1; ; attempt++)
			{
				url = "http://127.0.0.1:" + (port != 0 ? port : FreePort());
				mListener = new HttpListener();
				mListener.Prefixes.Add(url + "/");
				try
				{
					mListener.Start();
					break;
				}
				catch(HttpListenerException) when(port == 0 && attempt < 10)
				{
				}
			}
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Stop()
		{
			mListener.Close();
		}

		private void Serve()
		{
			while(true)
			{
				HttpListenerContext context;
				try
				{
					context = mListener.GetContext();
				}
				catch(Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.TrimEnd('/');
			string reply = null;
			lock(mStore)
			{
				if(request.HttpMethod == "GET" && path == "/systemtime")
				{
					reply = "\"" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"";
				}
				else if(request.HttpMethod == "POST")
				{
					Dictionary<string, string> form = ReadForm(request);
					string packet;
					if(path == "/report")
					{
						reply = mStore.Report(form);
					}
					else if(form.TryGetValue("Packet", out packet))
					{
						reply = mStore.Answer(packet);
					}
				}
			}
			Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + (reply == null ? " refused" : ""));
			try
			{
				context.Response.StatusCode = reply == null ? 400 : 200;
				byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "bad request");
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch(HttpListenerException)
			{
				// The client went away before the reply.
			}
		}

		// The fields of an application/x-www-form-urlencoded body.
		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
			foreach(string field in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = field.Split('=', 2);
				form[Unescape(pair[0])] = pair.Length > 1 ? Unescape(pair[1]) : "";
			}
			return form;
		}

		private static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}
	}
}
