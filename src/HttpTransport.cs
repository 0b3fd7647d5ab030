/*
 * Runs WWW requests as coroutines on this MonoBehaviour. Each StartRequestProcess overload builds
 * the request and starts RequestProcessor, which polls until the request finishes, times out or
 * fails. processCallback gets the request on every poll and once more when it is done. After that,
 * completeCallback or errorCallback reports the outcome, if it is not null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class HttpTransport : MonoBehaviour
{
	#region Getters

	public float requestUploadProgress { get; private set; }
	public float requestDownloadProgress { get; private set; }

    #endregion

    #region Public Methods

    public void StartRequestProcess(string url, Action<System.Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        WWW request = new WWW(url);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
    }

    /// <summary>
    /// A null body with headers makes WWW send a GET; the form overloads send a POST.
    /// </summary>
    public void StartRequestProcess(string url, Dictionary<string, string> headers, Action<System.Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        WWW request = new WWW(url, null, headers);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
	}

    public void StartRequestProcess(string url, WWWForm form, Action<System.Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        WWW request = new WWW(url, form);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
	}

    public void StartRequestProcess(string url, WWWForm form, Dictionary<string, string> headers, Action<System.Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    { 
        WWW request = new WWW(url, form.data, headers);
        StartCoroutine(RequestProcessor(request, errorCallback, processCallback, completeCallback));
    }

    #endregion

    #region Request Processor

    /// <summary>
    /// Polls every 0.2 s and gives up after 30 s. Both limits use scaled game time, so with
    /// Time.timeScale at zero the request is not polled again and never times out.
    /// </summary>
    public IEnumerator RequestProcessor(WWW request, Action<System.Exception> errorCallback, Action<WWW> processCallback, Action<WWW> completeCallback)
    {
        Debug.Log(string.Format("{0} - {1}: start new request for URL: {2}", DateTime.Now.ToString("HH:mm:ss:fff"), GetType().Name, request.url));
		float startTime = Time.time;
        while (!request.isDone)
        {
            if (Time.time > startTime + 30)
			{
				Debug.LogError(string.Format("{0} - {1}: request error, message: \"{2}\"", DateTime.Now.ToString("HH:mm:ss:fff"), GetType().Name, "request timeout"));
				request.Dispose();
				if (errorCallback != null)
					errorCallback(new System.Exception("Request timeout"));
				yield break;
			}
			if (processCallback != null)
				processCallback(request);
			yield return new WaitForSeconds(0.2f);
		}
		if (processCallback != null)
			processCallback(request);
		StringBuilder headers = new StringBuilder();
		// Response headers are gathered only for the log lines.
		foreach (var header in request.responseHeaders)
		{
			headers.AppendLine(string.Format("{0}:{1}", header.Key, header.Value));
		}
		yield return new WaitForSeconds(0.2f);
		// A successful request is handed to completeCallback without being disposed. The timeout
		// and error paths dispose it before calling errorCallback.
		if (string.IsNullOrEmpty(request.error))
		{
			Debug.Log(string.Format("{0} - {1}: request successfully completed!\nHEADERS:\n{2}", DateTime.Now.ToString("HH:mm:ss:fff"), GetType().Name, headers.ToString()));
			if (completeCallback != null)
				completeCallback(request);
		}
		else
		{
			Debug.LogError(string.Format("{0} - {1}: request error, message: \"{2}\" response headers: {3}", 
				DateTime.Now.ToString("HH:mm:ss:fff"), GetType().Name, request.error, headers.ToString()));
			string error = request.error;
			try
			{
				// Tries to read the body as a JSON HttpError for a clearer message. If the body
				// does not parse, the transport's own error text is reported.
				HttpError errorMessage = LitJson.JsonMapper.ToObject<HttpError>(request.text);
				error = errorMessage.error;
			}
			catch (System.Exception e)
			{
                Debug.Log(e);
			}
			finally
			{
				request.Dispose();
				if (errorCallback != null)
				    errorCallback(new System.Exception(error));
			}
		}
	}

    #endregion
}
