/*
 * The byte parser's lookup from a type to the data type that reads and writes it: the built-in
 * types below, else the static TryCreateType(Type, out BaseDataType) of each BaseLibrary subclass in
 * the loaded assemblies, so that no library has to be registered. The result is kept per type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Obravel.ByteParser.DataTypes;

namespace Obravel.ByteParser
{
    /// <summary>
    /// Subclasses are found by reflection, not registered. Each one may declare a public static
    /// TryCreateType(Type, out BaseDataType) that returns true and fills the out value when it
    /// handles the type.
    /// </summary>
    public abstract class BaseLibrary
    {
        /// <summary>
        /// The table starts with the built-in types. A Size of 0 marks char and string, whose byte
        /// count varies. Being concurrent, it lets lookups from several threads add entries at
        /// once.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, BaseDataType> DataTypes =
            new ConcurrentDictionary<Type, BaseDataType>(new Dictionary<Type, BaseDataType>
            {
                {typeof (bool), new PrimitiveDataType<bool>(1, r => r.ReadBoolean(), (w, v) => w.Write(v))},
                {typeof (byte), new PrimitiveDataType<byte>(1, r => r.ReadByte(), (w, v) => w.Write(v))},
                {typeof (sbyte), new PrimitiveDataType<sbyte>(1, r => r.ReadSByte(), (w, v) => w.Write(v))},
                {typeof (char), new PrimitiveDataType<char>(0, r => r.ReadChar(), (w, v) => w.Write(v))},
                {typeof (short), new PrimitiveDataType<short>(2, r => r.ReadInt16(), (w, v) => w.Write(v))},
                {typeof (ushort), new PrimitiveDataType<ushort>(2, r => r.ReadUInt16(), (w, v) => w.Write(v))},
                {typeof (int), new PrimitiveDataType<int>(4, r => r.ReadInt32(), (w, v) => w.Write(v))},
                {typeof (uint), new PrimitiveDataType<uint>(4, r => r.ReadUInt32(), (w, v) => w.Write(v))},
                {typeof (long), new PrimitiveDataType<long>(8, r => r.ReadInt64(), (w, v) => w.Write(v))},
                {typeof (ulong), new PrimitiveDataType<ulong>(8, r => r.ReadUInt64(), (w, v) => w.Write(v))},
                {typeof (float), new PrimitiveDataType<float>(4, r => r.ReadSingle(), (w, v) => w.Write(v))},
                {typeof (double), new PrimitiveDataType<double>(8, r => r.ReadDouble(), (w, v) => w.Write(v))},
                {typeof (decimal), new PrimitiveDataType<decimal>(16, r => r.ReadDecimal(), (w, v) => w.Write(v))},
                {typeof (string), new PrimitiveDataType<string>(0, r => r.ReadString(), (w, v) => w.Write(v))}
            });

        public static BaseDataType GetDataType(Type type)
        {
            // Under contention, CreateDataType may run more than once for one type, but only one
            // result is kept. A type that throws NotSupportedException is never cached, so each
            // later call scans the assemblies again.
            return DataTypes.GetOrAdd(type, CreateDataType);
        }

        private static BaseDataType CreateDataType(Type type)
        {
            var parser = typeof (BaseLibrary).Assembly;
            // Only this assembly and the loaded assemblies that reference it by full name are
            // searched. Assemblies not yet loaded into the domain are never seen.
            var libraries = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == parser || a.GetReferencedAssemblies().Any(r => r.FullName == parser.FullName))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof (BaseLibrary)));

            // The first library whose TryCreateType returns true wins. The order follows the
            // domain's assembly list and each assembly's type order.
            foreach (var library in libraries)
            {
                var tryCreateType = library.GetMethod("TryCreateType",
                    new[] {typeof (Type), typeof (BaseDataType).MakeByRefType()});
                // The second slot stands for the out argument. Invoke writes the created data type
                // back into it.
                var arguments = new object[] {type, null};

                // A subclass with no matching public method is skipped rather than failing the
                // lookup.
                if (tryCreateType != null && (bool) tryCreateType.Invoke(null, arguments))
                    return (BaseDataType) arguments[1];
            }

            // For example, Guid is handled by no library and ends here, with a message naming
            // System.Guid.
            throw new NotSupportedException(string.Format("Type {0} is not supported.", type));
        }
    }
}
