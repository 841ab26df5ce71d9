using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KeyTokenInit;

namespace KeyTokenManager
{
    /// <summary>
    /// The KeyToken security token, reached only through KeyTokenInit.SCard. The token keeps its
    /// data as numbered objects: per slot a certificate, its parts and its key parts, and a backup
    /// area of a header, a folder name, a certificate and a key. Certificates and the backup header
    /// are read without the PIN; everything written, erased or read from the backup needs it.
    /// Return codes: 0 done; 7, 8, 9, 10 a wrong PIN with 4, 3, 2, 1 tries left; 11 this wrong
    /// PIN locked the token; 12 the token was already locked; ERR_FAIL anything else. Transport
    /// errors throw, as SCard does.
    /// </summary>
    class KeyToken
    {
        private const int ERR_FAIL = 1;

        // APDU, in the ISO 7816 short form: CLA INS P1 P2 [Lc data] [Le]
        private const byte CLA = 0x80;
        private const byte INS_GET_INFO = 0xCA;     // Le: the token's information
        private const byte INS_READ = 0xB0;         // P1 object, P2 block; Le
        private const byte INS_WRITE = 0xD6;        // P1 object, P2 block; the block's data
        private const byte INS_ERASE = 0x0E;        // P1 object
        private const byte INS_VERIFY = 0x20;       // the PIN
        private const byte INS_CHANGE_PIN = 0x24;   // length of the current PIN, current PIN, new PIN
        private const byte INS_INITIALISE = 0xE0;   // length of the label, label, PIN
        private const int BLOCK = 128;

        private const int SW_OK = 0x9000;

        // Objects: certificate of slot n is OBJ_CERT + n, and so on.
        private const byte OBJ_CERT = 0x10;
        private const byte OBJ_BACKUP_INFO = 0x18;
        private const byte OBJ_CERT_PARTS = 0x20;
        private const byte OBJ_BACKUP = 0x28;       // folder, certificate, key
        private const byte OBJ_KEY = 0x30;

        public byte[] abManufacturer;
        public byte[] abModel;
        public byte[] abHardwareVersion;
        public byte[] abFirmwareVersion;
        public byte[] abSerialNumber;
        public byte bLifeCycle;
        public byte[] abLabel;
        public byte[] abCertState;

        private SCard m_SCard = null;
        private uint m_hCard = 0;
        private string m_sReader = null;
        // The serial number of the token last read; null once no token is connected.
        private byte[] m_abReadSerialNumber = null;

        /// <summary>
        /// 3 a token is connected and was read (again), 4 the same token is still connected, 5 none
        /// is connected, 6 more than one is connected, 7 the token connected is not the one last
        /// read (until it is unplugged).
        /// </summary>
        public int UpdateState()
        {
            if (m_SCard == null)
            {
                SCard scard = new SCard();
                if (scard.EstablishContext(SCard.SCOPE_USER) != 0)
                {
                    return 5;
                }
                m_SCard = scard;
            }

            string[] asReaders = m_SCard.ListReaders();
            if (asReaders == null)
            {
                Close();
                m_abReadSerialNumber = null;
                return 5;
            }
            if (asReaders.Length > 1)
            {
                Close();
                return 6;
            }
            if (m_hCard != 0 && string.Compare(asReaders[0], m_sReader) == 0)
            {
                return 4;
            }

            Close();
            m_hCard = m_SCard.Connect(asReaders[0], SCard.SHARE_SHARED);
            if (m_hCard == 0)
            {
                m_abReadSerialNumber = null;
                return 5;
            }
            m_sReader = asReaders[0];

            byte[] abInfo;
            if (Transmit(out abInfo, INS_GET_INFO, 0, 0, null, 0) != SW_OK || abInfo.Length < 103)
            {
                throw new Exception("KeyToken GET INFO Error!!!");
            }
            // manufacturer 32, model 16, hardware and firmware version 2 each, serial number 16,
            // life cycle 1, label 32, slot count 1, one state byte a slot
            abManufacturer = Part(abInfo, 0, 32);
            abModel = Part(abInfo, 32, 16);
            abHardwareVersion = Part(abInfo, 48, 2);
            abFirmwareVersion = Part(abInfo, 50, 2);
            abSerialNumber = Part(abInfo, 52, 16);
            bLifeCycle = abInfo[68];
            abLabel = Part(abInfo, 69, 32);
            abCertState = Part(abInfo, 102, Math.Min(abInfo[101], abInfo.Length - 102));

            if (m_abReadSerialNumber != null && !m_abReadSerialNumber.SequenceEqual(abSerialNumber))
            {
                Close();
                return 7;
            }
            m_abReadSerialNumber = abSerialNumber;
            return 3;
        }

