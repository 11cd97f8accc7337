// Stand-in for Vexe (BaseScriptableObject and the inspector attributes Show, Display, PerItem,
// Whitespace): the attributes only decorate members for the editor's inspector.
using System;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    public class BaseScriptableObject : ScriptableObject
    {
    }

    [Flags] public enum Seq { None = 0, LineNumbers = 1, Filter = 2 }

    public static class ItemAttr
    {
        public const string Whitespace = "Whitespace";
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class ShowAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayAttribute : Attribute { public DisplayAttribute(Seq seqOptions) { } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PerItemAttribute : Attribute { public PerItemAttribute(params string[] attributes) { } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class WhitespaceAttribute : Attribute { public WhitespaceAttribute(float top) { } }
}
