// Stand-in for the Unity engine, written from what src/ calls: a terrain whose alpha maps the host
// sets with SetAlphamaps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        /// <summary>[y, x, layer], as GetAlphamaps returns it.</summary>
        float[,,] m_Alphamaps = new float[0, 0, 0];

        public Vector3 size { get; set; }
        public int alphamapWidth => m_Alphamaps.GetLength(1);
        public int alphamapHeight => m_Alphamaps.GetLength(0);

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var map = new float[height, width, m_Alphamaps.GetLength(2)];
            Copy(m_Alphamaps, x, y, map, 0, 0, width, height);
            return map;
        }

        /// <summary>Writes the map at (x, y), growing the alpha maps to hold it.</summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            var old = m_Alphamaps;
            m_Alphamaps = new float[Math.Max(old.GetLength(0), y + map.GetLength(0)),
                                    Math.Max(old.GetLength(1), x + map.GetLength(1)),
                                    Math.Max(old.GetLength(2), map.GetLength(2))];
            Copy(old, 0, 0, m_Alphamaps, 0, 0, old.GetLength(1), old.GetLength(0));
            Copy(map, 0, 0, m_Alphamaps, x, y, map.GetLength(1), map.GetLength(0));
        }

        static void Copy(float[,,] from, int fromX, int fromY, float[,,] to, int toX, int toY, int width, int height)
        {
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int n = 0; n < Math.Min(from.GetLength(2), to.GetLength(2)); n++)
                        to[toY + j, toX + i, n] = from[fromY + j, fromX + i, n];
        }
    }

    public class Terrain : Behaviour
    {
        internal static readonly List<Terrain> s_Enabled = new List<Terrain>();

        /// <summary>The first enabled terrain.</summary>
        public static Terrain activeTerrain => s_Enabled.Find(t => t);

        public TerrainData terrainData { get; set; }

        void OnEnable() => s_Enabled.Add(this);
        void OnDisable() => s_Enabled.Remove(this);
    }
}
