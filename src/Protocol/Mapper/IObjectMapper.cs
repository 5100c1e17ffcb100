/*
 * Maps DTOs to and from the message protocol's dictionary form, keyed by the number held in each
 * DataMember Name.
 */
using System.Collections.Generic;
using Obravel.Protocol.DataTransferObjects;

namespace Obravel.Protocol.Mapper
{
    public interface IObjectMapper
    {
        Dictionary<byte, object> ToDictionary<T>(T data) where T : IBaseDTO;

        T Get<T>(Dictionary<byte, object> data) where T : IBaseDTO;
    }
}
