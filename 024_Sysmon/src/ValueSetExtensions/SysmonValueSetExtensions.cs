namespace ValueSetExtensions
{
    using System;
    using Windows.Foundation.Collections;

    /// <summary>
    /// Typed get/set helpers over a ValueSet. Getters never throw on a missing or mistyped key.
    /// They return a default or null instead, so callers must handle the fallback.
    /// </summary>
    public static class SysmonValueSetExtensions
    {
        private static class GenericKey
        {
            internal const string Command = "Command";
            internal const string StatusCode = "StatusCode";
            internal const string StatusText = "StatusText";
        }

        /// <summary>
        /// Overwrites any existing Command entry. A null command is stored as given.
        /// </summary>
        public static void SetCommand(this ValueSet vsIn, string command)
        {
            vsIn.SetValue<string>(GenericKey.Command, command);
        }

        /// <summary>
        /// A missing or non-string Command reads as "Unknown", so callers cannot tell an absent key
        /// from a sender that actually sent "Unknown".
        /// </summary>
        public static string GetCommand(this ValueSet vsIn)
        {
            string result = vsIn.GetValue<string>(GenericKey.Command, "Unknown");
            return result;
        }

        /// <summary>
        /// Sets the StatusCode key to the specified status code value.
        /// </summary>
        public static void SetStatus(this ValueSet vsIn, StatusCode sc)
        {
            vsIn.SetValue<uint>(GenericKey.StatusCode, Convert.ToUInt32(sc));
            return;
        }

        /// <summary>
        /// Any value that converts to uint is cast to StatusCode even if no member has that number.
        /// Only a missing or unconvertible entry gives ERROR_UNKNOWN.
        /// </summary>
        public static StatusCode GetStatus(this ValueSet vsIn)
        {
            uint? keyValue = vsIn.GetUInt32Value(GenericKey.StatusCode);
            if (keyValue != null)
            {
                return (StatusCode)keyValue;
            }
            return StatusCode.ERROR_UNKNOWN;
        }

        public static void SetStatusText(this ValueSet vsIn, string statusText)
        {
            vsIn.SetValue<string>(GenericKey.StatusText, statusText);
            return;
        }

        /// <summary>
        /// A missing or non-string StatusText reads as an empty string, never null.
        /// </summary>
        public static string GetStatusText(this ValueSet vsIn)
        {
            string result = vsIn.GetValue<string>(GenericKey.StatusText, string.Empty);
            return result;
        }

        /// <summary>
        /// Checking ContainsKey first keeps this an upsert. Add on an existing key would fail
        /// instead of replacing the value.
        /// </summary>
        public static void SetValue<T>(this ValueSet vsIn, string keyName, T valueIn)
        {
            // Update the existing value if the keyName is already accounted for.
            if (vsIn.ContainsKey(keyName))
            {
                vsIn[keyName] = valueIn;
            }
            else
            {
                // A new key/value pair should be created.
                vsIn.Add(keyName, valueIn);
            }
            return;
        }

        /// <summary>
        /// This is a direct unboxing cast, not a conversion. A value stored as int read with T =
        /// uint lands in the catch and returns defaultValue, and so does a stored null when T is a
        /// value type.
        /// </summary>
        public static T GetValue<T>(this ValueSet vsIn, string keyName, T defaultValue)
        {
            T result = defaultValue;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = (T)vsIn[keyName];
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        /// <summary>
        /// The numeric getters below all follow one rule. They return null when the key is absent
        /// or the value cannot be converted, and they use Convert, so a stored string such as
        /// "true" or "42" is parsed. A FormatException from an unparsable string is not caught and
        /// reaches the caller.
        /// </summary>
        public static bool? GetBoolValue(this ValueSet vsIn, string keyName)
        {
            bool? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToBoolean(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        /// <summary>
        /// Out-of-range values hit OverflowException and give null. For example, a stored int 300
        /// gives null rather than 44.
        /// </summary>
        public static byte? GetByteValue(this ValueSet vsIn, string keyName)
        {
            byte? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToByte(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        public static short? GetInt16Value(this ValueSet vsIn, string keyName)
        {
            short? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToInt16(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        public static ushort? GetUInt16Value(this ValueSet vsIn, string keyName)
        {
            ushort? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToUInt16(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        public static int? GetInt32Value(this ValueSet vsIn, string keyName)
        {
            int? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToInt32(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {                  
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        /// <summary>
        /// GetStatus depends on this. A negative stored int overflows and returns null, so the
        /// status reads as ERROR_UNKNOWN.
        /// </summary>
        public static uint? GetUInt32Value(this ValueSet vsIn, string keyName)
        {
            uint? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToUInt32(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        public static long? GetInt64Value(this ValueSet vsIn, string keyName)
        {
            long? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToInt64(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }

        public static ulong? GetUInt64Value(this ValueSet vsIn, string keyName)
        {
            ulong? result = null;

            if (vsIn.ContainsKey(keyName))
            {
                try
                {
                    result = System.Convert.ToUInt64(vsIn[keyName]);
                }
                catch (System.InvalidCastException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
                catch (System.OverflowException)
                {
                    // Bad casting shouldn't be possible, but we may leave this here if unforeseen issues arise
                }
            }
            return result;
        }
    }
}
