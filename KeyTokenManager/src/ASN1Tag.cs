/*
 * Describes an ASN.1 identifier octet by splitting it with three masks: the top two bits give the
 * class, bit 0x20 gives the primitive or constructed flag, and the low five bits give the tag
 * number. The class and P/C constants keep their bit positions, so bClass and bPC hold the masked
 * byte without shifting.
 */
using System;
using System.Windows.Forms;

namespace KeyTokenManager
{
    class ASN1Tag
    {
        //Class definitions
        public const byte CLASS_MASK = 0xC0;
        public const byte CLASS_UNIVERSAL = 0x00;
        public const byte CLASS_APPLICATION = 0x40;
        public const byte CLASS_CONTEXT_SPECIFIC = 0x80;
        public const byte CLASS_PRIVATE = 0xC0;

        //'P' or 'C'
        public const byte PC_MASK = 0x20;
        public const byte PC_PRIMITIVE = 0x00;
        public const byte PC_CONSTRUCTED = 0x20;

        //Tag Number
        public const byte NUM_MASK = 0x1F;
        public const byte NUM_EOC = 0x00;
        public const byte NUM_BOOLEAN = 0x01;
        public const byte NUM_INTEGER = 0x02;
        public const byte NUM_BIT_STRING = 0x03;
        public const byte NUM_OCTET_STRING = 0x04;
        public const byte NUM_NULL = 0x05;
        public const byte NUM_OBJECT_IDENTIFIER = 0x06;
        public const byte NUM_OBJECT_DESCRIPTOR = 0x07;
        public const byte NUM_EXTERNAL = 0x08;
        public const byte NUM_REAL = 0x09;
        public const byte NUM_ENUMERATED = 0x0A;
        public const byte NUM_EMBEDDED_PDV = 0x0B;
        public const byte NUM_UTF8_STRING = 0x0C;
        public const byte NUM_RELATIVE_OID = 0x0D;
        public const byte NUM_RESERVED1 = 0x0E;
        public const byte NUM_RESERVED2 = 0x0F;
        public const byte NUM_SEQUENCE = 0x10; // 16 
        public const byte NUM_SET = 0x11;
        public const byte NUM_NUMERIC_STRING = 0x12;
        public const byte NUM_PRINTABLE_STRING = 0x13;
        public const byte NUM_T61_STRING = 0x14;
        public const byte NUM_VIDEOTEXT_STRING = 0x15;
        public const byte NUM_IA5_STRING = 0x16;
        public const byte NUM_UTC_TIME = 0x17; //23
        public const byte NUM_GENERALIZED_TIME = 0x18;
        public const byte NUM_GRAPHIC_STRING = 0x19;
        public const byte NUM_VISIBLE_STRING = 0x1A;
        public const byte NUM_GENERAL_STRING = 0x1B;
        public const byte NUM_UNIVERSAL_STRING = 0x1C;
        public const byte NUM_CHARACTER_STRING = 0x1D;
        public const byte NUM_BMP_STRING = 0x1E;
        /// <summary>
        /// A low five-bit value of 0x1F does not name a type. Under X.690 it means the tag number
        /// continues in the following octets.
        /// </summary>
        public const byte NUM_USE_LONG_FORM = 0x1F;

        //Data structure
        public byte bClass;
        public byte bPC;
        /// <summary>
        /// Int64 leaves room for tag numbers above 30, which only the multi-octet form can carry.
        /// </summary>
        public Int64 lNumber;

        //Constructor
        public ASN1Tag()
        {
            // The defaults describe a universal primitive tag with number 0, the same value as
            // NUM_EOC.
            bClass = CLASS_UNIVERSAL;
            bPC = PC_PRIMITIVE;
            lNumber = 0;
        }
    }
}
