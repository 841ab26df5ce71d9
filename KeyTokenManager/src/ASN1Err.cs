/*
 * Maps the integer error codes of an ASN.1 decoder to short readable messages. Zero means success,
 * and each nonzero constant names one way a tag, a length or a whole TLV element can fail to
 * parse.
 */
using System.Windows.Forms;
namespace KeyTokenManager
{
    class ASN1Err
    {
        public const int NO_ERROR = 0;
        public const int DATA_OVERFLOW = 1;
        public const int TAG_PC_STATE_MISMATCH = 2;                                 //The tag's primitive or constructed indicator does not match the tag number, it may be caused by a wrong tag data or an unsupported special tag number. 
        public const int TAG_NUMBER_RESERVED = 3;
        public const int TAG_NUMBER_OVERFLOW = 4;
        public const int LENGTH_NOT_TO_BE_USED = 5;
        public const int LENGTH_OVERFLOW = 6;
        public const int LENGTH_INDEFINITE_FORM_NOT_SUPPORTED = 7;
        public const int TLV_DATA_LENGTH_MISMATCH = 8;

        /// <summary>
        /// Returns the fixed message for a known code. Any other value, such as 42, falls to the
        /// default branch and yields "Unknown Error Code (42)." instead of throwing.
        /// </summary>
        public string ErrorString (int iErrorCode)
        {
			switch(iErrorCode){
				case NO_ERROR:
					return "No error.";
				case DATA_OVERFLOW:
					return "Data overflow.";
				case TAG_PC_STATE_MISMATCH:
					return "Mismatch tag P/C state and tag number.";
				case TAG_NUMBER_RESERVED:
					return "Reserved tag number.";
				case TAG_NUMBER_OVERFLOW:
					return "Tag number overflow.";
				case LENGTH_NOT_TO_BE_USED:
					return "Length not to be used.";
				case LENGTH_OVERFLOW:
					return "Length overflow.";
				case LENGTH_INDEFINITE_FORM_NOT_SUPPORTED:
					return "The indefinite form length is not supported.";
				case TLV_DATA_LENGTH_MISMATCH:
					return "Mismatch TLV and data length.";
				default:
					return "Unknown Error Code (" + iErrorCode + ").";
            }
        }
    }
}
