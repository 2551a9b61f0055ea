// Stand-in for the Parse backend and its client SDK: a local server that keeps users, objects
// and the app config (under "_Config") in one JSON data file (ParseServer.DataFile; a new file
// starts from parse-seed.json), and the client classes the game calls. Calls answer at once with
// completed tasks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        public string ClassName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; private set; }
    }

    public class ParseException : Exception
    {
        public enum ErrorCode { ObjectNotFound = 101 }

        public ParseException(ErrorCode code, string message) : base(message) { Code = code; }

        public ErrorCode Code { get; private set; }
    }

    public struct ParseGeoPoint
    {
        public ParseGeoPoint(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>The great-circle distance.</summary>
        public ParseGeoDistance DistanceTo(ParseGeoPoint point)
        {
            double d2r = Math.PI / 180, dLat = (point.Latitude - Latitude) * d2r, dLon = (point.Longitude - Longitude) * d2r;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Latitude * d2r) * Math.Cos(point.Latitude * d2r) * Math.Pow(Math.Sin(dLon / 2), 2);
            return new ParseGeoDistance(2 * Math.Asin(Math.Min(1, Math.Sqrt(a))));
        }
    }

    public struct ParseGeoDistance
    {
        const double EarthMeanRadiusKilometers = 6371.0;

        public ParseGeoDistance(double radians) { Radians = radians; }
        public double Radians { get; private set; }
        public double Kilometers { get { return Radians * EarthMeanRadiusKilometers; } }
        public static ParseGeoDistance FromKilometers(double kilometers) { return new ParseGeoDistance(kilometers / EarthMeanRadiusKilometers); }
    }

    /// <summary>The stand-in server: one JSON file of rows by class name and objectId.</summary>
    public static class ParseServer
    {
        static readonly object gate = new object();
        static readonly Random rnd = new Random();

        /// <summary>While set, queries get no answer, as from a server that is down.</summary>
        public static bool NotAnswering { get; set; }

        /// <summary>The data file; a setting of the host names it.</summary>
        public static string DataFile { get; set; } = "parse-data.json";

        /// <summary>A fresh start of the client against that data file: nobody is signed in.</summary>
        public static void Start(string dataFile)
        {
            DataFile = dataFile;
            NotAnswering = false;
            ParseUser.CurrentUser = null;
        }

        public static string SeedFile { get { return Path.Combine(AppContext.BaseDirectory, "parse-seed.json"); } }

        internal static JObject Load()
        {
            string path = File.Exists(DataFile) ? DataFile : SeedFile;
            return JObject.Parse(File.ReadAllText(path));
        }

        internal static void Store(JObject db)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(DataFile));
            Directory.CreateDirectory(dir);
            File.WriteAllText(DataFile, db.ToString());
        }

        internal static T Change<T>(Func<JObject, T> change)
        {
            lock (gate)
            {
                JObject db = Load();
                T result = change(db);
                Store(db);
                return result;
            }
        }

        internal static JObject Table(JObject db, string className)
        {
            if (!(db[className] is JObject table)) db[className] = table = new JObject();
            return table;
        }

        internal static IEnumerable<KeyValuePair<string, JObject>> Rows(string className)
        {
            lock (gate)
            {
                JObject table = Load()[className] as JObject ?? new JObject();
                return table.Properties().Select(p => new KeyValuePair<string, JObject>(p.Name, (JObject)p.Value)).ToList();
            }
        }

        internal static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            lock (rnd) return new string(Enumerable.Range(0, 10).Select(i => chars[rnd.Next(chars.Length)]).ToArray());
        }
    }

    public class ParseObject
    {
        static readonly Dictionary<string, Type> subclasses = new Dictionary<string, Type>();

        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly HashSet<string> dirtyKeys = new HashSet<string>();

        /// <summary>As in the SDK, a subclass must be registered before it is used.</summary>
        public ParseObject()
        {
            ClassName = ClassNameOf(GetType());
            if (GetType() != typeof(ParseObject) && GetType() != typeof(ParseUser) && !subclasses.ContainsKey(ClassName))
                throw new ArgumentException("Type " + GetType().Name + " is not registered as a ParseObject subclass");
        }

        public string ClassName { get; internal set; }
        public string ObjectId { get; set; }

        public bool IsDirty { get { return ObjectId == null || dirtyKeys.Count > 0; } }

        internal static string ClassNameOf(Type type)
        {
            ParseClassNameAttribute a = type.GetCustomAttribute<ParseClassNameAttribute>();
            return a != null ? a.ClassName : type == typeof(ParseUser) ? "_User" : type.Name;
        }

        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            subclasses[ClassNameOf(typeof(T))] = typeof(T);
        }

        internal static ParseObject Create(string className, string objectId)
        {
            Type type = className == "_User" ? typeof(ParseUser) : subclasses.TryGetValue(className, out Type t) ? t : typeof(ParseObject);
            ParseObject o = (ParseObject)Activator.CreateInstance(type);
            o.ClassName = className;
            o.ObjectId = objectId;
            return o;
        }

        protected T GetProperty<T>(string propertyName)
        {
            TryGetValue(propertyName, out T value);
            return value;
        }

        protected void SetProperty<T>(T value, string propertyName) { this[propertyName] = value; }

        public virtual object this[string key]
        {
            get { return data[key]; }
            set { data[key] = value; dirtyKeys.Add(key); }
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            result = default(T);
            if (!data.TryGetValue(key, out object v) || v == null) return false;
            result = (T)Convert(v, typeof(T));
            return true;
        }

        static object Convert(object v, Type type)
        {
            if (type.IsInstanceOfType(v)) return v;
            if (v is IEnumerable list && !(v is string) && type.IsGenericType)
            {
                Type element = type.GetGenericArguments()[0];
                IList converted = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in list) converted.Add(Convert(item, element));
                return converted;
            }
            return System.Convert.ChangeType(v, Nullable.GetUnderlyingType(type) ?? type);
        }

        IList<object> ListOf(string key)
        {
            return data.TryGetValue(key, out object v) && v is IEnumerable e && !(v is string)
                ? e.Cast<object>().ToList() : new List<object>();
        }

        /// <summary>Each list operation stores a new list under the key.</summary>
        public void AddToList(string key, object value) { AddRangeToList(key, new[] { value }); }

        public void AddRangeToList<T>(string key, IEnumerable<T> values)
        {
            // The SDK sends an add operation that the server applies to the list it holds. This
            // stub extends the local copy instead, and saving writes the whole list, replacing
            // whatever list the row held.
            IList<object> list = ListOf(key);
            foreach (T v in values) list.Add(v);
            this[key] = list;
        }

        public void RemoveAllFromList<T>(string key, IEnumerable<T> values)
        {
            List<object> remove = values.Cast<object>().ToList();
            this[key] = ListOf(key).Where(v => !remove.Any(r => Equals(r, v))).ToList();
        }

        public void Increment(string key)
        {
            // The SDK sends an increment that the server applies to its stored number. This stub
            // adds one to the local value and saves the total, so the saved number replaces the
            // row's number rather than adding to it.
            this[key] = data.TryGetValue(key, out object v) && v != null ? System.Convert.ToInt64(v) + 1 : 1L;
        }

        public Task SaveAsync()
        {
            // Only a ParseException comes back as a faulted task. Any other exception, such as a
            // file error from the data file, is thrown straight out of the call, whereas the SDK
            // faults the returned task.
            try
            {
                Save();
                return Task.CompletedTask;
            }
            catch (ParseException e)
            {
                return Task.FromException(e);
            }
        }

        internal void Save()
        {
            foreach (object v in data.Values)
                if (v is ParseObject pointed && pointed.ObjectId == null) pointed.Save();
            ParseServer.Change(db =>
            {
                JObject table = ParseServer.Table(db, ClassName);
                JObject row;
                if (ObjectId == null)
                {
                    ObjectId = ParseServer.NewId();
                    table[ObjectId] = row = new JObject();
                    foreach (string key in data.Keys) dirtyKeys.Add(key);
                }
                else if ((row = table[ObjectId] as JObject) == null)
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                foreach (string key in dirtyKeys) row[key] = Encode(data[key]);
                return row;
            });
            dirtyKeys.Clear();
        }

        public Task DeleteAsync()
        {
            // A missing row gives no error here, because the result of Remove is dropped. The
            // Parse server answers the deletion of an unknown object with an object-not-found
            // error.
            ParseServer.Change(db => ParseServer.Table(db, ClassName).Remove(ObjectId));
            return Task.CompletedTask;
        }

        internal static JToken Encode(object v)
        {
            if (v == null) return JValue.CreateNull();
            if (v is ParseObject o) return new JObject { ["__type"] = "Pointer", ["className"] = o.ClassName, ["objectId"] = o.ObjectId };
            if (v is ParseGeoPoint g) return new JObject { ["__type"] = "GeoPoint", ["latitude"] = g.Latitude, ["longitude"] = g.Longitude };
            if (v is IEnumerable e && !(v is string)) return new JArray(e.Cast<object>().Select(Encode));
            return JToken.FromObject(v);
        }

        internal static object Decode(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Null: return null;
                case JTokenType.Array: return t.Select(Decode).ToList();
                case JTokenType.Object:
                    if ((string)t["__type"] == "Pointer") return Create((string)t["className"], (string)t["objectId"]);
                    if ((string)t["__type"] == "GeoPoint") return new ParseGeoPoint((double)t["latitude"], (double)t["longitude"]);
                    return t.ToObject<Dictionary<string, object>>();
                default: return ((JValue)t).Value;
            }
        }

        internal void Fill(JObject row)
        {
            data.Clear();
            foreach (JProperty p in row.Properties()) data[p.Name] = Decode(p.Value);
            dirtyKeys.Clear();
        }

        internal static bool SameValue(object stored, object wanted)
        {
            if (wanted is ParseObject po) return stored is ParseObject so && so.ObjectId == po.ObjectId && so.ObjectId != null;
            if (stored == null || wanted == null) return stored == null && wanted == null;
            if (stored is IConvertible && wanted is IConvertible && !(stored is string) && !(wanted is string) && !(stored is bool))
                return System.Convert.ToDouble(stored) == System.Convert.ToDouble(wanted);
            return Equals(stored, wanted);
        }
    }

    public class ParseUser : ParseObject
    {
        public static ParseUser CurrentUser { get; internal set; }

        /// <summary>Fails with "Invalid username/password." unless the pair matches a stored user.</summary>
        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            foreach (KeyValuePair<string, JObject> row in ParseServer.Rows("_User"))
                if ((string)row.Value["username"] == username && (string)row.Value["password"] == password)
                {
                    ParseUser user = (ParseUser)Create("_User", row.Key);
                    user.Fill(row.Value);
                    user.data.Remove("password");
                    CurrentUser = user;
                    return Task.FromResult(user);
                }
            return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password."));
        }

        public static Task LogOutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }
    }

    public class ParseQuery<T> where T : ParseObject, new()
    {
        readonly List<Func<JObject, bool>> constraints = new List<Func<JObject, bool>>();
        readonly List<string> includes = new List<string>();
        string orderKey;
        int limit = 100;

        public ParseQuery() { }

        ParseQuery(ParseQuery<T> source, Func<JObject, bool> constraint)
        {
            constraints.AddRange(source.constraints);
            includes.AddRange(source.includes);
            orderKey = source.orderKey;
            limit = source.limit;
            if (constraint != null) constraints.Add(constraint);
        }

        /// <summary>Highest first, by the number under the key.</summary>
        public ParseQuery<T> OrderByDescending(string key)
        {
            return new ParseQuery<T>(this, null) { orderKey = key };
        }

        public ParseQuery<T> Limit(int count)
        {
            return new ParseQuery<T>(this, null) { limit = count };
        }

        /// <summary>The object a pointer under the key points at comes back filled.</summary>
        public ParseQuery<T> Include(string key)
        {
            ParseQuery<T> query = new ParseQuery<T>(this, null);
            query.includes.Add(key);
            return query;
        }

        string ClassName { get { return ParseObject.ClassNameOf(typeof(T)); } }

        /// <summary>Values match by value; a ParseObject matches a pointer to the same objectId.</summary>
        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            // On the Parse server, equality against an array field matches an array that contains
            // the value. Here a stored list is compared through Equals, so it never matches a
            // single value.
            return new ParseQuery<T>(this, row => row[key] != null && ParseObject.SameValue(ParseObject.Decode(row[key]), value));
        }

        /// <summary>Rows whose geo point under the key lies within that distance of the point.</summary>
        public ParseQuery<T> WhereWithinDistance(string key, ParseGeoPoint point, ParseGeoDistance maxDistance)
        {
            // The SDK sends this as a near-sphere query, whose results come back nearest first.
            // Here matching rows keep the data file's order unless OrderByDescending sets one.
            return new ParseQuery<T>(this, row => ParseObject.Decode(row[key] ?? JValue.CreateNull()) is ParseGeoPoint g && g.DistanceTo(point).Radians <= maxDistance.Radians);
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return new ParseQuery<T>(this, row => row[key] == null || !ParseObject.SameValue(ParseObject.Decode(row[key]), value));
        }

        List<T> Run()
        {
            List<T> found = new List<T>();
            IEnumerable<KeyValuePair<string, JObject>> rows = ParseServer.Rows(ClassName).Where(row => constraints.All(c => c(row.Value)));
            if (orderKey != null) rows = rows.OrderByDescending(row => row.Value[orderKey] == null ? double.MinValue : (double)row.Value[orderKey]);
            foreach (KeyValuePair<string, JObject> row in rows.Take(limit))
            {
                T o = new T();
                o.ObjectId = row.Key;
                o.Fill(row.Value);
                // Each include key is looked up as a single top-level key, so a dotted path, which
                // the SDK follows through nested pointers, fills nothing here.
                foreach (string key in includes)
                    if (o.data.TryGetValue(key, out object v) && v is ParseObject pointed
                        && ParseServer.Rows(pointed.ClassName).FirstOrDefault(r => r.Key == pointed.ObjectId).Value is JObject pointedRow)
                        pointed.Fill(pointedRow);
                found.Add(o);
            }
            return found;
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return ParseServer.NotAnswering ? new TaskCompletionSource<IEnumerable<T>>().Task : Task.FromResult<IEnumerable<T>>(Run());
        }

        public Task<T> FirstAsync()
        {
            T first = Run().FirstOrDefault();
            return first != null ? Task.FromResult(first)
                : Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query."));
        }

        public Task<T> GetAsync(string objectId)
        {
            T found = new ParseQuery<T>(this, null) { limit = int.MaxValue }.Run().FirstOrDefault(o => o.ObjectId == objectId);
            return found != null ? Task.FromResult(found)
                : Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found."));
        }
    }

    /// <summary>The app's config, kept in the data file under "_Config".</summary>
    public class ParseConfig
    {
        readonly JObject values;

        ParseConfig(JObject values) { this.values = values; }

        public static Task<ParseConfig> GetAsync()
        {
            return ParseServer.NotAnswering ? new TaskCompletionSource<ParseConfig>().Task
                : Task.FromResult(new ParseConfig(ParseServer.Load()["_Config"] as JObject ?? new JObject()));
        }

        /// <summary>Throws KeyNotFoundException for a key the config lacks.</summary>
        public T Get<T>(string key)
        {
            if (values[key] == null) throw new KeyNotFoundException(key);
            return values[key].ToObject<T>();
        }
    }

    public static class ParseExtensions
    {
        public static Task SaveAllAsync<T>(this IEnumerable<T> objects) where T : ParseObject
        {
            try
            {
                foreach (T o in objects) o.Save();
                return Task.CompletedTask;
            }
            catch (ParseException e)
            {
                return Task.FromException(e);
            }
        }
    }
}
