/*
 * Parses a DER buffer into a tree of ASN1Node objects kept in m_nodeRoot, then reads fields out of
 * that tree by fixed child-index paths. LoadFile or LoadData has to run first: each replaces the
 * root and calls MakeTree, which uses SetNodeTLV for one element and AppendChildNodes for the
 * contents of constructed elements, and also tries to expand bit-string and octet-string contents
 * as nested elements. GetCertInfo, GetDecryptedData, GetSignCertDerData and GetSignPriKeyData all
 * walk this one shared tree through GetNodeByPath, so their results reflect only the most recent
 * load. Each getter returns a code and fills an out parameter, which can be partly filled when the
 * code is an error.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace KeyTokenManager
{
  class ASN1Tree
  {
    /// <summary>
    /// The root of the last load, made new by each load; every getter path starts here.
    /// </summary>
    private ASN1Node m_nodeRoot;

    /// <summary>
    /// Result codes for the public methods other than the loaders. GetNodeByPath returns
    /// ERR_NULL_PATH or ERR_WRONG_PATH. Each getter reports its own failures with a single code:
    /// ERR_CERT_INFO, ERR_DEC_DATA, ERR_SIGN_CERT_DER or ERR_SIGN_PRI_KEY. GetDecryptedData also
    /// returns ERR_PASSWORD when the padding of the decrypted bytes does not check.
    /// </summary>
    public const int NO_ERROR = 0;
    public const int ERR_NULL_PATH = 1;
    public const int ERR_WRONG_PATH = 2;

    public const int ERR_CERT_INFO = 3;
    public const int ERR_DEC_DATA = 4;

    public const int ERR_PASSWORD = 5;
    
    public const int ERR_SIGN_CERT_DER = 6;
    public const int ERR_SIGN_PRI_KEY = 7;

    public ASN1Tree()
    {
      // The getters can run before any load. In that case any non-empty path gives ERR_WRONG_PATH,
      // because either the count check or the catch in GetNodeByPath stops at the empty root.
      m_nodeRoot = new ASN1Node();
    }

    /// <summary>
    /// This is a field initializer, so it runs on every construction. Encoding.GetEncoding throws
    /// when the runtime has no encoding registered under this name, and construction then fails.
    /// </summary>
    System.Text.Encoding korEncoding = System.Text.Encoding.GetEncoding("ks_c_5601-1987");

    /// <summary>
    /// A nonzero result is an ASN1Err code from SetNodeTLV or MakeTree. These share numbers with
    /// this class's constants but not their meaning.
    /// </summary>
    public int LoadFile(string sFileName)
    {
      // FileMode.Open throws for a missing file, so that case ends in an exception rather than an
      // error code. The buffer is sized from the stream length, cast to int.
      FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);

      byte[] abData = new byte[fs.Length];
      fs.Read(abData, 0, (int)fs.Length);
      fs.Close();

      // The root is replaced before parsing. A failed parse therefore leaves a partly built tree
      // in place of the previous one, and the getters read whatever was attached before the error.
      m_nodeRoot = new ASN1Node();
      return MakeTree(m_nodeRoot, abData, 0);
    }

    public int LoadData(byte[] abData)
    {
      // The caller's array is not kept. SetNodeTLV copies each value and raw encoding into new
      // arrays owned by the nodes.
      m_nodeRoot = new ASN1Node();
      return MakeTree(m_nodeRoot, abData, 0);
    }

    /// <summary>
    /// Parses the element at iOffset into nodeRoot and its subtree. The element must end exactly at
    /// the end of abData; trailing bytes give TLV_DATA_LENGTH_MISMATCH.
    /// </summary>
    private int MakeTree(ASN1Node nodeRoot, byte[] abData, int iOffset)
    {
      // iOffset is 1 when called for bit-string contents and 0 otherwise. A SetNodeTLV error is
      // returned before the node is touched.
      int iRetValue = SetNodeTLV(nodeRoot, abData, iOffset);
      if (iRetValue != NO_ERROR)
      {
        return iRetValue;
      }

      // abRawData holds the tag, length and value bytes, so this sum is where the element ends.
      // For example, at offset 1 of a 10-byte buffer a 9-byte element passes and an 8-byte element
      // fails.
      if (iOffset + nodeRoot.abRawData.Length != abData.Length)
      {
        return ASN1Err.TLV_DATA_LENGTH_MISMATCH;
      }

      // A constructed element has its children parsed into this node, and any child error is
      // returned unchanged. This differs from the bit-string and octet-string attempts below,
      // whose failures are swallowed.
      if (nodeRoot.Tag.bPC == ASN1Tag.PC_CONSTRUCTED) // constructed : choice
      {
        iRetValue = AppendChildNodes(nodeRoot);
        if (iRetValue != NO_ERROR)
        {
          return iRetValue;
        }
      }
      // Bit String (03)일 경우에도 트리를 생성해 본다.
      else if (nodeRoot.Tag.lNumber == ASN1Tag.NUM_BIT_STRING)
      {
        // Bit string contents are tried as nested DER after the leading unused-bits byte, hence
        // offset 1. On failure the node stays a leaf and the call still returns NO_ERROR.
        ASN1Node nodeChild = new ASN1Node();
        iRetValue = MakeTree(nodeChild, nodeRoot.abValue, 1);
        if (iRetValue == NO_ERROR)
        {
          nodeRoot.arrlstChild.Add(nodeChild);
        }
        else
        {
          return NO_ERROR;
        }
      }
      // Octet String (04)일 경우에도 트리를 생성해 본다.
      else if (nodeRoot.Tag.lNumber == ASN1Tag.NUM_OCTET_STRING)
      {
        // Octet-string contents are tried from their first byte. As with bit strings, the contents
        // must form exactly one element. For example, 04 03 41 42 43 becomes a child, while plain
        // text usually fails the length check, and the node then stays a leaf.
        ASN1Node nodeChild = new ASN1Node();
        iRetValue = MakeTree(nodeChild, nodeRoot.abValue, 0);
        if (iRetValue == NO_ERROR)
        {
          nodeRoot.arrlstChild.Add(nodeChild);
        }
        else
        {
          return NO_ERROR;
        }
      }

      return NO_ERROR;
    }

    /// <summary>
    /// Walks a constructed node's value, parsing one child element after another and advancing by
    /// each child's full raw length until the value is used up. Children are added in encoding
    /// order, so a child's list index is the path segment GetNodeByPath uses to reach it.
    /// </summary>
    private int AppendChildNodes(ASN1Node nodeCurrent)
    {
      // SetNodeTLV assigns abValue only for a positive length, so an empty constructed value
      // returns here before abValue is read.
      if (nodeCurrent.iLength == 0)
      {
        return NO_ERROR;
      }

      int iRetValue;
      ASN1Node nodeChild;

      for (int iOffset = 0; iOffset < nodeCurrent.abValue.Length; )
      {
        nodeChild = new ASN1Node();

        // Unlike MakeTree, a child need not end where the value ends; the next pass starts right
        // after it. SetNodeTLV's bounds check is made against this parent value, so a child can
        // never run past it.
        iRetValue = SetNodeTLV(nodeChild, nodeCurrent.abValue, iOffset);
        if (iRetValue != NO_ERROR)
        {
          return iRetValue;
        }
        // The child is added before any recursion. After a later error the caller still finds this
        // child and its partial subtree in the tree.
        nodeCurrent.arrlstChild.Add(nodeChild);

        if (nodeChild.Tag.bPC == ASN1Tag.PC_CONSTRUCTED) // constructed : choice
        {
          iRetValue = AppendChildNodes(nodeChild);
          if (iRetValue != NO_ERROR)
          {
            return iRetValue;
          }
        }
        // Bit String (03)일 경우에도 트리를 생성해 본다.
        else if (nodeChild.Tag.lNumber == ASN1Tag.NUM_BIT_STRING)
        {
          ASN1Node nodeSubChild = new ASN1Node();
          // This is the same nested attempt as in MakeTree. A failure just leaves the child a
          // leaf, and the loop goes on to the next sibling.
          iRetValue = MakeTree(nodeSubChild, nodeChild.abValue, 1);
          if (iRetValue == NO_ERROR)
          {
            nodeChild.arrlstChild.Add(nodeSubChild);
          }
          else
          {
            // CAdES OID가 bit string으로 나타나사 ASN1 Parsing이 실패할 수 있지만
            // 계속해서 Parsing을 진행해 준다.
          }
        }
        // Octet String (04)일 경우에도 트리를 생성해 본다.
        else if (nodeChild.Tag.lNumber == ASN1Tag.NUM_OCTET_STRING)
        {
          ASN1Node nodeSubChild = new ASN1Node();
          iRetValue = MakeTree(nodeSubChild, nodeChild.abValue, 0);
          if (iRetValue == NO_ERROR)
          {
            nodeChild.arrlstChild.Add(nodeSubChild);
          }
          else
          {
            // CAdES OID가 bit string으로 나타나사 ASN1 Parsing이 실패할 수 있지만
            // 계속해서 Parsing을 진행해 준다.
          }
        }

        // A raw encoding is at least two bytes, one tag byte and one length byte, so the offset
        // always grows. The loop stops exactly at the value's length, since no child may extend
        // past it.
        iOffset += nodeChild.abRawData.Length;
      }

      return NO_ERROR;
    }

    /// <summary>
    /// Parses one tag-length-value at iOffset into nodeToAppend without recursing. Returns
    /// NO_ERROR, or an ASN1Err code. abRawData gets the whole encoding so callers can step past it.
    /// </summary>
    private int SetNodeTLV(ASN1Node nodeToAppend, byte[] abData, int iOffset)
    {
      // iOldOffset marks the first tag byte, so the complete encoding can be copied into abRawData
      // at the end.
      int iOldOffset = iOffset;
      if (iOffset >= abData.Length)
      {
        return ASN1Err.DATA_OVERFLOW; // return error when invalid tag length
      }

      // Identifier
      byte bData = abData[iOffset++];
      // The identifier octet is split with the ASN1Tag masks into class, the primitive or
      // constructed flag, and the low tag-number bits.
      byte bClass = (byte)(bData & ASN1Tag.CLASS_MASK);
      byte bPC = (byte)(bData & ASN1Tag.PC_MASK);
      byte bNumber = (byte)(bData & ASN1Tag.NUM_MASK);
      long lNumber = bNumber;

      // Only universal-class tags get the checks below and the multi-byte tag number. For other
      // classes lNumber stays the low bits of the first byte, and no further identifier bytes are
      // read.
      if (bClass == ASN1Tag.CLASS_UNIVERSAL)
      {
        if (bPC == ASN1Tag.PC_PRIMITIVE)
        {
          // A primitive encoding is refused for these four tag numbers. The other branch refuses a
          // constructed encoding for the eight numbers it lists. Both return TAG_PC_STATE_MISMATCH
          // before the length is read.
          if (bNumber == ASN1Tag.NUM_EXTERNAL || bNumber == ASN1Tag.NUM_EMBEDDED_PDV
              || bNumber == ASN1Tag.NUM_SEQUENCE || bNumber == ASN1Tag.NUM_SET)
          {
            return ASN1Err.TAG_PC_STATE_MISMATCH; // wrong Universal class tag number
          }
        }
        else
        {
          if (bNumber == ASN1Tag.NUM_EOC || bNumber == ASN1Tag.NUM_BOOLEAN
              || bNumber == ASN1Tag.NUM_INTEGER || bNumber == ASN1Tag.NUM_NULL
              || bNumber == ASN1Tag.NUM_OBJECT_IDENTIFIER || bNumber == ASN1Tag.NUM_REAL
              || bNumber == ASN1Tag.NUM_ENUMERATED || bNumber == ASN1Tag.NUM_RELATIVE_OID)
          {
            return ASN1Err.TAG_PC_STATE_MISMATCH; // wrong Universal class Constructed encoding
          }
        }

        if (bNumber == ASN1Tag.NUM_RESERVED1 || bNumber == ASN1Tag.NUM_RESERVED2)
        {
          return ASN1Err.TAG_NUMBER_RESERVED;
        }

        // Reads up to nine further identifier bytes. A byte with its top bit set means more bytes
        // follow, and the first byte with it clear ends the number, leaving i as that byte's
        // index.
        if (bNumber == ASN1Tag.NUM_USE_LONG_FORM)
        {
          byte[] abTagNumData = new byte[9];
          int i = 0;
          for (i = 0; i < 9; i++)
          {
            if (iOffset >= abData.Length)
            {
              return ASN1Err.DATA_OVERFLOW; // return error when invalid tag length
            }
            abTagNumData[i] = abData[iOffset++];

            if ((abTagNumData[i] & 0x80) == 0x00)
            {
              break;
            }
          }
          
          // Rejects a number with no final byte within nine bytes. It also rejects a nine-byte
          // number whose first byte has 0x40 set; for example, nine bytes starting 0xC0 give
          // TAG_NUMBER_OVERFLOW.
          if (i == 9 || (i == 8 && (abTagNumData[0] & 0x40) != 0x00))
          {
            return ASN1Err.TAG_NUMBER_OVERFLOW; // limit exceeded implementation restriction
          }

          // Each byte contributes its low 7 bits below those of the bytes before it. For example,
          // 0x81 0x05 gives (1 << 7) + 5 = 133.
          lNumber = 0;
          for(int j = 0; j <= i; j++)
          {
            lNumber = lNumber << 7;
            lNumber += abTagNumData[j] & 0x7f;
          }
        }
      }
      
      // The length octet must exist after the identifier. Otherwise DATA_OVERFLOW is returned
      // before anything is stored.
      if (iOffset >= abData.Length)
      {
        return ASN1Err.DATA_OVERFLOW; // return error when invalid tag length
      }

      // Length
      byte bLength = abData[iOffset++];

      int iDataLength = 0;

      // In the short form a single byte from 0x00 to 0x7F is the length itself; for example, 0x05
      // gives a five-byte value.
      if ((bLength & 0x80) == 0x00)
      {
        iDataLength = bLength & 0x7F;
      }
      else if (bLength == 0x80)
      {
        return ASN1Err.LENGTH_INDEFINITE_FORM_NOT_SUPPORTED; // unexpected Indefinite length BER encoding
      }
      else if (bLength == 0xFF)
      {
        return ASN1Err.LENGTH_NOT_TO_BE_USED;
      }
      else // Long Form
      {
        // In the long form the low 7 bits count the big-endian length bytes that follow, and more
        // than four cannot fit an int. For example, 0x82 0x01 0x00 gives 256.
        bLength &= 0x7F;
        if (bLength > 4)
        {
          return ASN1Err.LENGTH_OVERFLOW; // overflow on conversion of length to signed integer
        }

        for (byte j = 0; j < bLength; j++)
        {
          iDataLength <<= 8;

          if (iOffset >= abData.Length)
          {
            return ASN1Err.DATA_OVERFLOW; // return error when invalid tag length
          }

          iDataLength |= abData[iOffset++];

          // With four length bytes the first must be below 128, so the shifted result stays a
          // non-negative int. For example, 0x84 0x80 followed by three bytes gives
          // LENGTH_OVERFLOW.
          if (j == 0 && bLength == 0x04 && iDataLength >= 128)
          {
            return ASN1Err.LENGTH_OVERFLOW; // overflow on conversion of length to signed integer
          }
        }
      }

      // Data Value
      if (iDataLength > abData.Length - iOffset)
      {
        // The comparison is made against the count of bytes remaining, so iOffset + iDataLength is
        // never computed and cannot overflow.
        return ASN1Err.DATA_OVERFLOW; // return error when invalid tag length
      }

      // Nothing is written to the node until every check has passed, so a failed call leaves
      // nodeToAppend exactly as it was.
      nodeToAppend.Tag.bClass = bClass;
      nodeToAppend.Tag.bPC = bPC;
      nodeToAppend.Tag.lNumber = lNumber;
      nodeToAppend.iLength = iDataLength;

      // A zero-length value does not assign abValue here, and abRawData then holds only the tag
      // and length bytes.
      if (iDataLength > 0)
      {
        nodeToAppend.abValue = new byte[iDataLength];
        Buffer.BlockCopy(abData, iOffset, nodeToAppend.abValue,
                          0, iDataLength);
        iOffset += iDataLength;
      }

      // abRawData spans from the first tag byte to the end of the value. For example, 30 03 02 01
      // 05 gives 5 bytes, which MakeTree checks against the buffer end and AppendChildNodes uses
      // as its step.
      nodeToAppend.abRawData = new byte[iOffset - iOldOffset];
      Buffer.BlockCopy(abData, iOldOffset, nodeToAppend.abRawData,
                        0, iOffset - iOldOffset);

      return NO_ERROR;
    }

    /// <summary>
    /// Fills four display strings. Slots 0, 2 and 1 come from name entries whose identifier has
    /// third byte 0x03, 0x0A or 0x0B, and slot 3 is a date built from a time value. Whether /0/0/0
    /// resolves picks the layout: if it does, it must hold 0x02 and the entries and times are read
    /// at /0/5 and /0/4; otherwise they are read at /0/2 and /0/3. A slot with no matching entry
    /// stays null.
    /// </summary>
    public int GetCertInfo(out string[] asCertInfo)
    {
      asCertInfo = new string[4];

      int iResult = NO_ERROR;
      ASN1Node nodeTemp, nodeTemp2;
      string sTemp;
      iResult = GetNodeByPath(out nodeTemp, "/0/0/0");
      if (iResult == NO_ERROR)
      {
        // Only the first value byte is checked. Anything other than 0x02 fails the call before any
        // entry is read.
        if (nodeTemp.abValue[0] != 0x02)
        {
          return ERR_CERT_INFO;
        }

        iResult = GetNodeByPath(out nodeTemp, "/0/5");
        if (iResult != NO_ERROR)
        {
          return ERR_CERT_INFO;
        }
        // The loop visits the entries from last to first, and each match overwrites its slot. When
        // two entries share a selector byte, the entry with the lowest index is the one kept.
        Int64 iTempCount = nodeTemp.arrlstChild.Count;

        // The post-decrement tests first and then decrements, so with 3 entries the body sees 2, 1
        // and 0.
        while(iTempCount-- > 0)
        {
          // Each entry is read as a set whose first child is a pair. The pair's child 0 holds the
          // identifier bytes and child 1 holds the value bytes.
          iResult = GetNodeByPath(out nodeTemp, "/0/5/" + iTempCount.ToString() + "/0/0");
          if (iResult != NO_ERROR)
          {
            return ERR_CERT_INFO;
          }

          iResult = GetNodeByPath(out nodeTemp2, "/0/5/" + iTempCount.ToString() + "/0/1");
          if (iResult != NO_ERROR)
          {
            return ERR_CERT_INFO;
          }

          // Only identifiers starting 0x55 0x04 are accepted, and the third byte picks the slot.
          // 0x06 is skipped, and any other byte fails the whole call even if some slots were
          // already filled.
          if (nodeTemp.abValue[0] != 0x55 || nodeTemp.abValue[1] != 0x04)
          {
            return ERR_CERT_INFO;
          }

          switch (nodeTemp.abValue[2])
          {
            case (0x03):
              // The bytes are decoded as UTF-8, whatever string type the element carries.
              asCertInfo[0] = System.Text.Encoding.UTF8.GetString(nodeTemp2.abValue);
              break;

            case (0x0A):
              asCertInfo[2] = System.Text.Encoding.UTF8.GetString(nodeTemp2.abValue);
              break;

            case (0x0B):
              sTemp = System.Text.Encoding.UTF8.GetString(nodeTemp2.abValue);
              // The known values are replaced by fixed display labels, and an unknown value is
              // stored unchanged. The comparison is case-sensitive and exact.
              if (string.Compare(sTemp, "personal") == 0)
              {
                asCertInfo[1] = "개인 범용";
              }
              else if (string.Compare(sTemp, "personal4IB") == 0)
              {
                asCertInfo[1] = "개인 금융";
              }
              else if (string.Compare(sTemp, "corporation4EC") == 0)
              {
                asCertInfo[1] = "법인 범용";
              }
              else if (string.Compare(sTemp, "corporation") == 0)
              {
                asCertInfo[1] = "법인 금융";
              }
              else if (string.Compare(sTemp, "xUse4Esero") == 0)
              {
                asCertInfo[1] = "전자세금";
              }
              else
              {
                asCertInfo[1] = sTemp;
              }
              break;

            default:
              return ERR_CERT_INFO;

            // 0x06 is accepted and ignored. Placing this case after default does not change which
            // case matches.
            case (0x06):
              break;
          }
        }

        // The second child under /0/4 supplies slot 3. Its first six characters are taken as
        // two-character groups, so text starting "aabbcc" becomes "20aa-bb-cc".
        iResult = GetNodeByPath(out nodeTemp, "/0/4/1");
        if (iResult != NO_ERROR)
        {
          return ERR_CERT_INFO;
        }
        
        sTemp = System.Text.Encoding.UTF8.GetString(nodeTemp.abValue);
        // Text shorter than six characters makes Substring throw instead of returning a code.
        asCertInfo[3] = "20" + sTemp.Substring(0, 2) + "-" + sTemp.Substring(2, 2) + "-" + sTemp.Substring(4, 2);
      }
      else
      {
        // In the second layout, used when /0/0/0 does not resolve, the entries are under /0/2 and
        // the time pair is under /0/3. Each entry is handled as in the first layout.
        iResult = GetNodeByPath(out nodeTemp, "/0/2");
        if (iResult != NO_ERROR)
        {
          return ERR_CERT_INFO;
        }
        Int64 iTempCount = nodeTemp.arrlstChild.Count;
        
        while(iTempCount-- > 0)
        {
          iResult = GetNodeByPath(out nodeTemp, "/0/2/" + iTempCount.ToString() + "/0/0");
          if (iResult != NO_ERROR)
          {
            return ERR_CERT_INFO;
          }

          iResult = GetNodeByPath(out nodeTemp2, "/0/2/" + iTempCount.ToString() + "/0/1");
          if (iResult != NO_ERROR)
          {
            return ERR_CERT_INFO;
          }

          if (nodeTemp.abValue[0] != 0x55 || nodeTemp.abValue[1] != 0x04)
          {
            return ERR_CERT_INFO;
          }

          switch (nodeTemp.abValue[2])
          {
            case (0x03):
              asCertInfo[0] = System.Text.Encoding.UTF8.GetString(nodeTemp2.abValue);
              break;

            case (0x0A):
              asCertInfo[2] = System.Text.Encoding.UTF8.GetString(nodeTemp2.abValue);
              break;

            case (0x0B):
              sTemp = System.Text.Encoding.UTF8.GetString(nodeTemp2.abValue);
              if (string.Compare(sTemp, "personal") == 0)
              {
                asCertInfo[1] = "개인 범용";
              }
              else if (string.Compare(sTemp, "personal4IB") == 0)
              {
                asCertInfo[1] = "개인 금융";
              }
            
              else if (string.Compare(sTemp, "corporation4EC") == 0)
              {
                asCertInfo[1] = "법인 범용";
              }
              else if (string.Compare(sTemp, "corporation") == 0)
              {
                asCertInfo[1] = "법인 금융";
              }
              else if (string.Compare(sTemp, "xUse4Esero") == 0)
              {
                asCertInfo[1] = "전자세금";
              }
              else
              {
                asCertInfo[1] = sTemp;
              }
              break;

            default:
              return ERR_CERT_INFO;

            case (0x06):
              break;
          }
        }

        // As above, the second child of the time pair gives slot 3, in the same "20aa-bb-cc" form.
        iResult = GetNodeByPath(out nodeTemp, "/0/3/1");
        if (iResult != NO_ERROR)
        {
          return ERR_CERT_INFO;
        }

        sTemp = System.Text.Encoding.UTF8.GetString(nodeTemp.abValue);
        asCertInfo[3] = "20" + sTemp.Substring(0, 2) + "-" + sTemp.Substring(2, 2) + "-" + sTemp.Substring(4, 2);
      }

      return NO_ERROR;
    }

    /// <summary>
    /// Resolves a path of child indexes such as "/0/5/2", starting from the root. The path must
    /// begin with '/', and each later segment is an int index into the current node's child list.
    /// An empty path selects the root.
    /// </summary>
    private int GetNodeByPath(out ASN1Node nodeSelected, string sPath)
    {
      nodeSelected = null;

      if (sPath == null)
      {
        return ERR_NULL_PATH;
      }

      // TrimStart and TrimEnd with an empty array remove white space, so " /0/1 " resolves the
      // same as "/0/1".
      sPath = sPath.TrimEnd(new char[] { }).TrimStart(new char[] { });

      if (string.Compare(sPath, "") == 0)
      {
        nodeSelected = this.m_nodeRoot;
        return NO_ERROR;
      }

      // A path without a leading slash leaves a non-empty first segment and is refused. A trailing
      // slash leaves an empty last segment, which Convert.ToInt32 rejects, and the catch turns
      // that into ERR_WRONG_PATH.
      string[] asSplitPath = sPath.Split(new char[] { '/' });
      if (string.Compare(asSplitPath[0], "") != 0)
      {
        return ERR_WRONG_PATH;
      }

      nodeSelected = this.m_nodeRoot;
      try
      {
        for (int i = 1; i < asSplitPath.Length; i++)
        {
          // Non-numeric text throws, and a negative index passes the count check but then throws
          // in the indexer. Both reach the catch. On any error nodeSelected may hold the last node
          // reached rather than null, so callers must test the code first.
          int iPath = Convert.ToInt32(asSplitPath[i]);
          if (iPath >= nodeSelected.arrlstChild.Count)
          {
            return ERR_WRONG_PATH;
          }
          nodeSelected = (ASN1Node)(nodeSelected.arrlstChild[iPath]);
        }
      }
      catch
      {
        return ERR_WRONG_PATH;
      }

      return NO_ERROR;
    }

    /// <summary>
    /// Decrypts the loaded structure with a password. /0/0 must match one of two scheme
    /// identifiers. The PBES2 branch derives a 16-byte key with Rfc2898DeriveBytes (HMAC-SHA1 by
    /// default) and reads the IV from the tree; the other branch derives 20 bytes with
    /// PasswordDeriveBytes and builds both key and IV from them. Both decrypt the value at /1 with
    /// SEED.CBC and strip the trailing padding. ERR_DEC_DATA marks a layout or identifier mismatch,
    /// and ERR_PASSWORD marks padding that fails to check.
    /// </summary>
    public int GetDecryptedData(out byte[] abData, string sPassword)
    {
      abData = null;

      ASN1Node nodeTemp, nodeTemp2;
      byte[] abPBES2OID = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0D };
      byte[] abPBKDF2OID = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0C };
      byte[] abSEEDOID = { 0x2A, 0x83, 0x1A, 0x8C, 0x9A, 0x44, 0x01, 0x04 };
      byte[] abPBEWithSHA1AndSEEDCBCOID = { 0x2A, 0x83, 0x1A, 0x8C, 0x9A, 0x44, 0x01, 0x0F };

      // The identifiers are compared as raw value bytes in full, so the element must hold exactly
      // the bytes in the arrays above.
      int iResult = GetNodeByPath(out nodeTemp, "/0/0");
      if (iResult != NO_ERROR)
      {
       return ERR_DEC_DATA;
      }

      if (CompareByteArray(nodeTemp.abValue, abPBES2OID))
      {
        // In this layout /0/1/0/0 and /0/1/1/0 hold two more identifiers. Both must equal
        // abPBKDF2OID and abSEEDOID, or ERR_DEC_DATA is returned.
        iResult = GetNodeByPath(out nodeTemp, "/0/1/0/0");
        if (iResult != NO_ERROR)
        {
          return ERR_DEC_DATA;
        }

        iResult = GetNodeByPath(out nodeTemp2, "/0/1/1/0");
        if (iResult != NO_ERROR)
        {
          return ERR_DEC_DATA;
        }

        if (CompareByteArray(nodeTemp.abValue, abPBKDF2OID) &&
            CompareByteArray(nodeTemp2.abValue, abSEEDOID))
        {
          // salt
          iResult = GetNodeByPath(out nodeTemp, "/0/1/0/1/0");
          if (iResult != NO_ERROR)
          {
            return ERR_DEC_DATA;
          }

          // iteration count
          iResult = GetNodeByPath(out nodeTemp2, "/0/1/0/1/1");
          if (iResult != NO_ERROR)
          {
            return ERR_DEC_DATA;
          }

          // The salt is copied into a new array before being passed to the key generator.
          byte[] abSalt = new byte[nodeTemp.abValue.Length];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abSalt, 0, nodeTemp.abValue.Length);
          
          byte[] abIterationCount = (byte[])nodeTemp2.abValue.Clone();
          if (BitConverter.IsLittleEndian)
          {
            // The INTEGER is big-endian. A copy is reversed, so the tree node keeps its bytes for
            // the next call. ToUInt16 then reads the two lowest-order bytes: {0x08, 0x00} becomes
            // {0x00, 0x08}, read as 0x0800 = 2048.
            Array.Reverse(abIterationCount);
          }
          int iIterationCount = BitConverter.ToUInt16(abIterationCount, 0);

          // SEED Key
          Rfc2898DeriveBytes KeyGenerator = new Rfc2898DeriveBytes(sPassword, abSalt, iIterationCount);
          // The first 16 derived bytes become the SEED key. The iteration count comes from
          // ToUInt16, so it is limited to 0 through 65535, and a count of 0 makes the
          // Rfc2898DeriveBytes constructor throw.
          byte[] abSEEDKey = KeyGenerator.GetBytes(16);

          // 초기화 벡터(16B)
          iResult = GetNodeByPath(out nodeTemp, "/0/1/1/1");
          if (iResult != NO_ERROR)
          {
            return ERR_DEC_DATA;
          }

          // 암호화 데이터
          iResult = GetNodeByPath(out nodeTemp2, "/1");
          if (iResult != NO_ERROR)
          {
            return ERR_DEC_DATA;
          }

          SEED SEEDCrypto = new SEED();
          // CBC replaces the array it is given by the result. It is given a detached node's
          // value, so the tree keeps the ciphertext and a retry with another password decrypts
          // it again. A null or empty result counts as failure.
          nodeTemp2 = new ASN1Node() { abValue = nodeTemp2.abValue };
          SEEDCrypto.CBC(ref nodeTemp2.abValue, abSEEDKey, nodeTemp.abValue, 1);

          if (nodeTemp2.abValue == null || nodeTemp2.abValue.Length == 0)
          {
            return ERR_DEC_DATA;
          }

          // The last byte gives the pad length. For example, a 32-byte result ending in 0x04 must
          // end with four 0x04 bytes, and abData then receives the first 28. A pad byte of 0, or
          // one larger than the result, gives ERR_PASSWORD.
          int iPadLength = nodeTemp2.abValue[nodeTemp2.abValue.Length - 1];
          if (iPadLength < 1 || iPadLength > nodeTemp2.abValue.Length)
          {
            return ERR_PASSWORD;
          }
          for (int i = nodeTemp2.abValue.Length - iPadLength; i < nodeTemp2.abValue.Length; i++)
          {
            if (nodeTemp2.abValue[i] != iPadLength)
            {
              return ERR_PASSWORD;
            }
          }

          abData = new byte[nodeTemp2.abValue.Length - iPadLength];
          Buffer.BlockCopy(nodeTemp2.abValue, 0, abData, 0, nodeTemp2.abValue.Length - iPadLength);
        }
        else
        {
          return ERR_DEC_DATA;
        }
      }
      else if (CompareByteArray(nodeTemp.abValue, abPBEWithSHA1AndSEEDCBCOID))
      {
        // salt
        iResult = GetNodeByPath(out nodeTemp, "/0/1/0");
        if (iResult != NO_ERROR)
        {
          return ERR_DEC_DATA;
        }

        // iteration count
        iResult = GetNodeByPath(out nodeTemp2, "/0/1/1");
        if (iResult != NO_ERROR)
        {
          return ERR_DEC_DATA;
        }

        byte[] abSalt = new byte[nodeTemp.abValue.Length];
        Buffer.BlockCopy(nodeTemp.abValue, 0, abSalt, 0, nodeTemp.abValue.Length);

        byte[] abIterationCount = (byte[])nodeTemp2.abValue.Clone();
        if (BitConverter.IsLittleEndian)
        {
          // Same reversal of a copy as the PBES2 branch; only the two lowest-order bytes of the
          // count are used.
          Array.Reverse(abIterationCount);
        }
        int iIterationCount = BitConverter.ToUInt16(abIterationCount, 0);

        // SEED Key
        PasswordDeriveBytes KeyGenerator = new PasswordDeriveBytes(sPassword, abSalt, "SHA1", iIterationCount);
        // The 20 derived bytes are split: bytes 0 to 15 become the key, and bytes 16 to 19 are
        // hashed with SHA-1. The first 16 of the 20 digest bytes form the IV.
        byte[] abMidResultKey = KeyGenerator.GetBytes(20);

        byte[] abSEEDKey = new byte[16];
        byte[] abInitVector = new byte[4];

        Buffer.BlockCopy(abMidResultKey, 0, abSEEDKey, 0, 16);
        Buffer.BlockCopy(abMidResultKey, 16, abInitVector, 0, 4);

        SHA1 SHA1Crypto = new SHA1CryptoServiceProvider();
        byte[] abIVHash = SHA1Crypto.ComputeHash(abInitVector);

        byte[] abSEEDInitVector = new byte[16];
        Buffer.BlockCopy(abIVHash, 0, abSEEDInitVector, 0, 16);

        // 암호화 데이터
        iResult = GetNodeByPath(out nodeTemp2, "/1");
        if (iResult != NO_ERROR)
        {
          return ERR_DEC_DATA;
        }

        SEED SEEDCrypto = new SEED();
        // As in the PBES2 branch, a detached node takes the result and the tree keeps the
        // ciphertext.
        nodeTemp2 = new ASN1Node() { abValue = nodeTemp2.abValue };
        SEEDCrypto.CBC(ref nodeTemp2.abValue, abSEEDKey, abSEEDInitVector, 1);

        if (nodeTemp2.abValue == null || nodeTemp2.abValue.Length == 0)
        {
          return ERR_DEC_DATA;
        }

        // The padding is checked as in the PBES2 branch, so the same 0x04 example applies and a
        // bad pad gives ERR_PASSWORD.
        int iPadLength = nodeTemp2.abValue[nodeTemp2.abValue.Length - 1];
        if (iPadLength < 1 || iPadLength > nodeTemp2.abValue.Length)
        {
          return ERR_PASSWORD;
        }
        for (int i = nodeTemp2.abValue.Length - iPadLength; i < nodeTemp2.abValue.Length; i++)
        {
          if (nodeTemp2.abValue[i] != iPadLength)
          {
            return ERR_PASSWORD;
          }
        }

        abData = new byte[nodeTemp2.abValue.Length - iPadLength];
        Buffer.BlockCopy(nodeTemp2.abValue, 0, abData, 0, nodeTemp2.abValue.Length - iPadLength);
      }
      else
      {
        return ERR_DEC_DATA;
      }

      return NO_ERROR;
    }

    /// <summary>
    /// Used for every identifier check, so a value matches only in full, never as a prefix. For
    /// example, an 8-byte value never equals a 9-byte reference even when its bytes are a prefix of
    /// it.
    /// </summary>
    private bool CompareByteArray(byte[] abData1, byte[] abData2)
    {
      // 둘 중 하나가 null인 경우
      if (abData1 == null && abData2 != null ||
          abData1 != null && abData2 == null)
      {
        return false;
      }

      // 둘 다 null이 아닌 경우
      if (abData1 != null && abData2 != null)
      {
        // 길이가 틀린 경우
        if (abData1.Length != abData2.Length)
        {
          return false;
        }

        // 길이가 같은 경우
        for (int i = 0; i < abData1.Length; i++)
        {
          if (abData1[i] != abData2[i])
          {
            return false;
          }
        }
      }

      // 둘 다 null이거나 둘 다 null이 아니고 값이 같은 경우
      return true;
    }

    /// <summary>
    /// Produces two entries. The first is the value at /0/7/0/1/1/0 when /0/7/0/1/0 resolves and
    /// equals abOID; otherwise it is the fixed abRootCA bytes. The second is the complete encoding
    /// of /0/5 in the first layout or of /0/2 in the other. On error the list can already hold the
    /// first entry.
    /// </summary>
    public int GetSignCertDerData(out List<byte[]> labData)
    {
      labData = new List<byte[]>();

      ASN1Node nodeTemp;

      int iResult = GetNodeByPath(out nodeTemp, "/0/7/0/1/0");
      if (iResult == NO_ERROR)
      {
        byte[] abOID = { 0x55, 0x1D, 0x0E };
        if (!CompareByteArray(nodeTemp.abValue, abOID))
        {
          return ERR_SIGN_CERT_DER;
        }

        // Once the identifier matches, this nested value is required, and its value bytes are
        // added without copying them.
        iResult = GetNodeByPath(out nodeTemp, "/0/7/0/1/1/0");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_CERT_DER;
        }

        labData.Add(nodeTemp.abValue);

        iResult = GetNodeByPath(out nodeTemp, "/0/5");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_CERT_DER;
        }

        // The limit applies to the value length, while the raw encoding added next is longer. For
        // example, a 255-byte value has a long-form length, so the encoding added is 1 + 2 + 255 =
        // 258 bytes.
        if (nodeTemp.abValue.Length > 255)
        {
          return ERR_SIGN_CERT_DER;
        }

        labData.Add(nodeTemp.abRawData);
      }
      else
      {
        // In this layout these fixed bytes take the place of a value from the tree as the first
        // entry.
        byte[] abRootCA = { 0x63, 0x72, 0x6F, 0x73, 0x73, 0x63, 0x65, 0x72, 0x74, 0x72, 0x61, 0x61, 0x64, 0x6D, 0x69, 0x6E };
        labData.Add(abRootCA);
        
        iResult = GetNodeByPath(out nodeTemp, "/0/2");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_CERT_DER;
        }

        // The same 255-byte value limit applies here, and again the full raw encoding is what gets
        // added.
        if (nodeTemp.abValue.Length > 255)
        {
          return ERR_SIGN_CERT_DER;
        }

        labData.Add(nodeTemp.abRawData);
      }

      return NO_ERROR;
    }

    /// <summary>
    /// Entries are positional: a first entry, then the values in tree order. A value one byte over
    /// its accepted size loses its leading 0x00. Accepted sizes are 128 or 256 bytes for the first
    /// and third values, up to 32 for the second, and 64 or 128 for the rest; a shorter one of the
    /// rest gets leading zeros up to half the first value's size.
    /// </summary>
    public int GetSignPriKeyData(out List<byte[]> labData)
    {
      labData = new List<byte[]>();

      ASN1Node nodeTemp;

      int iResult;
      int iDataLength;

      // Whether /3/0/0 resolves picks the layout. If it does, the values sit under /2/0 and the
      // first entry comes from /3/0/1/0; otherwise they are direct children of the root and the
      // first entry is 20 zero bytes.
      iResult = GetNodeByPath(out nodeTemp, "/3/0/0");
      if (iResult == NO_ERROR)
      {
        // This value must equal abOID in full. The value of /3/0/1/0 without its first byte then
        // becomes the first entry; for example, 21 bytes give 20.
        byte[] abOID = { 0x2A, 0x83, 0x1A, 0x8C, 0x9A, 0x44, 0x0A, 0x01, 0x01, 0x03 };
        if (!CompareByteArray(nodeTemp.abValue, abOID))
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/3/0/1/0");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }

        byte[] abNewData = new byte[nodeTemp.abValue.Length - 1];
        Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData, 0, nodeTemp.abValue.Length - 1);
        labData.Add(abNewData);

        // /1/0 must equal abOID2 and /2/0/0 must start with 0x00. These checks only gate the call
        // and add nothing to labData.
        byte[] abOID2 = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };
        iResult = GetNodeByPath(out nodeTemp, "/1/0");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        if (!CompareByteArray(nodeTemp.abValue, abOID2))
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/0");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        if (nodeTemp.abValue[0] != 0)
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/1");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        // For example, a 257-byte value starting with 0x00 is added as 256 bytes, while a 257-byte
        // value starting with any other byte fails.
        if (iDataLength == 128 || iDataLength == 256)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 129 || iDataLength == 257))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/2");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        // Any length up to 32, short values included, is kept as is. A 33-byte value needs a
        // leading 0x00, which is dropped.
        if (iDataLength <= 32)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && iDataLength == 33)
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/3");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 128 || iDataLength == 256)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 129 || iDataLength == 257))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength == 255)
        {
          // A 255-byte value is not copied: 256 zero bytes are added in its place.
          byte[] abDummy = new byte[256];
          labData.Add(abDummy);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/4");
        if (iResult != NO_ERROR)
        {
          // A missing /2/0/4 still ends with NO_ERROR, leaving four entries: the first entry and
          // three values. Every later missing path is an error.
          return NO_ERROR;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          // labData[1] is the first value after the first entry. If it is 256 bytes, a 100-byte
          // value is placed at offset 28 of a 128-byte array of zeros. A 64-byte value matches the
          // first test and stays 64 bytes, even though it is shorter than 128.
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        // This value and the three after it follow the same three size rules as /2/0/4, but a
        // missing path fails the call.
        iResult = GetNodeByPath(out nodeTemp, "/2/0/5");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && ( iDataLength == 65 || iDataLength == 129 ))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/6");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/7");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2/0/8");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }
      }
      else
      {
        // In the other layout the first entry is 20 zero bytes, and the values come from root
        // children /1 to /8 under the same size rules. /0 must start with 0x00.
        byte[] abVersion = new byte[20];
        labData.Add(abVersion);

        iResult = GetNodeByPath(out nodeTemp, "/0");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        if (nodeTemp.abValue[0] != 0)
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/1");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }

        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 128 || iDataLength == 256)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 129 || iDataLength == 257))
        {
          byte[] abNewData = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/2");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength <= 32)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && iDataLength == 33)
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/3");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 128 || iDataLength == 256)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 129 || iDataLength == 257))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/4");
        if (iResult != NO_ERROR)
        {
          // As in the nested layout, a missing /4 ends the call with NO_ERROR and four entries.
          return NO_ERROR;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        // From here to /8 every child is required, and each uses the 64/128 test, the leading-zero
        // test, or padding to half the length of labData[1].
        iResult = GetNodeByPath(out nodeTemp, "/5");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/6");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && ( iDataLength == 65 || iDataLength == 129 ))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/7");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }

        iResult = GetNodeByPath(out nodeTemp, "/8");
        if (iResult != NO_ERROR)
        {
          return ERR_SIGN_PRI_KEY;
        }
        iDataLength = nodeTemp.abValue.Length;
        if (iDataLength == 64 || iDataLength == 128)
        {
          labData.Add(nodeTemp.abValue);
        }
        else if (nodeTemp.abValue[0] == 0 && (iDataLength == 65 || iDataLength == 129))
        {
          byte[] abNewData2 = new byte[nodeTemp.abValue.Length - 1];
          Buffer.BlockCopy(nodeTemp.abValue, 1, abNewData2, 0, nodeTemp.abValue.Length - 1);
          labData.Add(abNewData2);
        }
        else if (iDataLength < labData[1].Length / 2)
        {
          byte[] abNewData2 = new byte[labData[1].Length / 2];
          Buffer.BlockCopy(nodeTemp.abValue, 0, abNewData2, abNewData2.Length - iDataLength, iDataLength);
          labData.Add(abNewData2);
        }
        else
        {
          return ERR_SIGN_PRI_KEY;
        }
      }

      return NO_ERROR;
    }
 
  }
}
