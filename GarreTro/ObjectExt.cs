/*
 * Classifies a value or a Type (numeric, string, bool, date and similar) and wraps many flags of
 * the value's runtime Type, then offers As<T> to convert an object to T. Object overloads test the
 * boxed runtime value with 'is' patterns. Type overloads go through Type.GetTypeCode, so the two
 * kinds can disagree, for example on enums. As<T> returns the value directly when it already is a
 * T, parses strings through Convert.ChangeType with an integer path for bool, and otherwise hands
 * the value itself to Convert.ChangeType.
 */
using System;
using System.Collections.Generic;

namespace GarreTro
{
    public static class ObjectExt
    {
        /// <summary>
        /// Tests the boxed runtime type, so a boxed enum or char gives false here, and so does
        /// null.
        /// </summary>
        public static bool pelravel_IsIntegral(this object val) =>
            val is sbyte || val is byte ||
            val is short || val is ushort ||
            val is int || val is uint ||
            val is long || val is ulong;

        /// <summary>
        /// Type.GetTypeCode reports an enum's underlying type code, so enum types count as integral
        /// here even though the object overload rejects boxed enums; Nullable&lt;int&gt; reports
        /// TypeCode.Object and is rejected.
        /// </summary>
        public static bool pelravel_IsIntegral(this Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// decimal counts as floating point alongside float and double.
        /// </summary>
        public static bool pelravel_IsFloatingPoint(this object val) =>
            val is float || val is double || val is decimal;

        public static bool pelravel_IsFloatingPointType(this Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default: return false;
            }
        }

        public static bool pelravel_IsNumeric(this object val) =>
            pelravel_IsIntegral(val) || pelravel_IsFloatingPoint(val);

        public static bool pelravel_IsNumeric(this Type t) =>
            pelravel_IsIntegral(t) || pelravel_IsFloatingPointType(t);

        public static bool pelravel_IsString(this object val) =>
            val is string;

        /// <summary>
        /// A null Type yields TypeCode.Empty, so this and the other TypeCode checks return false
        /// for null rather than throwing.
        /// </summary>
        public static bool pelravel_IsString(this Type t) =>
            Type.GetTypeCode(t) == TypeCode.String;

        public static bool pelravel_IsBool(this object val) =>
            val is bool;

        public static bool pelravel_IsBool(this Type t) =>
            Type.GetTypeCode(t) == TypeCode.Boolean;

        /// <summary>
        /// This and each GetType-based check below need a non-null val; of the object overloads
        /// that don't use 'is', only pelravel_IsEmpty accepts null.
        /// </summary>
        public static bool pelravel_IsEnum(this object val) =>
            val.GetType().IsEnum;

        /// <summary>
        /// val must be an enum value, since Type.IsEnumDefined throws ArgumentException for other
        /// types; only declared values count, so a flags combination such as 3 built from 1 and 2
        /// gives false.
        /// </summary>
        public static bool pelravel_IsEnumDefined(this object val) =>
            val.GetType().IsEnumDefined(val);

        public static bool pelravel_IsClass(this object val) =>
            val.GetType().IsClass;

        public static bool pelravel_IsArray(this object val) =>
            val.GetType().IsArray;

        public static bool pelravel_IsAbstract(this object val) =>
            val.GetType().IsAbstract;

        public static bool pelravel_IsValueType(this object val) =>
            val.GetType().IsValueType;

        public static bool pelravel_IsByRef(this object val) =>
            val.GetType().IsByRef;

        public static bool pelravel_IsCOMObject(this object val) =>
            val.GetType().IsCOMObject;

        public static bool pelravel_IsConstructedGenericType(this object val) =>
            val.GetType().IsConstructedGenericType;

        public static bool pelravel_IsContextful(this object val) =>
            val.GetType().IsContextful;

        public static bool pelravel_IsGenericParameter(this object val) =>
            val.GetType().IsGenericParameter;

        public static bool pelravel_IsGenericType(this object val) =>
            val.GetType().IsGenericType;

        public static bool pelravel_IsImport(this object val) =>
            val.GetType().IsImport;

        public static bool pelravel_IsInterface(this object val) =>
            val.GetType().IsInterface;

        public static bool pelravel_IsNested(this object val) =>
            val.GetType().IsNested;

        public static bool pelravel_IsPointer(this object val) =>
            val.GetType().IsPointer;

        public static bool pelravel_IsPrimitive(this object val) =>
            val.GetType().IsPrimitive;

