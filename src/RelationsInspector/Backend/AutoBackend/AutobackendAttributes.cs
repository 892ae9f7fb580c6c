/*
 * Declares three marker attributes with no members, one for classes and two for fields or
 * properties, so only their presence carries meaning.
 */
using System;

namespace RelationsInspector.Backend.AutoBackend
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoBackendAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RelatedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RelatingAttribute : Attribute
    {
    }
}
