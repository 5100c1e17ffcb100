/*
 * Maps DTOs to and from the message protocol's dictionary form, keyed by the number held in each
 * DataMember Name, and offers a static shortcut for binary writing.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Obravel.ByteParser.DataTypes;
using Obravel.Extentions;
using Obravel.Protocol.DataTransferObjects;
using Obravel.Protocol.Mapper;

#endregion

namespace Obravel.Serializer.Methods
{
    public class ObjectMapper : IObjectMapper
    {
        public static void Write(BinaryWriter writer, object value)
        {
            value.ToBytes(writer);
        }

        public void SetObjectFromDictionary<T>(Dictionary<byte, object> dictionary, T dto) where T : IBaseDTO
        {
            // The reverse of ToDictionary: a key that the dictionary lacks leaves the property as
            // the constructor set it.
            foreach (var propertyInfo in dto.GetType().GetCachedProperties<DataMemberAttribute>())
            {
                object value;
                if (dictionary.TryGetValue(byte.Parse(propertyInfo.AttributeT.Name), out value))
                    propertyInfo.SetValue(dto, value);
            }
        }

        Dictionary<byte, object> IObjectMapper.ToDictionary<T>(T data)
        {
            // A null object maps to an empty dictionary rather than raising an error.
            if (data == null)
                return new Dictionary<byte, object>();

            var properties = data.GetType().GetCachedProperties<DataMemberAttribute>();

            var d = new Dictionary<byte, object>(properties.Count);

            foreach (var propertyInfo in properties)
            {
                // Each Name must parse as a byte from 0 to 255, or byte.Parse throws. Two members
                // with the same number make Add throw. Unlike the binary writer, null and default
                // values are kept here.
                d.Add(byte.Parse(propertyInfo.AttributeT.Name),
                    propertyInfo.PropertyInfo.GetValue(data, null));
            }

            return d;
        }

        T IObjectMapper.Get<T>(Dictionary<byte, object> data)
        {
            var newObject = Activator.CreateInstance<T>();
            SetObjectFromDictionary(data, newObject);
            return newObject;
        }
        
    }
}
