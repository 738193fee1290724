/*
 * Calls server cloud functions over HTTP from a persistent Unity component. Callers reach it
 * through the static instance, and each public method hands the work to a coroutine. The coroutine
 * builds the URL from the remote config base and posts either form fields or a raw JSON body with
 * the two Parse headers. It then waits for the reply and invokes the success or error callback of
 * the given Response.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using TapBattle.Networking;
using System;

namespace QuaroNor.Parse {


	public class ParseCloud : MonoBehaviour {

		/// <summary>
		/// Set only in Start, so it stays null until this component's Start has run, and earlier
		/// callers get a null reference.
		/// </summary>
		internal static ParseCloud instance;

		// Use this for initialization
		void Start () 
		{
			// Keeps the object alive across scene loads, so requests started in one scene still
			// finish and the instance stays valid.
			DontDestroyOnLoad (gameObject);
			instance = this;
		}

    internal void sendRequest(string cloudFunction, Dictionary<string, string> formFields, Response response)
		{
			StartCoroutine(internalSendRequest(cloudFunction, formFields, response));
		}



    private IEnumerator internalSendRequest(string cloudFunction, Dictionary<string, string> formFields, Response response)
		{
			var env = RemoteConfig.getInstance().getParseURL();
			// The base URL is read again on every call, so a changed remote config takes effect on
			// the next request. The function name goes after the functions path segment.
			var url = env + "/functions/" + cloudFunction;
			using var request = UnityWebRequest.Post(url, formFields);

			request.SetRequestHeader("X-Parse-Application-Id", "YOUR_PARSE_APP_ID");
			request.SetRequestHeader("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");

			yield return request.SendWebRequest();
      
			// Network and HTTP failures both go to onError with the error text and whatever body
			// the server sent. A null Response or callback drops the outcome without notice.
			if (request.isNetworkError || request.isHttpError)
			{
				if (response != null && response.onError != null)
				{
					response.onError(request.error, request.downloadHandler.text);
				}
			}
			else
			{
				if (response != null && response.onSuccess != null)
					response.onSuccess(request.downloadHandler.text);
			}
		}

		internal void sendRequestWithUploadHandler(string cloudFunction, string jsonParams, Response response)
		{
			StartCoroutine(internalSendRequestWithUploadHandler(cloudFunction, jsonParams, response));
		}

        private IEnumerator internalSendRequestWithUploadHandler(string cloudFunction, string jsonParams, Response response)
		{
			var env = RemoteConfig.getInstance().getParseURL();
			var url = env + "/functions/" + cloudFunction;

			// The form body from this overload is replaced just below by the JSON upload handler.
			using var request = UnityWebRequest.Post(url, "POST");

			request.SetRequestHeader("X-Parse-Application-Id", "YOUR_PARSE_APP_ID");
			request.SetRequestHeader("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");

			var jsonByte = getBytes(jsonParams);
			UploadHandlerRaw uploadHandler = new UploadHandlerRaw(jsonByte);
			uploadHandler.contentType = "application/json";
			// The handler created by Post is disposed before being replaced, so its native buffer
			// is released.
			request.uploadHandler.Dispose();
			request.uploadHandler = uploadHandler;

			yield return request.SendWebRequest();



			if (request.isNetworkError || request.isHttpError)
			{
				if (response != null && response.onError != null)
				{
					response.onError(request.error, request.downloadHandler.text);
				}
			}
			else
			{
				if (response != null && response.onSuccess != null)
				{
                    // Unlike the form-field path, exceptions thrown by the success callback are
                    // caught and logged here instead of ending the coroutine.
                    try{
					response.onSuccess(request.downloadHandler.text);
                    }
                    catch(Exception e){
                        Debug.LogError("ParseCloud error: " + e.Message);
                    }

				}

			}
		}

		/// <summary>
		/// Encodes as UTF-8, so non-ASCII characters in the JSON reach the server as valid bytes.
		/// </summary>
		protected static byte[] getBytes(string str)
		{

			return System.Text.Encoding.UTF8.GetBytes(str);
		}
	}
}
