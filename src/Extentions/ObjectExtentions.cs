/*
 * Writes a value through the byte parser's lookup, by a given type or by the value's own type.
 */
using System;
using System.IO;
using Obravel.ByteParser;

namespace Obravel.Extentions
{
    public static class ObjectExtentions
    {
        public static void ToBytes(this object value, Type type, BinaryWriter writer)
        {
            BaseLibrary.GetDataType(type).WriteValue(writer, value);
        }

        public static void ToBytes(this object value, BinaryWriter writer)
        {
            value.ToBytes(value.GetType(), writer);
        }
    }
}
