/*
 * Holds one parsed TLV element: its tag, declared length, value bytes and raw encoding. The byte
 * arrays stay null until assigned, and the child list starts empty.
 */
using System.Windows.Forms;

namespace KeyTokenManager
{
    class ASN1Node
    {
        public ASN1Tag Tag;
        public int iLength;
        public byte[] abValue;
        public byte[] abRawData;
        public System.Collections.ArrayList arrlstChild;
        public ASN1Node()
        {
            Tag = new ASN1Tag();
            iLength = 0;
            abValue = null;
            abRawData = null;
            arrlstChild = new System.Collections.ArrayList();
        }
    }
}
