/*
 * Lets the byte parser handle any type that implements IBaseDTO, directly or through a base type,
 * by building a closed IBaseDTODataType for it through reflection. Any other type returns false
 * with a null result.
 */
using System;
using System.Linq;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;
using Obravel.Protocol.DataTransferObjects;

namespace Obravel.Serializer
{
    public class SerializeLibrary : BaseLibrary
    {
        public static bool TryCreateType(Type type, out BaseDataType baseDataType)
        {
            if (type.GetInterfaces().Contains(typeof (IBaseDTO)))
            {
                var newType = typeof (IBaseDTODataType<>).MakeGenericType(type);
                baseDataType = (BaseDataType) Activator.CreateInstance(newType);
                return true;
            }

            baseDataType = null;
            return false;
        }
    }
}
