/*
 * A data type that reads, writes and parses values of T; the untyped members hand on to the typed
 * ones.
 */
using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    public abstract class BaseDataType<T> : BaseDataType
    {
        public abstract byte Size { get; }

        protected abstract T DefaultObject { get; }

        protected abstract T Read(BinaryReader reader);

        public abstract void WriteData(BinaryWriter writer, T data);

        public abstract T CustomParse(string value);

        public override object ReadValue(BinaryReader reader)
        {
            return Read(reader);
        }

        public override void WriteValue(BinaryWriter writer, object value)
        {
            WriteData(writer, (T) value);
        }
    }
}
