// Stand-in for the vendor's licence server, which cannot be had here. It always refuses: every
// request (POST /activate or anything else) gets HTTP 403 with a short refusal text. It issues no
// licence and holds no key.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenseServer
{
	public sealed class LicenseServerStandIn : IDisposable
	{
		public const string RefusalText = "Activation refused (licence server stand-in, no licences are issued).";

		private readonly HttpListener listener;

		public int Port { get; }
		/// <summary>Base address, e.g. http://127.0.0.1:5123 – the value for NORSAREL_LICENSE_SERVER.</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		private LicenseServerStandIn(HttpListener listener, int port)
		{
			this.listener = listener;
			Port = port;
			new Thread(Serve) { IsBackground = true, Name = "LicenseServerStandIn" }.Start();
		}

		/// <summary>Listens on a free port of 127.0.0.1.</summary>
		public static LicenseServerStandIn Start()
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = FreePort();
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					l.Start();
					return new LicenseServerStandIn(l, p);
				}
				catch (HttpListenerException) when (attempt < 5)
				{
					// the free port was taken in between, try another
					l.Close();
				}
			}
		}

		private static int FreePort()
		{
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int p = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return p;
		}

		private void Serve()
		{
			byte[] text = Encoding.UTF8.GetBytes(RefusalText);
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch { return; }	// stopped
				try
				{
					ctx.Request.InputStream.CopyTo(System.IO.Stream.Null);
					ctx.Response.StatusCode = 403;
					ctx.Response.ContentType = "text/plain; charset=utf-8";
					ctx.Response.ContentLength64 = text.Length;
					ctx.Response.OutputStream.Write(text, 0, text.Length);
					ctx.Response.Close();
				}
				catch { }
			}
		}

		public void Dispose()
		{
			try { listener.Close(); } catch { }
		}
	}
}
