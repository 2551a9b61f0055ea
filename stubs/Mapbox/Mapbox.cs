// Stand-in for the Mapbox map renderer: AbstractMap centres on the device location (in Web
// Mercator metres, at a fixed WorldRelativeScale) and re-centres as the device moves, shifting
// its own transform so that what is spawned under it keeps its place while the player stays at
// the world origin. Conversions and VectorExtensions do the real Mercator maths both ways.
using System;
using UnityEngine;
using Mapbox.Unity.Utilities;

namespace Mapbox.Utils
{
    public struct Vector2d
    {
        public double x, y;
        public Vector2d(double x, double y) { this.x = x; this.y = y; }
        public static Vector2d operator -(Vector2d a, Vector2d b) { return new Vector2d(a.x - b.x, a.y - b.y); }
        public static Vector2d operator +(Vector2d a, Vector2d b) { return new Vector2d(a.x + b.x, a.y + b.y); }
        public static Vector2d operator *(Vector2d a, double d) { return new Vector2d(a.x * d, a.y * d); }
    }
}

namespace Mapbox.Json
{
    /// <summary>Mapbox's bundled JSON library, handing on to Newtonsoft.Json.</summary>
    public static class JsonConvert
    {
        public static T DeserializeObject<T>(string value) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value); }
    }
}

namespace Mapbox.Unity.MeshGeneration.Factories
{
    /// <summary>The map's tile factories; the stand-in map draws no tiles.</summary>
    public abstract class AbstractTileFactory : MonoBehaviour { }
}

namespace Mapbox.Unity.Utilities
{
    using Mapbox.Utils;

    public static class Conversions
    {
        const double EarthRadius = 6378137;
        const double OriginShift = Math.PI * EarthRadius;

        /// <summary>Latitude and longitude to Web Mercator metres (x east, y north).</summary>
        public static Vector2d LatLonToMeters(double lat, double lon)
        {
            double x = lon * OriginShift / 180;
            double y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) / (Math.PI / 180) * OriginShift / 180;
            return new Vector2d(x, y);
        }

        /// <summary>Web Mercator metres back to (latitude, longitude).</summary>
        public static Vector2d MetersToLatLon(Vector2d m)
        {
            double lon = m.x / OriginShift * 180;
            double lat = 180 / Math.PI * (2 * Math.Atan(Math.Exp(m.y / OriginShift * 180 * Math.PI / 180)) - Math.PI / 2);
            return new Vector2d(lat, lon);
        }

        public static Vector2d GeoToWorldPosition(double lat, double lon, Vector2d refPoint, float scale = 1)
        {
            return (LatLonToMeters(lat, lon) - refPoint) * scale;
        }
    }

    public static class VectorExtensions
    {
        public static Vector3 ToVector3xz(this Vector2d v) { return new Vector3((float)v.x, 0, (float)v.y); }

        /// <summary>A world position back to (latitude, longitude).</summary>
        public static Vector2d GetGeoPosition(this Vector3 position, Vector2d refPoint, float scale = 1)
        {
            return Conversions.MetersToLatLon(new Vector2d(position.x, position.z) * (1.0 / scale) + refPoint);
        }
    }
}

namespace Mapbox.Unity.Map
{
    using Mapbox.Utils;

    public class AbstractMap : MonoBehaviour
    {
        /// <summary>World units per Mercator metre.</summary>
        const float worldRelativeScale = 1f;

        Vector2d center;
        bool centred;

        public Vector2d CenterMercator { get { return center; } }
        public float WorldRelativeScale { get { return centred ? worldRelativeScale : 0f; } }

        void Update()
        {
            if (Input.location.status != LocationServiceStatus.Running) return;
            LocationInfo here = Input.location.lastData;
            Vector2d now = Conversions.LatLonToMeters(here.latitude, here.longitude);
            if (centred && now.x == center.x && now.y == center.y) return;
            if (centred) transform.position = transform.position - ((now - center) * worldRelativeScale).ToVector3xz();
            center = now;
            centred = true;
        }
    }
}
