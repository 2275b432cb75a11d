/*
 * Converts integers and strings to enum values only when they match the enum's definition, and
 * lists an enum's names and values. Every integral ToEnum overload hands its value, typed as
 * dynamic, to DynamicToEnum. DynamicToEnum rejects non-enum types and checks a plain enum's input
 * against its defined values by number. For a [Flags] enum it switches on the underlying type and
 * lets CheckSideFlags verify that every set bit is covered by some defined value. String input
 * goes through Enum.TryParse instead. A failed conversion returns false with the caller's default
 * in the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarreTro
{
    public static class EnumTools
    {
        /// <summary>
        /// Throws when T is not an enum, because Enum.GetValues requires an enum type.
        /// </summary>
        public static IEnumerable<T> Values<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static IEnumerable<string> Names<T>()
        {
            return Enum.GetNames(typeof(T));
        }

        /// <summary>
        /// Produces the names in parentheses, separated by comma and space: an enum with Red and
        /// Blue gives "(Red, Blue)", and an enum with no members gives "()". isFirst keeps the
        /// separator off the first name.
        /// </summary>
        public static string BuildEnumList<T>()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("(");
            bool isFirst = true;
            foreach( var name in Enum.GetNames(typeof(T)) )
            {
                if( ! isFirst )
                {
                    builder.Append(", ");
                }

                builder.Append(name);
                isFirst = false;
            }

            builder.Append(")");

            return builder.ToString();
        }

        /// <summary>
        /// The integral overloads differ only in parameter type; each passes its value on as
        /// dynamic, so DynamicToEnum can compare and cast it whatever its static type.
        /// </summary>
        public static bool ToEnum<TEnum>( byte   value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( sbyte  value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( ushort value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( short  value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( uint   value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( int    value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( ulong  value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        public static bool ToEnum<TEnum>( long   value, out TEnum result, TEnum defaultValue = default(TEnum) ) where TEnum : struct
            => DynamicToEnum( value, out result, defaultValue );

        /// <summary>
        /// result is assigned on every path. Each false return carries defaultValue, and each true
        /// return carries the input converted to TEnum.
        /// </summary>
        private static bool DynamicToEnum<TEnum>( dynamic value, out TEnum result, TEnum defaultValue )
            where TEnum : struct
        {
            // simple check
            Type tEnum = typeof( TEnum );

            if( ! tEnum.IsEnum )
            {
                result = defaultValue;
                return false;
            }

            // check for flags:
            bool bIsFlags = tEnum.GetCustomAttributes( typeof( FlagsAttribute ), true ).Length > 0;

            if( ! bIsFlags )
            {
                // just check if value is one of the enum's values, compared by number so any
                // integral input type works, then cast it to the enum type.
                if( ! Enum.GetValues( tEnum ).Cast<object>().Any( v => Convert.ToDecimal( v ) == (decimal)value ) )
                {
                    result = defaultValue;
                    return false;
                }

                // Enum.ToObject gets the original integral value, with the overload for its actual
                // type picked at run time.
                result = (TEnum)Enum.ToObject( tEnum, value );
                return true;
            }

            var values = Enum.GetValues( tEnum );

            // Set before the switch so every rejected case below, an unknown underlying type
            // included, returns the default.
            result = defaultValue;

            // The value is converted to the enum's underlying type so the bit test uses that
            // type's width. Unsigned types test with > 0, while signed types use != 0 so that a
            // remainder with only the sign bit set still counts as leftover.
            switch( Enum.GetUnderlyingType( tEnum ).FullName )
            {
                case "System.Byte":
                    // In C#, & and ^ on byte operands produce int, so each result is cast back to
                    // byte; the sbyte, ushort and short cases do the same for their types.
                    if( ! ( CheckSideFlags( (byte)value,
                                            v => v > 0,
                                            ( v1, v2 ) => (byte)( v1 & v2 ),
                                            ( v1, v2 ) => (byte)( v1 ^ v2 ),
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.SByte":
                    if( ! ( CheckSideFlags( (sbyte)value,
                                            v => v != 0,
                                            ( v1, v2 ) => (sbyte)( v1 & v2 ),
                                            ( v1, v2 ) => (sbyte)( v1 ^ v2 ),
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.UInt16":
                    if( ! ( CheckSideFlags( (ushort)value,
                                            v => v > 0,
                                            ( v1, v2 ) => (ushort)( v1 & v2 ),
                                            ( v1, v2 ) => (ushort)( v1 ^ v2 ),
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.Int16":
                    if( ! ( CheckSideFlags( (short)value,
                                            v => v != 0,
                                            ( v1, v2 ) => (short)( v1 & v2 ),
                                            ( v1, v2 ) => (short)( v1 ^ v2 ),
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.UInt32":
                    if( ! ( CheckSideFlags( (uint)value,
                                            v => v > 0,
                                            ( v1, v2 ) => v1 & v2,
                                            ( v1, v2 ) => v1 ^ v2,
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.Int32":
                    if( ! ( CheckSideFlags( (int)value,
                                            v => v != 0,
                                            ( v1, v2 ) => v1 & v2,
                                            ( v1, v2 ) => v1 ^ v2,
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.UInt64":
                    if( ! ( CheckSideFlags( (ulong)value,
                                            v => v > 0,
                                            ( v1, v2 ) => v1 & v2,
                                            ( v1, v2 ) => v1 ^ v2,
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                case "System.Int64":
                    if( ! ( CheckSideFlags( (long)value,
                                            v => v != 0,
                                            ( v1, v2 ) => v1 & v2,
                                            ( v1, v2 ) => v1 ^ v2,
                                            values ) ) )
                    {
                        return false;
                    }

                    break;

                // Any other underlying type name is rejected with the default already in result.
                default:
                    return false;
            }

            // Reached only when no undefined bits remained: with flags 1 and 2, an input of 3
            // returns true as the combination of both.
            result = (TEnum)Enum.ToObject( tEnum, value );
            return true;
        }

        /// <summary>
        /// Enum.TryParse decides the outcome: it accepts member names, comma-separated names and
        /// numeric text, case-sensitively. A null or unmatched string gives false with
        /// defaultValue, and a non-enum T is turned away before parsing.
        /// </summary>
        public static bool ToEnum<T>( string value, out T result, T defaultValue = default(T) ) where T : struct
        {
            if( ! typeof( T ).IsEnum )
            {
                result = defaultValue;
                return false;
            }

            if( Enum.TryParse( value, out result ) )
                return true;

            result = defaultValue;
            return false;
        }

        /// <summary>
        /// The incoming result is never read, because ToEnum overwrites it as an out parameter. On
        /// failure it becomes default(T), not the caller's earlier value.
        /// </summary>
        public static bool FindEnumMatch<T>(string value, ref T result) where T : struct
        {
            return ToEnum<T>(value, out result);
        }

        #region Class Implementation  

        /// <summary>
        /// The cast to T[] works because Enum.GetValues returns an array whose elements have the
        /// enum's type.
        /// </summary>
        public static IReadOnlyList<T> GetValues<T>()
        {
            return (T[])Enum.GetValues( typeof(T) );
        }

        public static IReadOnlyList<int> GetValuesAsInt<T>()
        {
            return (int[])Enum.GetValues( typeof(T) );
        }

        /// <summary>
        /// Generic T has no bit operators, so the caller supplies the non-zero test, AND and XOR
        /// for the underlying type. Each element of values, the enum's defined values, is unboxed
        /// to T by the foreach.
        /// </summary>
        private static bool CheckSideFlags<T>( T myVal,
            Func<T, bool>    aboveZero,
            Func<T, T, T>    and,
            Func<T, T, T>    xor,
            Array values )
        {
            // Each defined flag that shares any set bit with the remaining value has its bits
            // cleared from it. Whatever is left after all defined values have been visited is
            // made of bits no defined value accounts for.
            foreach( T val in values )
            {
                // A defined value of 0 never overlaps, so it is skipped. A value of 0 passes
                // unchanged, because nothing is set.
                if( aboveZero( and( myVal, val ) ) )
                {
                    // XOR with the shared bits clears exactly those bits. For 7 and a flag of 2: 7
                    // & 2 = 2 and 7 ^ 2 = 5.
                    myVal = xor( myVal, and( myVal, val ) );
                }
            }

            // A remainder with any bit set, negative ones included for signed types (whose test
            // is non-zero), means undefined bits, so the value is rejected. Example: with flags 1
            // and 2, a value of 7 leaves 4 and fails, while 3 leaves 0 and passes.
            if( aboveZero( myVal ) )
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
