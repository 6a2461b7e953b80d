// Stand-in for the Unity engine (UnityEngine attributes: SerializeField, Header, RequireComponent …): markers with no behaviour but RequireComponent.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    /// <summary>
    /// The header text is dropped in this stub, whereas Unity keeps it in the attribute's header
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } }
    [AttributeUsage(AttributeTargets.Field)] public class InspectorNameAttribute : PropertyAttribute { public InspectorNameAttribute(string displayName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
