// Stand-in for the Unity engine, written from what src/ calls: inspector attributes (no effect here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    /// <summary>AddComponent adds these types first when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] m_Types;
        public RequireComponent(Type type) { m_Types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { m_Types = new[] { type, type2 }; }
        public RequireComponent(Type type, Type type2, Type type3) { m_Types = new[] { type, type2, type3 }; }
    }
}
