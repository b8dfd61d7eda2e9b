// Stand-in for the game's time server: answers every GET with the current unix time in whole seconds, on 127.0.0.1 only.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers
{
	public class TimeServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		/// <summary>Seconds added to the real clock, so that a test can let days pass.</summary>
		public long offsetSeconds;

		/// <summary>While false the server answers 503, as a server that is down.</summary>
		public bool answering = true;

		public int requests;

		public TimeServer(int port)
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				Interlocked.Increment(ref requests);
				if (answering)
				{
					byte[] body = Encoding.ASCII.GetBytes((DateTimeOffset.UtcNow.ToUnixTimeSeconds() + offsetSeconds).ToString());
					context.Response.ContentType = "text/plain";
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				else
				{
					context.Response.StatusCode = 503;
				}
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
