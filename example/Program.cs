/*
 * Example: writes a Person with a nested Address, prints the bytes in hex, reads them back and maps
 * the result to the dictionary form.
 */
using System;
using System.IO;
using Obravel.Extentions;
using Obravel.Protocol.Mapper;
using Obravel.Serializer.Methods;

var stream = new MemoryStream();
ObjectMapper.Write(new BinaryWriter(stream), new Person {Age = 42, Name = "Ann", Home = new Address {City = "Oslo"}});
Console.WriteLine(BitConverter.ToString(stream.ToArray()));

stream.Position = 0;
var person = (Person) typeof (Person).ToObject(new BinaryReader(stream));
Console.WriteLine("Age={0} Name={1} Home.City={2} Home.Number={3}", person.Age, person.Name, person.Home.City,
    person.Home.Number);

foreach (var pair in ((IObjectMapper) new ObjectMapper()).ToDictionary(person))
    Console.WriteLine("{0}: {1}", pair.Key, pair.Value);
