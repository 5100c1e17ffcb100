/*
 * Type helpers: the public properties that carry an attribute, listed once per type and attribute,
 * and reading a value of a type through the byte parser's lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Obravel.ByteParser;

namespace Obravel.Extentions
{
    public static class TypeExtentions
    {
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, object> CachedProperties =
            new ConcurrentDictionary<Tuple<Type, Type>, object>();

        public static List<CachedProperty<TAttribute>> GetCachedProperties<TAttribute>(this Type type)
            where TAttribute : Attribute
        {
            return (List<CachedProperty<TAttribute>>) CachedProperties.GetOrAdd(
                Tuple.Create(type, typeof (TAttribute)),
                key => key.Item1.GetProperties()
                    .Select(p => new CachedProperty<TAttribute>(p, p.GetCustomAttribute<TAttribute>()))
                    .Where(p => p.AttributeT != null)
                    .ToList());
        }

        public static object ToObject(this Type type, BinaryReader reader)
        {
            return BaseLibrary.GetDataType(type).ReadValue(reader);
        }
    }
}
