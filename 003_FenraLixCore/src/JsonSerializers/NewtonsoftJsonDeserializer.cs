/*
 * Adapts Newtonsoft.Json to RestSharp's deserializer and serializer interfaces, turning response
 * bodies into objects and objects into JSON text. Both directions share one JsonSerializer with
 * default settings, which is created lazily on first use.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.IO;

// ReSharper disable once CheckNamespace
namespace FenraLix.Core.JsonSerializers
{
    public class NewtonsoftJsonDeserializer : IDeserializer, ISerializer
    {
        private JsonSerializer serializer;

        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string DateFormat { get; set; }

        public string ContentType { get; set; }

        public T Deserialize<T>(IRestResponse response)
        {
            if (serializer == null)
            {
                serializer = new JsonSerializer();
            }

            // Reads the whole response body as text; a null Content makes the StringReader
            // constructor throw.
            using var stringReader = new StringReader(response.Content);
            using var jsonTextReader = new JsonTextReader(stringReader);
            return serializer.Deserialize<T>(jsonTextReader);
        }

        public string Serialize(object obj)
        {
            if (serializer == null)
            {
                serializer = new JsonSerializer();
            }

            using var stringWriter = new StringWriter();
            using var jsonTextWriter = new JsonTextWriter(stringWriter);
            // The output is compact, unindented JSON, because no formatting option is set.
            serializer.Serialize(jsonTextWriter, obj);

            return stringWriter.ToString();
        }
    }
}