        public static bool pelravel_IsSealed(this object val) =>
            val.GetType().IsSealed;

        public static bool pelravel_IsSecurityCritical(this object val) =>
#pragma warning disable CS0618 // Type or member is obsolete
            val.GetType().IsSecurityCritical;
#pragma warning restore CS0618 // Type or member is obsolete

        public static bool pelravel_IsSecuritySafeCritical(this object val) =>
#pragma warning disable CS0618 // Type or member is obsolete
            val.GetType().IsSecuritySafeCritical;
#pragma warning restore CS0618 // Type or member is obsolete

        public static bool pelravel_IsSecurityTransparent(this object val) =>
#pragma warning disable CS0618 // Type or member is obsolete
            val.GetType().IsSecurityTransparent;
#pragma warning restore CS0618 // Type or member is obsolete

        public static bool pelravel_IsSerializable(this object val) =>
            val.GetType().IsSerializable;

        public static bool pelravel_IsSpecialName(this object val) =>
            val.GetType().IsSpecialName;

        /// <summary>
        /// IsSubclassOf gives false when t is val's own type and for interfaces it implements.
        /// </summary>
        public static bool pelravel_IsSubclassOf(this object val, Type t) =>
            val.GetType().IsSubclassOf(t);

        public static bool pelravel_IsUnicodeClass(this object val) =>
            val.GetType().IsUnicodeClass;

        public static bool pelravel_IsAnsiClass(this object val) =>
            val.GetType().IsAnsiClass;

        public static bool pelravel_IsDateTime(this object val) =>
            val is DateTime;

        public static bool pelravel_IsDateTime(this Type t)
        {
            return Type.GetTypeCode(t) == TypeCode.DateTime;
        }

        public static bool pelravel_IsDBNull(this object val) =>
            val is DBNull;

        public static bool pelravel_IsDBNull(this Type t) =>
            Type.GetTypeCode(t) == TypeCode.DBNull;

        /// <summary>
        /// Only null counts as empty; an empty string gives false.
        /// </summary>
        public static bool pelravel_IsEmpty(this object val) =>
            val == null;

        /// <summary>
        /// Type.GetTypeCode returns TypeCode.Empty for a null Type, so this is true for a null t.
        /// </summary>
        public static bool pelravel_IsEmpty(this Type t)
        {
            return Type.GetTypeCode(t) == TypeCode.Empty;
        }

        public static T As<T>(this object val, T defaultValue = default)
        {
            // A value that already is a T, including a string when T is string, is returned
            // unchanged; null never matches here.
            if (val is T tval) return tval;
            else if (pelravel_IsString(val) && !pelravel_IsString(typeof(T)))
            {
                string strVal = val.As<string>(null);
                // Blank text such as "" or "  " gives defaultValue instead of reaching the
                // parsers.
                if (string.IsNullOrWhiteSpace(strVal)) return defaultValue;
                try
                {
                    // Booleans are read as integers: "1" gives true and "0" gives false, while
                    // text such as "true" fails int.Parse with a FormatException that the catch
                    // below does not handle.
                    if (pelravel_IsBool(typeof(T)))
                    {
                        string key = strVal;
                        if (key.ToLower().StartsWith("dword:") ||
                                       key.ToLower().StartsWith("qword:"))
                        {
                            // The ToLower test makes the prefix check case-insensitive, and
                            // Remove(0, 6) drops the six-character prefix, so "DWORD:1" becomes
                            // "1" and then true.
                            key = key.Remove(0, 6);
                        }
                        return (T)Convert.ChangeType(int.Parse(key), typeof(T));
                    }
                    else
                    {
                        // Convert.ChangeType parses with the current culture, so a decimal
                        // separator is read the way that culture writes it.
                        return (T)Convert.ChangeType(strVal, typeof(T));
                    }
                }
                catch (InvalidCastException)
                {
                    // Only InvalidCastException maps to defaultValue; format and overflow errors
                    // from the parsers propagate to the caller.
                    return defaultValue;
                }
            }
            else
            {
                try
                {
                    // Example: a boxed long 5 with T int gives 5; a null val with a value-type T
                    // throws InvalidCastException and so yields defaultValue, while with a
                    // reference-type T it comes back as null.
                    return (T)Convert.ChangeType(val, typeof(T));
                }
                catch (InvalidCastException)
                {
                    return defaultValue;
                }
            }
        }
    }
}
