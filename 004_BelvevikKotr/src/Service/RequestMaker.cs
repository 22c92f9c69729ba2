/*
 * Runs HTTP requests as Unity WWW coroutines started through the injected coroutine starter, so
 * every public call returns at once and the result arrives later through a
 * ResponseHandlerDelegate. The POST and header-based GET paths copy the caller's headers and add
 * the session header when GameSessionId is non-empty. After the download finishes, a transport
 * error is logged and the handler gets the fixed ERROR_BODY instead of the response text. When
 * Utils.InFlashRuntime() is true, the handler gets a one-entry marker dictionary instead of the
 * response headers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Belvevik.Kotr.Utility.CrossPlatform;
using Belvevik.Lumberjack;
using UnityEngine;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Service
{
    /**
     * Contains networking functions to make http POST or GET requests and return generic responses.
     * 
     **/
	public class RequestMaker
	{
		/// <summary>
		/// Every request coroutine is started through this starter, so it must stay alive while
		/// requests are in flight.
		/// </summary>
		public ICoroutineStarter _monoBehaviour;
		private static string AUTH_HEADER = "X-AUTH-SESSION-ID";
		/// <summary>
		/// On any transport error, handlers receive this JSON text in place of the response text,
		/// so they parse error replies in a single shape.
		/// </summary>
		private static string ERROR_BODY =
			"{\"errors\":[{\"msg\":\"Failed to communicate with server.\",\"type\":\"general\"}]}";

		public RequestMaker(ICoroutineStarter monoBehaviour)
		{
			_monoBehaviour = monoBehaviour;
			GameSessionId = string.Empty;
		}

		/// <summary>
		/// Starts empty, so no auth header is sent until a session id is assigned. The POST path
		/// and the header-based GET path read it when the coroutine first runs.
		/// </summary>
		public string GameSessionId { get; set; }

		/// <summary>
		/// This is false for a null or empty id, matching the header checks below.
		/// </summary>
		public bool HasSession
		{
			get { return !string.IsNullOrEmpty(GameSessionId); }
		}

		/// <summary>
		/// The extra values reach the handler only when the POST succeeds and
		/// Utils.InFlashRuntime() is false. Every other outcome hands the handler an empty array.
		/// </summary>
		public void DoPost(string url, string requestBody, Dictionary<string, string> headers,
			ResponseHandlerDelegate responseHandler, params object[] values)
		{
			_monoBehaviour.StartCoroutine(PostCoroutine(url, requestBody, headers, responseHandler, values));	
		}

		public void DoGet(string url, string paramString, Dictionary<string, string> headers,
			ResponseHandlerDelegate responseHandler)
		{
			_monoBehaviour.StartCoroutine(GetCoroutine(url, paramString, headers, responseHandler));	
		}

        /// <summary>
        /// Sends no caller headers and no session header, so the URL must already carry everything
        /// the server needs.
        /// </summary>
        public void DoGetOnly(string urlWithParms, ResponseHandlerDelegate responseHandler)
        {
            _monoBehaviour.StartCoroutine(GetOnlyCoroutine(urlWithParms, responseHandler));
        }

		private IEnumerator PostCoroutine(string url, string requestBody, Dictionary<string, string> headers,
			ResponseHandlerDelegate responseHandler, params object[] values)
		{
			// WWW takes its headers as a Hashtable. The headers argument must be non-null, or the
			// foreach throws. Hashtable.Add throws if the caller already supplied the auth header
			// key while a session is set.
			Hashtable headerTable = new Hashtable();
			foreach (KeyValuePair<string, string> header in headers)
			{
				headerTable.Add(header.Key, header.Value);
			}
			if (!string.IsNullOrEmpty(GameSessionId))
			{
				headerTable.Add(AUTH_HEADER, GameSessionId);
			}

			// UTF8Encoding.GetBytes emits no byte order mark, so the body bytes are the plain
			// UTF-8 text. A null body throws here.
			UTF8Encoding encoding = new UTF8Encoding();
			WWW www = new WWW(url, encoding.GetBytes(requestBody), headerTable);

			// Suspends the coroutine until the download finishes, so error, text and headers are
			// populated below.
			yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Logger.LogCommand(LogLevel.ERROR, "Error making HTTP POST : " + www.error + " for " + www.url);
                // When Utils.InFlashRuntime() is true, the error string passed on is empty and the
                // headers are the marker dictionary. The handler then sees ERROR_BODY but not the
                // transport error text.
                if (!Utils.InFlashRuntime())
                    responseHandler.Invoke(ERROR_BODY, www.responseHeaders, www.error, new object[0]);
                else
                    responseHandler.Invoke(ERROR_BODY, new Dictionary<string, string> { { "IN", "FLASH" } }, string.Empty, new object[0]);
            }
            else
            {
                if (!Utils.InFlashRuntime())
                    responseHandler.Invoke(www.text, www.responseHeaders, www.error, values);
                else
                    responseHandler.Invoke(www.text, new Dictionary<string, string> { { "IN", "FLASH" } }, string.Empty, new object[0]);
            }
        }

        private IEnumerator GetOnlyCoroutine(string urlWithParms, ResponseHandlerDelegate responseHandler)
        {
            WWW www = null;
            // A URL-only WWW sends no body and no headers.
            www = new WWW(urlWithParms);

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Logger.LogCommand(LogLevel.ERROR,
                    string.Format("Error making HTTP GET (for Url: {1}) : {0}", www.error, urlWithParms));
                // On failure the server's response text, if any, is logged as well, even though
                // the handler only receives ERROR_BODY.
                Logger.LogCommand(LogLevel.ERROR, "More info : " + www.text);
                if (!Utils.InFlashRuntime())
                    responseHandler.Invoke(ERROR_BODY, www.responseHeaders, www.error, new object[0]);
                else
                    responseHandler.Invoke(ERROR_BODY, new Dictionary<string, string> { { "IN", "FLASH" } }, string.Empty, new object[0]);
            }
            else
            {
                if (!Utils.InFlashRuntime())
                    responseHandler.Invoke(www.text, www.responseHeaders, www.error, new object[0]);
                else
                    responseHandler.Invoke(www.text, new Dictionary<string, string> { { "IN", "FLASH" } }, string.Empty, new object[0]);
            }
        }

		/// <summary>
		/// The parameter string is sent as the body, and the caller's headers are sent with the
		/// session header.
		/// </summary>
		private IEnumerator GetCoroutine(string url, string paramString, Dictionary<string, string> headers,
			ResponseHandlerDelegate responseHandler)
		{
			Hashtable tableHeaders = new Hashtable();
			foreach (KeyValuePair<string, string> header in headers)
			{
				tableHeaders.Add(header.Key, header.Value);
			}
			if (!string.IsNullOrEmpty(GameSessionId))
			{
				tableHeaders.Add(AUTH_HEADER, GameSessionId);
			}

			UTF8Encoding encoding = new UTF8Encoding();
            WWW www = new WWW(url, encoding.GetBytes(paramString), tableHeaders);

			yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Logger.LogCommand(LogLevel.ERROR, string.Format("Error making HTTP GET (for Url: {1}) : {0} {2}", www.error, url, paramString));
                Logger.LogCommand(LogLevel.ERROR, "More info : " + www.text);
                if (!Utils.InFlashRuntime())
                    responseHandler.Invoke(ERROR_BODY, www.responseHeaders, www.error, new object[0]);
                else
                    responseHandler.Invoke(ERROR_BODY, new Dictionary<string, string> { { "IN", "FLASH" } }, string.Empty, new object[0]);
            }
            else
            {
                if (!Utils.InFlashRuntime())
                    responseHandler.Invoke(www.text, www.responseHeaders, www.error, new object[0]);
                else
                    responseHandler.Invoke(www.text, new Dictionary<string, string> { { "IN", "FLASH" } }, string.Empty, new object[0]);
            }
		}

		/// <summary>
		/// Resetting to empty stops the auth header being sent, and HasSession then reports
		/// false.
		/// </summary>
		public void InvalidateSession()
		{
			GameSessionId = string.Empty;
		}
	}
}
