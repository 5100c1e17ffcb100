/*
 * Serializes DTOs as a variable-length presence mask followed by the values of the members that
 * hold one. WriteData picks the present DataMember properties, writes the mask through WriteMask,
 * then writes their values in the same order. Read decodes the mask through ReadMask and reads
 * values in Order sequence, so both sides need the same member list. A type with no DataMember
 * properties writes no bytes and reads back as default.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;
using Obravel.Extentions;
using Obravel.Protocol.DataTransferObjects;

#endregion

namespace Obravel.Serializer
{
    /*
	 Data structure:
	 1. Mask
	 2 Data
	 */

    public class IBaseDTODataType<T> : BaseDataType<T> where T : IBaseDTO
    {
        public override byte Size => 0;

        protected override T DefaultObject => default(T);

        protected override T Read(BinaryReader reader)
        {
            var PropertyInfos = typeof (T).GetCachedProperties<DataMemberAttribute>();
            PropertyInfos = PropertyInfos.OrderBy(x => x.AttributeT.Order).ToList();

            // Nothing is read from the stream here, which matches WriteData writing nothing for a
            // type without DataMember properties.
            if (PropertyInfos.Count <= 0)
                return DefaultObject;

            var newObject = Activator.CreateInstance<T>();

            var bits = ReadMask(reader);

            for (var i = 0; i < PropertyInfos.Count; i++)
            {
                // The bit is looked up by the member's position in the ordered list, as WriteData
                // writes it. A cleared bit leaves the property as the constructor set it.
                if (!bits[i])
                {
                    if (PropertyInfos[i].AttributeT.IsRequired)
                        throw new Exception(string.Format("Property {0} must have a value.",
                            PropertyInfos[i].PropertyInfo.Name));
                    continue;
                }

                var PropertyInfoValue = PropertyInfos[i].PropertyInfo.PropertyType.ToObject(reader);

                PropertyInfos[i].SetValue(newObject, PropertyInfoValue);
            }

            return newObject;
        }

        public override void WriteData(BinaryWriter writer, T data)
        {
            var PropertyInfos = typeof (T).GetCachedProperties<DataMemberAttribute>();
            var propertyHasValues = new bool[PropertyInfos.Count];

            if(PropertyInfos.Count <= 0)
                return;
            
            var datamembers = new List<CachedProperty<DataMemberAttribute>>();

            PropertyInfos = PropertyInfos.OrderBy(x => x.AttributeT.Order).ToList();

            for (var i = 0; i < PropertyInfos.Count; i++)
            {
                var datamember = PropertyInfos[i];
                var value = datamember.GetValue(data);

                if (datamember.PropertyInfo.PropertyType.IsValueType)
                {
                    // A non-required value-type member equal to its type's default, such as 0 or
                    // false, is flagged absent and not written. A required one is written even
                    // when it holds the default.
                    if (!datamember.AttributeT.IsRequired)
                    {
                        //Default value is not written
                        var defaultValue = Activator.CreateInstance(datamember.PropertyInfo.PropertyType);
                        if (Equals(value, defaultValue))
                        {
                            propertyHasValues[i] = false;
                            continue;
                        }
                    }
                }
                else if (value == null)
                {
                    // A null in a required member stops the write before any byte, mask included,
                    // reaches the writer, because the mask is only written after this loop.
                    if (datamember.AttributeT.IsRequired)
                        throw new Exception(string.Format("Property {0} is required and must have a value.",
                            datamember.PropertyInfo.Name));

                    propertyHasValues[i] = false;
                    continue;
                }

                propertyHasValues[i] = true;

                // Present members are collected in flag order so that the data section lines up
                // with the set bits of the mask.
                datamembers.Add(datamember);
            }

            //Mask
            WriteMask(writer, propertyHasValues);

            //Data
            foreach (var datamember in datamembers)
            {
                var value = datamember.GetValue(data);
                var propertyType = datamember.PropertyInfo.PropertyType;
                value.ToBytes(propertyType, writer);
            }
        }

        /// <summary>
        /// The layout is n/7 set bits, a cleared terminator bit, one flag per member, then zero
        /// padding, packed low bit first by BitArray. For 10 members, 10/7 = 1 gives 16 bits: bit 0
        /// set, bit 1 clear and bits 2 to 11 the flags, written as 2 bytes. Six members fit in a
        /// single byte.
        /// </summary>
        public void WriteMask(BinaryWriter writer, bool[] propertyHasValues)
        {
            var masklength = propertyHasValues.Length/7;
            var propertyHasValuesMask = new BitArray((masklength + 1)*8);

            var j = 0;

            for (var i = 0; i < masklength; i++)
            {
                propertyHasValuesMask[j++] = true;
            }

            propertyHasValuesMask[j++] = false;

            for (var i = 0; i < propertyHasValues.Length; i++)
            {
                propertyHasValuesMask[j++] = propertyHasValues[i];
            }

            var bytes = new byte[masklength + 1];
            propertyHasValuesMask.CopyTo(bytes, 0);

            writer.Write(bytes);
        }


        /// <summary>
        /// Counts set bits up to the first cleared one to learn how many extra bytes follow, less
        /// those the count itself filled. It then gathers the rest of that byte and the extra bytes
        /// into one array. For the 10-member mask: the count is 1, odd = 7 - 1 = 6 and the size is
        /// 14. Bits 2 to 7 fill indexes 0 to 5 and the next byte fills 6 to 13, so the flags sit at
        /// 0 to 9.
        /// </summary>
        public BitArray ReadMask(BinaryReader reader)
        {
            byte mask_length = 0;
            var mask_run = true;
            BitArray propertyHasValuesBitArray = null;

            var j = 0;

            while (mask_run)
            {
                var mask = new BitArray(new[] {reader.ReadByte()});
                for (var i = 0; i < mask.Count; i++)
                {
                    if (mask[i])
                    {
                        mask_length++;
                        continue;
                    }

                    mask_run = false;

                    var odd = 7 - mask_length%8;
                    propertyHasValuesBitArray = new BitArray((mask_length - mask_length/8)*8 + odd);

                    i++;

                    for (; i < mask.Count; i++)
                    {
                        propertyHasValuesBitArray[j++] = mask[i];
                    }

                    break;
                }
            }

            if (mask_length > 0)
            {
                var tempBitArray = new BitArray(reader.ReadBytes(mask_length - mask_length/8));

                if (tempBitArray.Length != propertyHasValuesBitArray.Length - j)
                    throw new Exception(string.Format(@"Different length, bits.Length={0}, propertyHasValues={1}",
                        tempBitArray.Length, propertyHasValuesBitArray.Length - j));

                var k = 0;

                while (j < propertyHasValuesBitArray.Length)
                {
                    propertyHasValuesBitArray[j] = tempBitArray[k];
                    j++;
                    k++;
                }
            }

            return propertyHasValuesBitArray;
        }

        public override T CustomParse(string value)
        {
            // Only binary reading and writing are supported for DTOs; parsing one from text is
            // not.
            throw new NotSupportedException();
        }
    }
}
