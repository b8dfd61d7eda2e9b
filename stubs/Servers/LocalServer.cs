// Stand-in for the game's servers: the listener loop they share, on 127.0.0.1 only.
using System;
using System.Net;
using System.Threading;

namespace Servers
{
	public abstract class LocalServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		public int requests;

		/// <summary>Called last by the server's constructor, once what Answer reads is set.</summary>
		protected void Listen(int port)
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>Answers one request; the response is closed after.</summary>
		protected abstract void Answer(HttpListenerContext context);

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				Interlocked.Increment(ref requests);
				Answer(context);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
