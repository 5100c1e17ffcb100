/*
 * The example's DTO, holding an Address.
 */
using System.Runtime.Serialization;
using Obravel.Protocol.DataTransferObjects;

public class Person : IBaseDTO
{
    [DataMember(Name = "0", Order = 0)]
    public int Age { get; set; }

    [DataMember(Name = "1", Order = 1)]
    public string Name { get; set; }

    /// <summary>
    /// A DTO-typed member. It is written and read through the data type that the byte parser's
    /// lookup finds for Address, and sits inside Person's bytes.
    /// </summary>
    [DataMember(Name = "2", Order = 2)]
    public Address Home { get; set; }
}
