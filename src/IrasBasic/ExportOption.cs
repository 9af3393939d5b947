/*
 * Holds one export format (type, file extension, description, MIME type), read from or written to
 * JSON under the lower-case names given in the attributes.
 */
using System;

using Newtonsoft.Json;

namespace IrasBasic
{
    public class ExportOption
    {
        [JsonProperty(PropertyName = "type")]
        public string type;

        [JsonProperty(PropertyName = "extension")]
        public string extension;

        [JsonProperty(PropertyName = "description")]
        public string description;

        [JsonProperty(PropertyName = "mime")]
        public string mime;

        /// <summary>
        /// Fields start empty, so properties absent from the JSON stay empty strings rather than
        /// null.
        /// </summary>
        public ExportOption()
        {
            this.type = String.Empty;
            this.extension = String.Empty;
            this.description = String.Empty;
            this.mime = String.Empty;
        }

        public override string ToString()
        {
            return "Option [type=" + this.type +
                " extension=" + this.extension +
                " description=" + this.description +
                " mimeType=" + this.mime +
                "]";
        }
    }
}
