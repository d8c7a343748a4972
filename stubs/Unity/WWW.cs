// Stand-in for Unity's UnityEngine.WWW: a real HTTP request through HttpClient (POST when a form is given); file:// reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();
		static readonly List<Task> sPending = new List<Task>();

		Task mTask;
		byte[] mBytes;
		string mError;
		Texture2D mTexture;

		public WWW(string url) : this(url, (byte[])null) { }

		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null) { }

		public WWW(string url, byte[] postData)
		{
			mTask = Task.Run(() => Fetch(url, postData));
			lock (sPending) sPending.Add(mTask);
		}

		// Waits up to the given real seconds for the requests in flight, so that a frame's step of game time is
		// not shorter in real time while the network is busy (EngineHost.Step).
		internal static void WaitPending(float seconds)
		{
			Task[] pending;
			lock (sPending)
			{
				sPending.RemoveAll(t => t.IsCompleted);
				pending = sPending.ToArray();
			}
			if (pending.Length > 0) Task.WaitAll(pending, TimeSpan.FromSeconds(seconds));
		}

		async Task Fetch(string url, byte[] postData)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = new Uri(url).LocalPath;
					if (File.Exists(path)) mBytes = File.ReadAllBytes(path);
					else mError = "Couldn't open file " + path;
					return;
				}
				HttpResponseMessage response;
				if (postData != null)
				{
					ByteArrayContent content = new ByteArrayContent(postData);
					content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					response = await sClient.PostAsync(url, content).ConfigureAwait(false);
				}
				else response = await sClient.GetAsync(url).ConfigureAwait(false);
				mBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				mError = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone { get { return mTask.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? mError : null; } }
		public byte[] bytes { get { return isDone && mBytes != null ? mBytes : new byte[0]; } }

		public string text { get { return TextAsset.Decode(bytes); } }

		public Texture2D texture
		{
			get
			{
				if (mTexture == null)
				{
					mTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
					if (isDone && mBytes != null) mTexture.LoadImage(mBytes);
				}
				return mTexture;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { if (isDone && mBytes != null) tex.LoadImage(mBytes); }

		public void Dispose() { }
	}
}
