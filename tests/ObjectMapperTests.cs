/*
 * Tests of mapping DTOs to and from the message protocol's dictionary form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obravel.Protocol.DataTransferObjects;
using Obravel.Protocol.Mapper;
using Obravel.Serializer.Methods;
using Xunit;

namespace Obravel.Serializer.Tests
{
    public class ObjectMapperTests
    {
        /// <summary>
        /// Its DataMember Name "x" is not a number, so mapping it to a dictionary throws
        /// FormatException.
        /// </summary>
        public class NotByte : IBaseDTO
        {
            [DataMember(Name = "x", Order = 0)]
            public int Age { get; set; }
        }

        private readonly IObjectMapper mapper = new ObjectMapper();

        [Fact]
        public void ToDictionaryKeysEachValueByTheNumberInItsName()
        {
            // Age, named "0", becomes key 0 and Name, named "1", becomes key 1. The byte is parsed
            // from the Name, not taken from Order.
            var dictionary = mapper.ToDictionary(new SerializerTests.Child {Age = 42, Name = "Ann"});

            Assert.Equal(new Dictionary<byte, object> {{0, 42}, {1, "Ann"}}, dictionary);
            Assert.Throws<FormatException>(() => mapper.ToDictionary(new NotByte()));
        }

        [Fact]
        public void GetSetsEachMemberFromItsKeyAndLeavesMissingKeysAsConstructed()
        {
            var dictionary = mapper.ToDictionary(new SerializerTests.Child {Age = 42, Name = "Ann"});
            var child = mapper.Get<SerializerTests.Child>(dictionary);

            Assert.Equal(42, child.Age);
            Assert.Equal("Ann", child.Name);

            // With key 1 gone, Name keeps the "none" set by Child's initializer. Get assigns only
            // the keys that are present.
            dictionary.Remove(1);
            Assert.Equal("none", mapper.Get<SerializerTests.Child>(dictionary).Name);
        }
    }
}
