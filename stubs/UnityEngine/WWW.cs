// Stand-in for the Unity engine's WWW and WWWForm: a real HTTP request (GET without a body, POST
// with one) that runs in the background while the frame loop polls isDone. A plain stand-in
// written from the game's calls, not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		volatile bool m_done;

		public string url;
		public string error;
		public byte[] bytes = new byte[0];
		/// The status line under "STATUS" ("HTTP/1.1 304 Not Modified"), then the response's
		/// headers; names match in any case.
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
			}
			foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>()) {
				if (header.Value == null) {
					continue;
				}
				if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
					if (request.Content != null) {
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				} else {
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			s_client.SendAsync(request).ContinueWith(task => {
				try {
					HttpResponseMessage response = task.Result;
					bytes = response.Content.ReadAsByteArrayAsync().Result;
					responseHeaders["STATUS"] = string.Format("HTTP/{0} {1} {2}", response.Version, (int)response.StatusCode, response.ReasonPhrase);
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers) {
						responseHeaders[header.Key] = string.Join(", ", header.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers) {
						responseHeaders[header.Key] = string.Join(", ", header.Value);
					}
					if ((int)response.StatusCode >= 400) {
						error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
					}
				} catch (Exception e) {
					error = (e.InnerException ?? e).Message;
				}
				m_done = true;
			});
		}

		public bool isDone { get { return m_done; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return !m_done; } }

		public void Dispose() { }
	}

	/// Fields as application/x-www-form-urlencoded, or multipart/form-data once binary data is added.
	public class WWWForm
	{
		readonly List<string[]> m_fields = new List<string[]>();
		readonly List<KeyValuePair<string[], byte[]>> m_files = new List<KeyValuePair<string[], byte[]>>();
		readonly string m_boundary = "----form" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { m_fields.Add(new string[] { fieldName, value ?? "" }); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_files.Add(new KeyValuePair<string[], byte[]>(new string[] { fieldName, fileName, mimeType }, contents));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = m_files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + m_boundary;
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				if (m_files.Count == 0) {
					List<string> pairs = new List<string>();
					foreach (string[] entry in m_fields) {
						pairs.Add(Uri.EscapeDataString(entry[0]) + "=" + Uri.EscapeDataString(entry[1]));
					}
					return Encoding.UTF8.GetBytes(string.Join("&", pairs));
				}
				MemoryStream stream = new MemoryStream();
				foreach (string[] entry in m_fields) {
					Write(stream, "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + entry[0] + "\"\r\n\r\n" + entry[1] + "\r\n");
				}
				foreach (KeyValuePair<string[], byte[]> file in m_files) {
					Write(stream, "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Key[0] + "\"; filename=\"" + file.Key[1] + "\"\r\nContent-Type: " + file.Key[2] + "\r\n\r\n");
					stream.Write(file.Value, 0, file.Value.Length);
					Write(stream, "\r\n");
				}
				Write(stream, "--" + m_boundary + "--\r\n");
				return stream.ToArray();
			}
		}

		static void Write(Stream stream, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			stream.Write(b, 0, b.Length);
		}
	}
}