        /// <summary>
        /// Forgets the connection, so the next UpdateState reads the token again.
        /// </summary>
        public void Close()
        {
            if (m_hCard != 0)
            {
                uint hCard = m_hCard;
                m_hCard = 0;
                m_sReader = null;
                m_SCard.Disconnect(hCard, SCard.LEAVE_CARD);
            }
        }

        public int GetCert(out byte[] abCert, int iSlot)
        {
            abCert = null;
            if (iSlot < 0 || iSlot >= abCertState.Length)
            {
                return ERR_FAIL;
            }
            return ReadObject(out abCert, (byte)(OBJ_CERT + iSlot)) == SW_OK ? 0 : ERR_FAIL;
        }

        /// <summary>
        /// The header entry that PutBackup stored; nonzero when the backup area is empty.
        /// </summary>
        public int GetBackupInfo(out byte[] abInfo)
        {
            return ReadObject(out abInfo, OBJ_BACKUP_INFO) == SW_OK ? 0 : ERR_FAIL;
        }

        public int PutCert(byte[] abCert, List<byte[]> labCertParts, List<byte[]> labKeyParts, int iSlot, byte[] abPIN)
        {
            if (iSlot < 0 || iSlot >= abCertState.Length)
            {
                return ERR_FAIL;
            }
            int iRet = VerifyPIN(abPIN);
            if (iRet != 0)
            {
                return iRet;
            }
            if (WriteObject((byte)(OBJ_KEY + iSlot), Join(labKeyParts)) != SW_OK ||
                WriteObject((byte)(OBJ_CERT_PARTS + iSlot), Join(labCertParts)) != SW_OK ||
                WriteObject((byte)(OBJ_CERT + iSlot), abCert) != SW_OK)
            {
                return ERR_FAIL;
            }
            return 0;
        }

        public int ClearCert(int iSlot, byte[] abPIN)
        {
            if (iSlot < 0 || iSlot >= abCertState.Length)
            {
                return ERR_FAIL;
            }
            return Erase(abPIN, (byte)(OBJ_CERT + iSlot), (byte)(OBJ_CERT_PARTS + iSlot), (byte)(OBJ_KEY + iSlot));
        }

        /// <summary>
        /// labData holds the header, the folder name, the certificate and the key, in that order.
        /// The header goes last, so the area shows as filled only once the rest is there.
        /// </summary>
        public int PutBackup(List<byte[]> labData, byte[] abPIN)
        {
            int iRet = VerifyPIN(abPIN);
            if (iRet != 0)
            {
                return iRet;
            }
            for (int i = 0; i < 3; i++)
            {
                if (WriteObject((byte)(OBJ_BACKUP + i), labData[i + 1]) != SW_OK)
                {
                    return ERR_FAIL;
                }
            }
            return WriteObject(OBJ_BACKUP_INFO, labData[0]) == SW_OK ? 0 : ERR_FAIL;
        }

        /// <summary>
        /// labData gets the folder name, the certificate and the key, without the header.
        /// </summary>
        public int GetBackup(out List<byte[]> labData, byte[] abPIN)
        {
            labData = null;
            int iRet = VerifyPIN(abPIN);
            if (iRet != 0)
            {
                return iRet;
            }
            List<byte[]> labBackup = new List<byte[]>();
            for (int i = 0; i < 3; i++)
            {
                byte[] abData;
                if (ReadObject(out abData, (byte)(OBJ_BACKUP + i)) != SW_OK)
                {
                    return ERR_FAIL;
                }
                labBackup.Add(abData);
            }
            labData = labBackup;
            return 0;
        }

        public int ClearBackup(byte[] abPIN)
        {
            return Erase(abPIN, OBJ_BACKUP_INFO, OBJ_BACKUP, (byte)(OBJ_BACKUP + 1), (byte)(OBJ_BACKUP + 2));
        }

        public int ChangeUserPIN(byte[] abCurrentPIN, byte[] abNewPIN)
        {
            byte[] abResponse;
            return PINResult(Transmit(out abResponse, INS_CHANGE_PIN, 0, 0, LengthFirst(abCurrentPIN, abNewPIN), -1));
        }

        /// <summary>
        /// Wipes the slots and the backup area and sets the label and the PIN with five tries, from
        /// any life cycle; no PIN is needed.
        /// </summary>
        public int InitToken(byte[] abNewLabel, byte[] abPIN)
        {
            byte[] abResponse;
            return Transmit(out abResponse, INS_INITIALISE, 0, 0, LengthFirst(abNewLabel, abPIN), -1) == SW_OK ? 0 : ERR_FAIL;
        }

        private int VerifyPIN(byte[] abPIN)
        {
            byte[] abResponse;
            return PINResult(Transmit(out abResponse, INS_VERIFY, 0, 0, abPIN, -1));
        }

