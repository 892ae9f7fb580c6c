/*
 * Defines the attribute that marks fields and properties for the tweak panel, along with the
 * reflection helpers the panel uses: a color-name parser and get and set by member name on an
 * object's runtime type. Min and Max stay at 0 unless they are set, and the panel treats equal
 * values as having no explicit range.
 */
using System;
using System.Reflection;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec.Tweaks
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TweakableAttribute : Attribute
    {
        /// <summary>
        /// When true, this member is merged across all instances of its declaring type into a
        /// single row.
        /// </summary>
        public bool Static = false;
        public string Color = "black";
        public string Prefix = string.Empty;
        public float Min { get; set; }
        public float Max { get; set; }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Looks up a static Color property by its lowercased name, so "Magenta" yields
        /// Color.magenta. An unknown name, a null string or any other failure yields black.
        /// </summary>
        public static Color ToColor(this string color)
        {
            try {
                return (Color)typeof(Color).GetProperty(color.ToLowerInvariant()).GetValue(null, null);
            }catch{
                return Color.black;
            }
        }
    }

    public static class MemberInfoExtensions
    {
        /// <summary>
        /// Resolves the member by name on the target's runtime type, including non-public instance
        /// members, so one MemberInfo can be reused on every object in a list.
        /// </summary>
        public static object GetValue<T>(this T x, object target) where T : MemberInfo
        {
            BindingFlags flags = ((x is FieldInfo) ? BindingFlags.GetField :
                                ((x is PropertyInfo) ? BindingFlags.GetProperty : 0)) |
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            return target.GetType().InvokeMember(x.Name, flags, null, target, null);
        }

        public static void SetValue<T>(this T x, object target, object value) where T : MemberInfo
        {
            object[] args = { value };
            BindingFlags flags = ((x is FieldInfo) ? BindingFlags.SetField :
                                ((x is PropertyInfo) ? BindingFlags.SetProperty : 0)) |
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            target.GetType().InvokeMember(x.Name, flags, null, target, args);
        }

        public static Type GetUnderlyingType(this MemberInfo member)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Method:
                    return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
                default:
                    throw new ArgumentException
                    (
                    "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
                    );
            }
        }
    }
}
