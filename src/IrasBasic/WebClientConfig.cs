/*
 * Holds a JSON-mapped web client entry with name, version and url; absent properties keep empty
 * strings and the version default from IntConstants.
 */
using Newtonsoft.Json;

namespace IrasBasic
{
    sealed class WebClientConfig
    {
        [JsonProperty(PropertyName = "name")]
        public string name;

        [JsonProperty(PropertyName = "version")]
        public int version;

        [JsonProperty(PropertyName = "url")]
        public string url;

        public WebClientConfig()
        {
            this.name = string.Empty;
            this.version = IntConstants.Get(6145);
            this.url = string.Empty;
        }
    }
}
