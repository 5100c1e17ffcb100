/*
 * The example's nested DTO.
 */
using System.Runtime.Serialization;
using Obravel.Protocol.DataTransferObjects;

/// <summary>
/// A nested DTO whose DataMember Names are numbers that the mapper parses into dictionary keys.
/// </summary>
public class Address : IBaseDTO
{
    [DataMember(Name = "0", Order = 0)]
    public string City { get; set; }

    [DataMember(Name = "1", Order = 1)]
    public int Number { get; set; }
}
