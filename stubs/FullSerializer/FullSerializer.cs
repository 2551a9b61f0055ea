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

    /// <summary>The game does not read the result.</summary>
    public struct fsResult { }

    public static class fsJsonParser
    {
        public static fsData Parse(string input) { return new fsData(JToken.Parse(input)); }
    }

    public class fsSerializer
    {
        /// <summary>Data that does not fit leaves the instance as it was.</summary>
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            try
            {
                instance = data.token.ToObject<T>();
            }
            catch (Exception)
            {
            }
            return new fsResult();
        }
    }
}
