/*
 * Sends a GET request in a coroutine and reports the body through handlers on a Response returned
 * at once. The coroutine yields on the send before reading any handler, so handlers chained onto
 * the returned Response right after sendGetRequest are in place when the result arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace TapBattle.Networking
{
	public class Response
	{
		public OnSuccess onSuccess;

		
		public OnError onError;
		public System.Action DLG_OnError;

		public Response OnSuccess (OnSuccess onSuccess)
		{
			this.onSuccess = onSuccess;
			return this;
		}

		public Response OnError (OnError onError)
		{
			this.onError = onError;
			return this;
		}

		public Response OnError (System.Action onError)
		{
			this.DLG_OnError = onError;
			return this;
		}
	}

	public class NetworkRequest
	{
		public static Response sendGetRequest (MonoBehaviour monoBehaviour, string url)
		{
			Response apiResponse = new Response ();
			monoBehaviour.StartCoroutine (sendGetRequestCoroutine (url, apiResponse));
			return apiResponse;
		}

		private static IEnumerator sendGetRequestCoroutine (string url, Response response)
		{
			using UnityWebRequest www = UnityWebRequest.Get (url);
			yield return www.SendWebRequest ();

			// On error both handler kinds may fire, the one taking the error and body first; with
			// no handler set, the result is dropped.
			if (www.isNetworkError || www.isHttpError)
			{
				if (response.onError != null)
				{
					response.onError.Invoke(www.error, www.downloadHandler.text);
				}
				if (response.DLG_OnError != null)
				{
					response.DLG_OnError.Invoke();
				}
			}
			else
			{
				if (response.onSuccess != null)
				{
					response.onSuccess.Invoke (www.downloadHandler.text);
				}
			}
		}
	}
}
