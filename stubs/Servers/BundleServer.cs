// Stand-in for the game's bundle server: serves the files of one folder (the manifest and the level bundles) on 127.0.0.1 only.
using System;
using System.IO;
using System.Net;

namespace Servers
{
	public class BundleServer : LocalServer
	{
		private readonly string root;

		public BundleServer(int port, string folder)
		{
			root = Path.GetFullPath(folder);
			Listen(port);
		}

		protected override void Answer(HttpListenerContext context)
		{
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
		}
	}
}
