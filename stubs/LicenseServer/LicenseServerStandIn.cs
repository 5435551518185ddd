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
		private int requests;

		public int Port { get; }
		/// <summary>Base address, e.g. http://127.0.0.1:5123 – the value for NORSAREL_LICENSE_SERVER.</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }
		/// <summary>Number of requests answered so far.</summary>
		public int Requests { get { return Volatile.Read(ref requests); } }

		private LicenseServerStandIn(HttpListener listener, int port)
		{
			this.listener = listener;
			Port = port;
			new Thread(Serve) { IsBackground = true, Name = "LicenseServerStandIn" }.Start();
		}

		/// <summary>Listens on 127.0.0.1:port; port 0 takes a free port.</summary>
		public static LicenseServerStandIn Start(int port = 0)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					l.Start();
					return new LicenseServerStandIn(l, p);
				}
				catch (HttpListenerException) when (port == 0 && attempt < 5)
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
				Interlocked.Increment(ref requests);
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

	internal static class Program
	{
		// dotnet run -- [port]   (no port or 0 = free port); stops on Ctrl+C
		private static int Main(string[] args)
		{
			int port = 0;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: LicenseServer [port]");
				return 2;
			}
			using (LicenseServerStandIn server = LicenseServerStandIn.Start(port))
			using (ManualResetEvent stop = new ManualResetEvent(false))
			{
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				Console.WriteLine(server.Url + "  (licence server stand-in, refuses every activation)");
				stop.WaitOne();
			}
			return 0;
		}
	}
}
