/*
 * Computes a type's byte size by emitting the IL sizeof instruction in a dynamic method, and
 * caches one result per type. GetSize applies this to arrays by multiplying the element size by
 * the length of the first dimension.
 */
namespace Sysmon.Native
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection.Emit;

    public static class TypeSize
    {
        public static int GetSize<T>(this T value)
        {
            if (typeof(T).IsArray)
            {
                // For an int[3] the result is 4 * 3 = 12. A null array makes the lifted product
                // null, so ?? yields 0.
                return GetTypeSize(typeof(T).GetElementType()) * (value as Array)?.GetLength(0) ?? 0;
            }

            return GetTypeSize(typeof(T));
        }

        public static int GetTypeSize(Type type)
        {
            return _cache.GetOrAdd(type, _ =>
            {
                DynamicMethod method = new DynamicMethod("SizeOfType", typeof(int), new Type[] { });
                ILGenerator generator = method.GetILGenerator();
                generator.Emit(OpCodes.Sizeof, type);
                generator.Emit(OpCodes.Ret);
                return (int)method.Invoke(null, null);
            });
        }

        static ConcurrentDictionary<Type, int> _cache = new ConcurrentDictionary<Type, int>();
    }
}