        /// <summary>
        /// 63Cx is a wrong PIN with x tries left, so 4 gives 7 and 0, the PIN that locked the
        /// token, gives 11. 6983 is a token that was locked already.
        /// </summary>
        private static int PINResult(int iSW)
        {
            if (iSW == SW_OK)
            {
                return 0;
            }
            if ((iSW & 0xFFF0) == 0x63C0 && (iSW & 0x0F) <= 4)
            {
                return 11 - (iSW & 0x0F);
            }
            if (iSW == 0x6983)
            {
                return 12;
            }
            return ERR_FAIL;
        }

        private int Erase(byte[] abPIN, params byte[] abObjects)
        {
            int iRet = VerifyPIN(abPIN);
            if (iRet != 0)
            {
                return iRet;
            }
            foreach (byte bObject in abObjects)
            {
                byte[] abResponse;
                if (Transmit(out abResponse, INS_ERASE, bObject, 0, null, -1) != SW_OK)
                {
                    return ERR_FAIL;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads an object block by block; a block shorter than BLOCK is the last.
        /// </summary>
        private int ReadObject(out byte[] abObject, byte bObject)
        {
            abObject = null;
            MemoryStream ms = new MemoryStream();
            for (int iBlock = 0; iBlock < 256; iBlock++)
            {
                byte[] abBlock;
                int iSW = Transmit(out abBlock, INS_READ, bObject, (byte)iBlock, null, BLOCK);
                if (iSW != SW_OK)
                {
                    return iSW;
                }
                ms.Write(abBlock, 0, abBlock.Length);
                if (abBlock.Length < BLOCK)
                {
                    abObject = ms.ToArray();
                    return SW_OK;
                }
            }
            return ERR_FAIL;
        }

        /// <summary>
        /// Writes an object block by block; the token ends the object after the last block written.
        /// </summary>
        private int WriteObject(byte bObject, byte[] abObject)
        {
            if (abObject.Length == 0 || abObject.Length > 256 * BLOCK)
            {
                return ERR_FAIL;
            }
            for (int iOffset = 0; iOffset < abObject.Length; iOffset += BLOCK)
            {
                byte[] abResponse;
                int iSW = Transmit(out abResponse, INS_WRITE, bObject, (byte)(iOffset / BLOCK),
                    Part(abObject, iOffset, Math.Min(BLOCK, abObject.Length - iOffset)), -1);
                if (iSW != SW_OK)
                {
                    return iSW;
                }
            }
            return SW_OK;
        }

        /// <summary>
        /// Sends one APDU: abCmdData null and iLe -1 is case 1, iLe 0 to 255 alone is case 2 (0
        /// asks for up to 256 bytes), abCmdData alone is case 3. Returns SW1 SW2, and the data before
        /// them in abResponse.
        /// </summary>
        private int Transmit(out byte[] abResponse, byte bIns, byte bP1, byte bP2, byte[] abCmdData, int iLe)
        {
            byte[] abApdu;
            if (abCmdData == null)
            {
                abApdu = new byte[iLe < 0 ? 4 : 5];
                if (iLe >= 0)
                {
                    abApdu[4] = (byte)iLe;
                }
            }
            else
            {
                abApdu = new byte[5 + abCmdData.Length];
                abApdu[4] = (byte)abCmdData.Length;
                Buffer.BlockCopy(abCmdData, 0, abApdu, 5, abCmdData.Length);
            }
            abApdu[0] = CLA;
            abApdu[1] = bIns;
            abApdu[2] = bP1;
            abApdu[3] = bP2;

            byte[] abRecv = m_SCard.Transceive(m_hCard, abApdu);
            if (abRecv.Length < 2)
            {
                throw new Exception("KeyToken Transmit Error!!! (No status word.)");
            }
            abResponse = Part(abRecv, 0, abRecv.Length - 2);
            return (abRecv[abRecv.Length - 2] << 8) | abRecv[abRecv.Length - 1];
        }

        /// <summary>
        /// Each part as a 2-byte big-endian length followed by its bytes.
        /// </summary>
        private static byte[] Join(List<byte[]> labParts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (byte[] abPart in labParts)
            {
                ms.WriteByte((byte)(abPart.Length >> 8));
                ms.WriteByte((byte)abPart.Length);
                ms.Write(abPart, 0, abPart.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// The length of abFirst, abFirst, then abSecond.
        /// </summary>
        private static byte[] LengthFirst(byte[] abFirst, byte[] abSecond)
        {
            byte[] abData = new byte[1 + abFirst.Length + abSecond.Length];
            abData[0] = (byte)abFirst.Length;
            Buffer.BlockCopy(abFirst, 0, abData, 1, abFirst.Length);
            Buffer.BlockCopy(abSecond, 0, abData, 1 + abFirst.Length, abSecond.Length);
            return abData;
        }

        private static byte[] Part(byte[] abData, int iOffset, int iLength)
        {
            byte[] abPart = new byte[iLength];
            Buffer.BlockCopy(abData, iOffset, abPart, 0, iLength);
            return abPart;
        }
    }
}
