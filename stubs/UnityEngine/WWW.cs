// Stand-in for the Unity engine: WWW as a real HTTP request (HttpClient) that finishes on a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Starts the request at once on a background task (http(s) through HttpClient, file:// from
	/// disk); isDone becomes true once the answer is in and at least one frame (Engine.Step) has begun
	/// since the request was made.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		readonly int m_StartFrame;
		readonly System.Threading.Tasks.Task m_Task;
		byte[] m_Bytes;
		string m_Error;
		bool m_Disposed;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			m_StartFrame = Time.frameCount;
			System.Threading.Interlocked.Increment(ref s_Pending);
			m_Task = Fetch(url, postData, headers);
		}

		static int s_Pending;

		// Requests whose answer has not come in yet.
		internal static int Pending
		{
			get { return System.Threading.Volatile.Read(ref s_Pending); }
		}

		async System.Threading.Tasks.Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri;
				if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
				{
					await System.Threading.Tasks.Task.Yield();
					m_Bytes = System.IO.File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
				{
					if (postData != null)
						req.Content = new ByteArrayContent(postData);
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage resp = await s_Client.SendAsync(req).ConfigureAwait(false))
					{
						byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						m_Bytes = body;
						if (!resp.IsSuccessStatusCode)
							m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_Bytes = new byte[0];
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				System.Threading.Interlocked.Decrement(ref s_Pending);
			}
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return !m_Disposed && m_Task.IsCompleted && Time.frameCount > m_StartFrame; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public float progress
		{
			// progress is only ever 0 or 1 in this stub, unlike Unity, which reports fractions
			// while the download runs.
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		public void Dispose()
		{
			// Dispose here only sets a flag that keeps isDone false from then on, and the
			// background request runs on; Unity aborts the request instead.
			m_Disposed = true;
		}
	}
}
