/*
 * The byte parser's view of a data type whose value type it does not know: reads one value from a
 * stream and writes one.
 */
using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    public abstract class BaseDataType
    {
        public abstract object ReadValue(BinaryReader reader);

        public abstract void WriteValue(BinaryWriter writer, object value);
    }
}
