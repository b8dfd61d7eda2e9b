// Stand-in for the game's bundle server: serves the files of one folder (the manifest and the level bundles) on 127.0.0.1 only.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Servers
{
	public class BundleServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string root;

		public int requests;

		public BundleServer(int port, string folder)
		{
			root = Path.GetFullPath(folder);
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
				string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
				if (path.StartsWith(root) && File.Exists(path))
				{
					byte[] body = File.ReadAllBytes(path);
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				else
				{
					context.Response.StatusCode = 404;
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
