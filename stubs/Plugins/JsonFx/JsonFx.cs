// Stand-in for JsonFx (the build shipped in Pathfinding.Serialization.JsonFx): JSON to and from the game's data
// classes, handed on to Newtonsoft.Json. Public fields (and properties) are read and written, enums as their names
// (names or numbers are read), members missing on either side are skipped, and a JSON null leaves a member at its
// default.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pathfinding.Serialization.JsonFx
{
    public static class JsonReader
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        public static T Deserialize<T>(string value) => JsonConvert.DeserializeObject<T>(value, Settings);
    }

    public static class JsonWriter
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
        };

        public static string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);
    }
}
