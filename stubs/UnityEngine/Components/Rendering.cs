// Stand-in for the Unity engine, written from what src/ calls: textures with a pixel buffer,
// sprites, materials, mesh renderers, particle systems and halos (nothing is drawn).
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    /// <summary>Pixels are kept row by row from the bottom, x + y * width.</summary>
    public class Texture2D : Object
    {
        readonly Color[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color[] GetPixels(int miplevel = 0) => (Color[])m_Pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_Pixels, m_Pixels.Length);
        public void Apply() { }
    }

    public class Sprite : Object { }

    public class Material : Object { }

    public class MeshRenderer : Component
    {
        Material[] m_Materials = new Material[0];

        public Material[] materials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
    }

    public class ParticleSystem : Component
    {
        Color m_StartColor = Color.white;
        bool m_Emitting = true;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public Color startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get => m_System.m_Emitting; set => m_System.m_Emitting = value; }
        }
    }

    /// <summary>Found by GetComponent("Halo"); src sets its members through reflection.</summary>
    public class Halo : Behaviour
    {
        public float size { get; set; }
    }
}
