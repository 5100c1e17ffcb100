/*
 * Tests of writing and reading DTOs in the mask-and-values form, of the presence mask, and of how
 * the byte parser finds the DTO data type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Obravel.ByteParser.DataTypes;
using Obravel.Extentions;
using Obravel.Protocol.DataTransferObjects;
using Obravel.Serializer.Methods;
using Xunit;

namespace Obravel.Serializer.Tests
{
    /// <summary>
    /// Child and the other DTOs below are also used by ObjectMapperTests.
    /// </summary>
    public class SerializerTests
    {
        /// <summary>
        /// Name starts as "none", so a member that is never assigned shows that initial value.
        /// </summary>
        public class Child : IBaseDTO
        {
            [DataMember(Name = "0", Order = 0)]
            public int Age { get; set; }

            [DataMember(Name = "1", Order = 1)]
            public string Name { get; set; } = "none";
        }

        public class Parent : IBaseDTO
        {
            [DataMember(Name = "0", Order = 0)]
            public int Id { get; set; }

            [DataMember(Name = "1", Order = 1)]
            public string Note { get; set; }

            [DataMember(Name = "2", Order = 2)]
            public Child Child { get; set; }
        }

        /// <summary>
        /// Members are declared in reverse of their Order, yet the round trip below still restores
        /// both.
        /// </summary>
        public class OutOfOrder : IBaseDTO
        {
            [DataMember(Name = "1", Order = 1)]
            public string Name { get; set; }

            [DataMember(Name = "0", Order = 0)]
            public int Age { get; set; }
        }

        /// <summary>
        /// No Order is given and Age is nullable. Left null, Age reads back as null.
        /// </summary>
        public class Unordered : IBaseDTO
        {
            [DataMember(Name = "0")]
            public int? Age { get; set; }

            [DataMember(Name = "1")]
            public string Name { get; set; }
        }

        /// <summary>
        /// It adds a third member. When written as a Parent's Child, reading back as Parent must
        /// still consume every byte.
        /// </summary>
        public class Grown : Child
        {
            [DataMember(Name = "2", Order = 2)]
            public int Height { get; set; }
        }

        /// <summary>
        /// With IsRequired set and Name left null, writing throws before any byte is written.
        /// Reading a single zero byte throws as well.
        /// </summary>
        public class Required : IBaseDTO
        {
            [DataMember(Name = "0", Order = 0, IsRequired = true)]
            public string Name { get; set; }
        }

        /// <summary>
        /// Writes with ObjectMapper.Write, rewinds, then reads through the byte parser's lookup
        /// using the value's runtime type.
        /// </summary>
        private static object RoundTrip(object value)
        {
            var stream = new MemoryStream();
            ObjectMapper.Write(new BinaryWriter(stream), value);
            // Rewinding is needed because reading from the end of the stream throws
            // EndOfStreamException.
            stream.Position = 0;
            return value.GetType().ToObject(new BinaryReader(stream));
        }

        [Fact]
        public void WritesTheMaskThenThePresentValuesAndReadsThemBack()
        {
            var stream = new MemoryStream();
            // Note is left unset and reads back as null. The expected bytes pin down the exact
            // mask-then-values layout.
            ObjectMapper.Write(new BinaryWriter(stream), new Parent {Id = 7, Child = new Child {Age = 42, Name = "Ann"}});

            Assert.Equal("0A-07-00-00-00-06-2A-00-00-00-03-41-6E-6E", BitConverter.ToString(stream.ToArray()));

            stream.Position = 0;
            var parent = (Parent) typeof (Parent).ToObject(new BinaryReader(stream));

            Assert.Equal(7, parent.Id);
            Assert.Null(parent.Note);
            Assert.Equal(42, parent.Child.Age);
            Assert.Equal("Ann", parent.Child.Name);

            stream = new MemoryStream();
            ObjectMapper.Write(new BinaryWriter(stream), new Parent {Child = new Grown {Age = 42, Height = 180}});
            stream.Position = 0;
            // The value written is a Grown, but Parent declares Child. Reading as Parent must
            // still reach the end of the stream, as the next assertion checks.
            typeof (Parent).ToObject(new BinaryReader(stream));
            Assert.Equal(stream.Length, stream.Position);

            // An empty stream throws instead of yielding an empty object.
            Assert.Throws<EndOfStreamException>(() => typeof (Child).ToObject(new BinaryReader(new MemoryStream())));
        }

        [Fact]
        public void MembersOutOfOrderOrWithoutOrderReadBack()
        {
            var person = (OutOfOrder) RoundTrip(new OutOfOrder {Name = "Ann", Age = 42});

            Assert.Equal("Ann", person.Name);
            Assert.Equal(42, person.Age);

            var unordered = (Unordered) RoundTrip(new Unordered {Name = "Ann"});

            Assert.Null(unordered.Age);
            Assert.Equal("Ann", unordered.Name);
        }

        [Fact]
        public void MaskOfMoreThanSevenFlagsTakesAnExtraByteAndReadsBack()
        {
            // Ten flags are more than the seven that fit in one mask byte, so the mask takes two
            // bytes.
            var flags = new[] {true, false, true, true, false, false, true, false, true, true};
            var dataType = new IBaseDTODataType<Child>();
            var stream = new MemoryStream();

            dataType.WriteMask(new BinaryWriter(stream), flags);
            Assert.Equal(2, stream.Length);

            stream.Position = 0;
            var bits = dataType.ReadMask(new BinaryReader(stream));

            // Only the indexes that were written are compared.
            for (var i = 0; i < flags.Length; i++)
                Assert.Equal(flags[i], bits[i]);
        }

        [Fact]
        public void TryCreateTypeHandlesDTOsOnlyAndOtherTypesAreNotSupported()
        {
            BaseDataType dataType;

            // DTO types are accepted and get an IBaseDTODataType of that exact type.
            Assert.True(SerializeLibrary.TryCreateType(typeof (Parent), out dataType));
            Assert.IsType<IBaseDTODataType<Parent>>(dataType);
            // A non-DTO type returns false and leaves the out value null.
            Assert.False(SerializeLibrary.TryCreateType(typeof (Guid), out dataType));
            Assert.Null(dataType);

            var error = Assert.Throws<NotSupportedException>(() => RoundTrip(Guid.Empty));
            Assert.Contains("System.Guid", error.Message);
        }

        [Fact]
        public void RequiredMemberMustHaveAValue()
        {
            var stream = new MemoryStream();

            // Assert.Throws needs exactly Exception, not a subclass of it.
            Assert.Throws<Exception>(() => ObjectMapper.Write(new BinaryWriter(stream), new Required()));
            // An empty stream after the throw shows the check happens before the mask is written.
            Assert.Equal(0, stream.Length);

            Assert.Throws<Exception>(() => typeof (Required).ToObject(new BinaryReader(new MemoryStream(new byte[1]))));
        }
    }
}
