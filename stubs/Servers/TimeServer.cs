// Stand-in for the game's time server: answers every GET with the current unix time in whole seconds, on 127.0.0.1 only.
using System;
using System.Net;
using System.Text;

namespace Servers
{
	public class TimeServer : LocalServer
	{
		/// <summary>Seconds added to the real clock, so that a test can let days pass.</summary>
		public long offsetSeconds;

		/// <summary>While false the server answers 503, as a server that is down.</summary>
		public bool answering = true;

		public TimeServer(int port)
		{
			Listen(port);
		}

		protected override void Answer(HttpListenerContext context)
		{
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
		}
	}
}
