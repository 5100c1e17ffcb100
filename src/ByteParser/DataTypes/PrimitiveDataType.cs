/*
 * A data type for a built-in value, read and written by the BinaryReader and BinaryWriter calls it
 * is given, and parsed from invariant-culture text. Size is its fixed byte count, 0 when that varies.
 */
using System;
using System.Globalization;
using System.IO;

namespace Obravel.ByteParser.DataTypes
{
    public class PrimitiveDataType<T> : BaseDataType<T> where T : IParsable<T>
    {
        private readonly byte size;
        private readonly Func<BinaryReader, T> read;
        private readonly Action<BinaryWriter, T> write;

        public PrimitiveDataType(byte size, Func<BinaryReader, T> read, Action<BinaryWriter, T> write)
        {
            this.size = size;
            this.read = read;
            this.write = write;
        }

        public override byte Size => size;

        protected override T DefaultObject => default(T);

        protected override T Read(BinaryReader reader)
        {
            return read(reader);
        }

        public override void WriteData(BinaryWriter writer, T data)
        {
            write(writer, data);
        }

        public override T CustomParse(string value)
        {
            return T.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
