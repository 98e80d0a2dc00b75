// Stand-in for Windows.Foundation.Collections.ValueSet (UWP): a string-keyed set that, like the
// real one, takes only plain property values (numbers, bool, char, string, and arrays of them),
// and that the app service stand-in sends between processes.
namespace Windows.Foundation.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Only lookup, Add, ContainsKey and enumeration are provided; the real ValueSet is a full
    /// IDictionary with Remove and TryGetValue, and raises MapChanged.
    /// </summary>
    public sealed class ValueSet : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = Check(value); }
        }

        public int Count => values.Count;

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public void Add(string key, object value) => values.Add(key, Check(value));

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static bool IsPlain(Type type)
        {
            var code = Type.GetTypeCode(type);
            return !type.IsEnum && (code == TypeCode.String || (code >= TypeCode.Boolean && code <= TypeCode.Double));
        }

        /// <summary>
        /// Values such as Guid, DateTimeOffset and TimeSpan are refused here, though the real
        /// ValueSet takes them.
        /// </summary>
        private static object Check(object value)
        {
            if (value != null && !IsPlain(value.GetType()) && !(value.GetType().IsArray && IsPlain(value.GetType().GetElementType())))
            {
                throw new ArgumentException("A ValueSet takes no value of type " + value.GetType().FullName);
            }
            return value;
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(values.Count);
            foreach (var pair in values)
            {
                writer.Write(pair.Key);
                var array = pair.Value as Array;
                var type = array != null ? array.GetType().GetElementType() : pair.Value?.GetType();
                writer.Write((byte)(type == null ? 0 : (int)Type.GetTypeCode(type) + (array != null ? 100 : 0)));
                if (array != null)
                {
                    writer.Write(array.Length);
                }
                foreach (var item in array ?? new[] { pair.Value })
                {
                    if (type != null)
                    {
                        writer.Write(ToText(item));
                    }
                }
            }
        }

        internal static ValueSet Read(BinaryReader reader)
        {
            var set = new ValueSet();
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                var key = reader.ReadString();
                int tag = reader.ReadByte();
                var code = (TypeCode)(tag % 100);
                if (tag == 0)
                {
                    set.Add(key, null);
                }
                else if (tag < 100)
                {
                    set.Add(key, Convert.ChangeType(reader.ReadString(), code, CultureInfo.InvariantCulture));
                }
                else
                {
                    var array = Array.CreateInstance(Type.GetType("System." + code), reader.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Convert.ChangeType(reader.ReadString(), code, CultureInfo.InvariantCulture), i);
                    }
                    set.Add(key, array);
                }
            }
            return set;
        }

        private static string ToText(object value)
        {
            if (value is double d) return d.ToString("R", CultureInfo.InvariantCulture);
            if (value is float f) return f.ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
