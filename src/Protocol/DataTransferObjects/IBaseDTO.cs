/*
 * Marks a class as a data-transfer object of the message protocol, whose DataMember properties the
 * serializer writes, reads and maps.
 */
namespace Obravel.Protocol.DataTransferObjects
{
    public interface IBaseDTO
    {
    }
}
