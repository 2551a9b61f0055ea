// Stand-in for the FullSerializer library: parses JSON and deserializes it, dictionaries
// included, by handing on to Newtonsoft.Json.
using System;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public class fsData
    {
        internal readonly JToken token;
        internal fsData(JToken token) { this.token = token; }
    }

    public struct fsResult
    {
        public Exception AsException;
        public bool Succeeded { get { return AsException == null; } }
        public bool Failed { get { return AsException != null; } }
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string input) { return new fsData(JToken.Parse(input)); }
    }

    public class fsSerializer
    {
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            try
            {
                instance = data.token.ToObject<T>();
                return new fsResult();
            }
            catch (Exception e)
            {
                return new fsResult { AsException = e };
            }
        }
    }
}
