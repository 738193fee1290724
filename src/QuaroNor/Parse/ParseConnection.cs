/*
 * Wraps calls to named cloud functions. Each overload creates a Response, hands it with the
 * parameters to ParseCloud.instance, and returns that same object, so what the caller sees in it
 * depends on how ParseCloud fills it.
 */
using System.Collections.Generic;
using TapBattle.Networking;


namespace QuaroNor.Parse {

	public class ParseConnection
	{
		public static Response sendRequest(string cloudFunction, string key1, System.Object value1)
		{
			var response = new Response();
			// Values are sent as their ToString text, so a null value throws
			// NullReferenceException before any request.
			ParseCloud.instance.sendRequest(cloudFunction, new Dictionary<string, string>{
				{key1, value1.ToString()}
			}, response);

			return response;
		}

        public static Response sendRequest(string cloudFunction, string key1, System.Object value1, string key2, System.Object value2)
        {
            var response = new Response();
            // If key1 equals key2, the initializer's Add throws ArgumentException.
            ParseCloud.instance.sendRequest(cloudFunction, new Dictionary<string, string>{
                {key1, value1.ToString()},
                {key2, value2.ToString()}
            }, response);

            return response;
        }

		/// <summary>
		/// formFields defaults to null and is passed through unchanged.
		/// </summary>
		public static Response sendRequest(string cloudFunction, 
                                           Dictionary<string, string> formFields = null)
		{
			var response = new Response();
			ParseCloud.instance.sendRequest(cloudFunction, formFields, response);
			return response;
		}

		/// <summary>
		/// Sends a JSON string through the upload handler path instead of form fields.
		/// </summary>
		public static Response sendRequestWithUploadHandler(string cloudFunction,
                                                            string jsonParams)
		{
			var response = new Response();
			ParseCloud.instance.sendRequestWithUploadHandler(cloudFunction, jsonParams, response);
			return response;
		}





	}
}
