using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json.Linq;
using QuaroNor;

namespace Tests
{
    /// <summary>The server stand-in (stubs/ParseServer) in process, and the game pointed at it.</summary>
    public static class Backend
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>Starts the server on a free port and sets the game's server URL (RemoteConfig parseURL) to it; Stop() it at the end.</summary>
        public static ParseServer.Server StartServer()
        {
            var server = new ParseServer.Server();
            server.Start(0);
            object settings = Settings;
            settings.GetType().GetField("parseURL").SetValue(settings, server.ParseUrl);
            return server;
        }

        /// <summary>RemoteConfig keeps the settings file's values in a private object: that object.</summary>
        public static object Settings => typeof(RemoteConfig).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RemoteConfig.getInstance());

        /// <summary>Calls a cloud function with form fields (name, value, name, value ...), as the game does; gives "result".</summary>
        public static JToken Call(this ParseServer.Server server, string function, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            HttpResponseMessage reply = http.PostAsync(server.ParseUrl + "/functions/" + function, new FormUrlEncodedContent(form)).Result;
            return JObject.Parse(reply.Content.ReadAsStringAsync().Result)["result"];
        }

        /// <summary>Signs a Facebook user up directly on the server; gives the user's objectId.</summary>
        public static string SignUp(this ParseServer.Server server, string name, string country, string facebookId)
        {
            return (string)server.Call("signup", "displayName", name, "providerId", "Facebook", "providerUid", facebookId,
                "username", name, "facebookId", facebookId, "country", country)["user"]["objectId"];
        }
    }
}
