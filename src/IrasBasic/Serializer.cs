using Newtonsoft.Json;

namespace IrasBasic
{
    /// <summary>
    /// Turns the JSON strings in the box's info answer into objects.
    /// </summary>
    internal static class Serializer
    {
        internal static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
