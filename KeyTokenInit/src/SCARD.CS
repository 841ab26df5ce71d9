using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace KeyTokenInit
{
    /// <summary>
    /// A wrapper class for Windows SCard API
    /// </summary>
    internal class SCard
    {
        // Scope ///////////////////////////////////////////////////////////////

        /// <summary>
        /// Scope :User
        /// </summary>
        public const Int32 SCOPE_USER = 0;
        /// <summary>
        /// Scope :Terminal
        /// </summary>
        public const Int32 SCOPE_TERMINAL = 1;
        /// <summary>
        /// Scope :System
        /// </summary>
        public const Int32 SCOPE_SYSTEM = 2;

        // ShareMode ///////////////////////////////////////////////////////////

        /// <summary>
        /// Share mode :Access is exclusive
        /// </summary>
        public const Int32 SHARE_EXCLUSIVE = 1;
        /// <summary>
        /// Share mode :Access is shared
        /// </summary>
        public const Int32 SHARE_SHARED = 2;
        /// <summary>
        /// Share mode :Access is direct
        /// </summary>
        public const Int32 SHARE_DIRECT = 3;

        // Protocol ////////////////////////////////////////////////////////////

        /// <summary>
        /// Parameter for SCardConnect
        /// </summary>
        public const Int32 PROTOCOL_UNDEFINED = 0x0000;
        /// <summary>
        /// Parameter for SCardConnect
        /// </summary>
        public const Int32 PROTOCOL_T0 = 0x0001;
        /// <summary>
        /// Parameter for SCardConnect
        /// </summary>
        public const Int32 PROTOCOL_T1 = 0x0002;
        /// <summary>
        /// Parameter for SCardConnect
        /// </summary>
        public const Int32 PROTOCOL_RAW = 0x10000;
        /// <summary>
        /// Use implicit PCB
        /// </summary>
        public const Int32 PROTOCOL_DEFAULT = unchecked((Int32)0x80000000);

        // Disposition /////////////////////////////////////////////////////////

        /// <summary>
        /// Don't do anything special
        /// </summary>
        public const Int32 LEAVE_CARD = 0x0000;
        /// <summary>
        /// Reset the card
        /// </summary>
        public const Int32 RESET_CARD = 0x0001;
        /// <summary>
        /// Power down the card
        /// </summary>
        public const Int32 UNPOWER_CARD = 0x0002;
        /// <summary>
        /// Eject the card
        /// </summary>
        public const Int32 EJECT_CARD = 0x0003;

        // Return Values ///////////////////////////////////////////////////////

        /// <summary>
        /// No error was encountered
        /// </summary>
        public const Int32 S_SUCCESS = unchecked((Int32)0x00000000);
        /// <summary>
        /// An internal consistency check failed
        /// </summary>
        public const Int32 F_INTERNAL_ERROR = unchecked((Int32)0x80100001);
        /// <summary>
        /// The action was cancelled by an SCardCancel request
        /// </summary>
        public const Int32 E_CANCELLED = unchecked((Int32)0x80100002);
        /// <summary>
        /// The supplied handle was invalid
        /// </summary>
        public const Int32 E_INVALID_HANDLE = unchecked((Int32)0x80100003);
        /// <summary>
        /// One or more of the supplied parameters could not be properly interpreted
        /// </summary>
        public const Int32 E_INVALID_PARAMETER = unchecked((Int32)0x80100004);
        /// <summary>
        /// Registry startup information is missing or invalid
        /// </summary>
        public const Int32 E_INVALID_TARGET = unchecked((Int32)0x80100005);
        /// <summary>
        /// Not enough memory available to complete this command
        /// </summary>
        public const Int32 E_NO_MEMORY = unchecked((Int32)0x80100006);
        /// <summary>
        /// An internal consistency timer has expired
        /// </summary>
        public const Int32 F_WAITED_TOO_LONG = unchecked((Int32)0x80100007);
        /// <summary>
        /// The data buffer to receive returned data is too small for the returned data
        /// </summary>
        public const Int32 E_INSUFFICIENT_BUFFER = unchecked((Int32)0x80100008);
        /// <summary>
        /// The specified reader name is not recognized
        /// </summary>
        public const Int32 E_UNKNOWN_READER = unchecked((Int32)0x80100009);
        /// <summary>
        /// The user-specified timeout value has expired
        /// </summary>
        public const Int32 E_TIMEOUT = unchecked((Int32)0x8010000A);
        /// <summary>
        /// The smart card cannot be accessed because of other connections outstanding
        /// </summary>
        public const Int32 E_SHARING_VIOLATION = unchecked((Int32)0x8010000B);
        /// <summary>
        /// The operation requires a Smart Card, but no Smart Card is currently in the device
        /// </summary>
        public const Int32 E_NO_SMARTCARD = unchecked((Int32)0x8010000C);
        /// <summary>
        /// The specified smart card name is not recognized
        /// </summary>
        public const Int32 E_UNKNOWN_CARD = unchecked((Int32)0x8010000D);
        /// <summary>
        /// The system could not dispose of the media in the requested manner
        /// </summary>
        public const Int32 E_CANT_DISPOSE = unchecked((Int32)0x8010000E);
        /// <summary>
        /// The requested protocols are incompatible with the protocol currently in use with the smart card
        /// </summary>
        public const Int32 E_PROTO_MISMATCH = unchecked((Int32)0x8010000F);
        /// <summary>
        /// The reader or smart card is not ready to accept commands
        /// </summary>
        public const Int32 E_NOT_READY = unchecked((Int32)0x80100010);
        /// <summary>
        /// One or more of the supplied parameters values could not be properly interpreted
        /// </summary>
        public const Int32 E_INVALID_VALUE = unchecked((Int32)0x80100011);
        /// <summary>
        /// The action was cancelled by the system, presumably to log off or shut down
        /// </summary>
        public const Int32 E_SYSTEM_CANCELLED = unchecked((Int32)0x80100012);
        /// <summary>
        /// An internal communications error has been detected
        /// </summary>
        public const Int32 F_COMM_ERROR = unchecked((Int32)0x80100013);
        /// <summary>
        /// An internal error has been detected, but the source is unknown
        /// </summary>
        public const Int32 F_UNKNOWN_ERROR = unchecked((Int32)0x80100014);
        /// <summary>
        /// An ATR obtained from the registry is not a valid ATR string
        /// </summary>
        public const Int32 E_INVALID_ATR = unchecked((Int32)0x80100015);
        /// <summary>
        /// An attempt was made to end a non-existent transaction
        /// </summary>
        public const Int32 E_NOT_TRANSACTED = unchecked((Int32)0x80100016);
        /// <summary>
        /// The specified reader is not currently available for use
        /// </summary>
        public const Int32 E_READER_UNAVAILABLE = unchecked((Int32)0x80100017);
        /// <summary>
        /// PRIVATE -- Internal flag to force server termination
        /// </summary>
        public const Int32 P_SHUTDOWN = unchecked((Int32)0x80100018);
        /// <summary>
        /// The PCI Receive buffer was too small
        /// </summary>
        public const Int32 E_PCI_TOO_SMALL = unchecked((Int32)0x80100019);
        /// <summary>
        /// The reader driver does not meet minimal requirements for support
        /// </summary>
        public const Int32 E_READER_UNSUPPORTED = unchecked((Int32)0x8010001A);
        /// <summary>
        /// The reader driver did not produce a unique reader name
        /// </summary>
        public const Int32 E_DUPLICATE_READER = unchecked((Int32)0x8010001B);
        /// <summary>
        /// The smart card does not meet minimal requirements for support
        /// </summary>
        public const Int32 E_CARD_UNSUPPORTED = unchecked((Int32)0x8010001C);
        /// <summary>
        /// The Smart card resource manager is not running
        /// </summary>
        public const Int32 E_NO_SERVICE = unchecked((Int32)0x8010001D);
        /// <summary>
        /// The Smart card resource manager has shut down
        /// </summary>
        public const Int32 E_SERVICE_STOPPED = unchecked((Int32)0x8010001E);

        // These are warning codes //////////////////////////////////////////
        /// <summary>
        /// The reader cannot communicate with the smart card, due to ATR configuration conflicts
        /// </summary>
        public const Int32 W_UNSUPPORTED_CARD = unchecked((Int32)0x80100065);
        /// <summary>
        /// The smart card is not responding to a reset
        /// </summary>
        public const Int32 W_UNRESPONSIVE_CARD = unchecked((Int32)0x80100066);
        /// <summary>
        /// Power has been removed from the smart card, so that further communication is not possible
        /// </summary>
        public const Int32 W_UNPOWERED_CARD = unchecked((Int32)0x80100067);
        /// <summary>
        /// The smart card has been reset, so any shared state information is invalid
        /// </summary>
        public const Int32 W_RESET_CARD = unchecked((Int32)0x80100068);
        /// <summary>
        /// The smart card has been removed, so that further communication is not possible
        /// </summary>
        public const Int32 W_REMOVED_CARD = unchecked((Int32)0x80100069);

        /////////////////////////////////////////////////////////////////////

        // Catch defines for errors we might get in T0Work/ T1Work etc
        /// <summary>
        /// unexpected exception
        /// </summary>
        public const Int32 E_UNEXPECTED = unchecked((Int32)0x8010001F);
        /// <summary>
        /// failure to install smart card cmd handler
        /// </summary>
        public const Int32 E_ICC_INSTALLATION = unchecked((Int32)0x80100020);
        /// <summary>
        /// Attempt to create unknown command order
        /// </summary>
        public const Int32 E_ICC_CREATEORDER = unchecked((Int32)0x80100021);
        /// <summary>
        /// Unsupported feature
        /// </summary>
        public const Int32 E_UNSUPPORTED_FEATURE = unchecked((Int32)0x80100022);
        /// <summary>
        /// directory not found
        /// </summary>
        public const Int32 E_DIR_NOT_FOUND = unchecked((Int32)0x80100023);
        /// <summary>
        /// file not found
        /// </summary>
        public const Int32 E_FILE_NOT_FOUND = unchecked((Int32)0x80100024);
        /// <summary>
        /// no directory
        /// </summary>
        public const Int32 E_NO_DIR = unchecked((Int32)0x80100025);
        /// <summary>
        /// no file
        /// </summary>
        public const Int32 E_NO_FILE = unchecked((Int32)0x80100026);
        /// <summary>
        /// bad file access mode
        /// </summary>
        public const Int32 E_NO_ACCESS = unchecked((Int32)0x80100027);
        /// <summary>
        /// number of writes exceeds file specs
        /// </summary>
        public const Int32 E_WRITE_TOO_MANY = unchecked((Int32)0x80100028);
        /// <summary>
        /// bad seek
        /// </summary>
        public const Int32 E_BAD_SEEK = unchecked((Int32)0x80100029);
        /// <summary>
        /// invalid CHV
        /// </summary>
        public const Int32 E_INVALID_CHV = unchecked((Int32)0x8010002A);
        /// <summary>
        /// unknown resource manager error
        /// </summary>
        public const Int32 E_UNKNOWN_RES_MNG = unchecked((Int32)0x8010002B);
        /// <summary>
        /// no such certificate
        /// </summary>
        public const Int32 E_NO_SUCH_CERTIFICATE = unchecked((Int32)0x8010002C);
        /// <summary>
        /// certificate unavailable
        /// </summary>
        public const Int32 E_CERTIFICATE_UNAVAILABLE = unchecked((Int32)0x8010002D);
        /// <summary>
        /// No smart card readers are available
        /// </summary>
        public const Int32 E_NO_READERS_AVAILABLE = unchecked((Int32)0x8010002E);
        /// <summary>
        /// Possibly lost card
        /// </summary>
        public const Int32 E_COMM_DATA_LOST = unchecked((Int32)0x8010002F);
        /// <summary>
        /// The key container could not be found.
        /// </summary>
        public const Int32 E_NO_KEY_CONTAINER = unchecked((Int32)0x80100030);
        /// <summary>
        /// Whenever the DCOM implementation is used, there is a time out setting, after which the client will no longer
        /// wait to connect to the server, but will return a '_SERVER_TOO_BUSY' error instead. The server can return this error.
        /// </summary>
        public const Int32 E_SERVER_TOO_BUSY = unchecked((Int32)0x80100031);

        ////// warnings //////////////////////////////////////
        /// <summary>
        /// An attempt was made to access a nonexistent system service or the security context could not be verified.
        /// </summary>
        public const Int32 W_SECURITY_VIOLATION = unchecked((Int32)0x8010006A);
        /// <summary>
        /// The specified password does not match the password that is associated with secure data.
        /// </summary>
        public const Int32 W_WRONG_CHV = unchecked((Int32)0x8010006B);
        /// <summary>
        /// The password that is associated with this secure data has been locked.
        /// </summary>
        public const Int32 W_CHV_BLOCKED = unchecked((Int32)0x8010006C);
        /// <summary>
        /// End of file was reached when trying to read beyond the end of a file.
        /// </summary>
        public const Int32 W_EOF = unchecked((Int32)0x8010006D);
        /// <summary>
        /// The operation was cancelled by the user.
        /// </summary>
        public const Int32 W_CANCELLED_BY_USER = unchecked((Int32)0x8010006E);
        /// <summary>
        /// The smart card has not been authenticated for the current process context using the PIN.
        /// </summary>
        public const Int32 W_CARD_NOT_AUTHENTICATED = unchecked((Int32)0x8010006F);
        /// <summary>
        /// The requested item could not be found in the cache.
        /// </summary>
        public const Int32 W_CACHE_ITEM_NOT_FOUND = unchecked((Int32)0x80100070);
        /// <summary>
        /// The requested cache item is too old and was deleted from the cache.
        /// </summary>
        public const Int32 W_CACHE_ITEM_STALE = unchecked((Int32)0x80100071);
        /// <summary>
        /// The new cache item exceeds the maximum per-item size defined for the cache.
        /// </summary>
        public const Int32 W_CACHE_ITEM_TOO_BIG = unchecked((Int32)0x80100072);

        /////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Context handle
        /// </summary>
        private uint m_hContext = 0;

        /// <summary>
        /// IO Request
        /// </summary>
        private SCard_IO_Request m_ioRequest = new SCard_IO_Request(SCard.PROTOCOL_T0, 8);

        /// <summary>
        /// Denotes the current state of a card or reader.
        /// </summary>
        private enum CARD_STATE : int
        {
            /// <summary>  
            /// The caller does not know the current state.  
            /// </summary>  
            UNAWARE = 0x00000000,
            /// <summary>  
            /// The caller is not interested in this reader.  
            /// </summary>  
            IGNORE = 0x00000001,
            /// <summary>  
            /// The state differs from the state the caller knows.  
            /// </summary>  
            CHANGED = 0x00000002,
            /// <summary>  
            /// The given reader name is not recognized.  
            /// </summary>  
            UNKNOWN = 0x1 << 2,
            /// <summary>  
            /// The actual state of this reader is not available.  
            /// </summary>  
            UNAVAILABLE = 0x1 << 3,
            /// <summary>  
            /// Indicates that there is no card in the reader.  
            /// </summary>  
            EMPTY = 0x1 << 4,
            /// <summary>  
            /// Indicates that there is a card in the reader.  
            /// </summary>  
            PRESENT = 0x1 << 5,
            /// <summary>  
            /// Indicates that the card ATR matches one of the target cards.  
            /// </summary>  
            ATRMATCH = 0x1 << 6,
            /// <summary>  
            /// Indicates that the card in the reader is allocated for exclusive use by another application.  
            /// </summary>  
            EXCLUSIVE = 0x1 << 7,
            /// <summary>  
            /// Indicates that the card in the reader is in use by one or more other applications, but may be connected to in shared mode.  
            /// </summary>  
            INUSE = 0x1 << 8,
            /// <summary>  
            /// Indicates that there is an unresponsive card in the reader.  
            /// </summary>  
            MUTE = 0x1 << 9,
            /// <summary>  
            /// Indicates that the card in the reader is not powered.  
            /// </summary>  
            UNPOWERED = 0x1 << 10
        }

        /// <summary>
        /// The SCard_ReaderState structure tracks the change on a reader
        /// </summary>
        public struct SCard_ReaderState
        {
            /// <summary>
            /// Reader name
            /// </summary>
            public string m_szReader;
            /// <summary>
            /// User-defined data, this member is not used internally
            /// </summary>
            public IntPtr m_pvUserData;
            /// <summary>
            /// Current state of the reader
            /// </summary>
            public UInt32 m_dwCurrentState;
            /// <summary>
            /// New state of the reader, the function returns when 
            /// this value is different from the dwCurrentState value
            /// </summary>
            public UInt32 m_dwEventState;
            /// <summary>
            /// Number of bytes in the returned ATR
            /// </summary>
            public UInt32 m_cbAtr;
            /// <summary>
            /// Buffer where to retrieve the ATR
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] m_rgbAtr;
        }

        /// <summary>
        /// This helper structure describes IO Request PCI information
        /// </summary>
        public struct SCard_IO_Request
        {
            /// <summary>
            /// Current Protocol
            /// </summary>
            public uint m_dwProtocol;

            /// <summary>
            /// Protocol PCI Length
            /// </summary>
            public uint m_cbPciLength;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="dwProtocol">Protocol</param>
            /// <param name="cbPciLength">Protocol Length</param>
            public SCard_IO_Request(uint dwProtocol, uint cbPciLength)
            {
                this.m_dwProtocol = dwProtocol;
                this.m_cbPciLength = cbPciLength;
            }
        }

        /// <summary>
        /// The SCardEstablishContext function establishes the resource manager context
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardEstablishContext", SetLastError = true)]
        internal static extern int SCardEstablishContext(
        uint dwScope,
        IntPtr pvReserved1,
        IntPtr pvReserved2,
        IntPtr phContext);

        [DllImport("winscard.dll", EntryPoint = "SCardReleaseContext", SetLastError = true)]
        internal static extern int SCardReleaseContext(
        uint hContext);

        [DllImport("winscard.dll", EntryPoint = "SCardListReaders", SetLastError = true)]
        internal static extern int SCardListReaders(
        uint hContext,
        [In, MarshalAs(UnmanagedType.LPTStr)] String mszGroups,
        IntPtr mszReaders,
        [Out] out UInt32 cchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardGetStatusChange", SetLastError = true)]
        internal static extern int SCardGetStatusChange(
        uint hContext,
        UInt32 dwTimeout,
        [In, Out] SCard_ReaderState[] rgReaderStates,
        UInt32 cReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnect", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int SCardConnect(
        uint hContext,
        [In, MarshalAs(UnmanagedType.LPTStr)] string szReader,
        uint dwShareMode,
        uint dwPreferredProtocols,
        IntPtr phCard,
        IntPtr pdwActiveProtocol);

        [DllImport("winscard.dll", EntryPoint = "SCardDisconnect", SetLastError = true)]
        internal static extern int SCardDisconnect(
        uint hCard,
        uint dwDisposition);

        [DllImport("winscard.dll", SetLastError = true)]
        internal static extern int SCardBeginTransaction(
        uint hContext);

        [DllImport("winscard.dll", SetLastError = true)]
        internal static extern int SCardEndTransaction(
        uint hContext,
        uint dwDisposition);

        [DllImport("winscard.dll", EntryPoint = "SCardTransmit", SetLastError = true)]
        internal static extern int SCardTransmit(
        uint hCard,
        [In] ref SCard_IO_Request pioSendPci,
        [In] byte[] pbSendBuffer,
        uint cbSendLength,
        IntPtr pioRecvPci,
        [Out] byte[] pbRecvBuffer,
        out uint pcbRecvLength);

        /// <summary>
        /// Destructor
        /// </summary>
        ~SCard()
        {
            this.ReleaseContext();
        }

        /// <summary>
        /// The EstablishContext function establishes the resource manager context 
        /// within which other smart card functions will be executed.
        /// </summary>
        /// <param name="iScope">SCARD_SCOPE_USER, SCARD_SCOPE_SYSTEM, or SCARD_SCOPE_TERMINAL</param>
        /// <returns>0: success, other: fail</returns>
        public int EstablishContext(int iScope)
        {
            IntPtr phContext = Marshal.AllocHGlobal(Marshal.SizeOf(this.m_hContext));

            int iReturn = SCard.SCardEstablishContext(
            (uint)iScope,
            IntPtr.Zero,
            IntPtr.Zero,
            phContext);

            if (SCard.E_NO_SERVICE == iReturn)
            {
                Marshal.FreeHGlobal(phContext);
                return SCard.E_NO_SERVICE;
            }

            if (SCard.S_SUCCESS != iReturn)
            {
                Marshal.FreeHGlobal(phContext);

                String sError = "EstablishContext [1] Error!!! (" +
                this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            this.m_hContext = (uint)Marshal.ReadInt32(phContext);
            Marshal.FreeHGlobal(phContext);

            return 0;
        }
        /// <summary>
        /// The ReleaseContext function closes an established resource manager context, 
        /// freeing any resource allocated under that context, 
        /// including any locks placed by the current context.
        /// </summary>
        public void ReleaseContext()
        {
            if (0 != this.m_hContext)
            {
                int iReturn = SCardReleaseContext(this.m_hContext);
                if (SCard.S_SUCCESS != iReturn)
                {
                    String sError = "ReleaseContext [1] Error!!! (" +
                    this.ErrorString(iReturn) + ")";
                    throw (new Exception(sError));
                }

                this.m_hContext = 0;
            }
        }

        /// <summary>
        /// The ListReaders function provides the list of readers within a set of named reader groups, 
        /// eliminating duplicates. The caller supplies a list of reader groups, and receives the list 
        /// of readers within the named groups. 
        /// </summary>
        /// <returns>null, if no readers are available, otherwise string list of the readers</returns>
        public String[] ListReaders()
        {
            if (0 == this.m_hContext)
            {
                String sError = "ListReaders [1] Error!!! " +
                "(The context is not established.)";
                throw (new Exception(sError));
            }

            UInt32 iLength = 0;
            IntPtr mszReaders = IntPtr.Zero;

            int iReturn = SCard.SCardListReaders(
            this.m_hContext,
            null,
            mszReaders,
            out iLength);

            if ((SCard.E_SERVICE_STOPPED == iReturn) ||
                (SCard.E_NO_READERS_AVAILABLE == iReturn))
            {
                return null;
            }
            else if (SCard.S_SUCCESS != iReturn)
            {
                String sError = "ListReaders [2] Error!!! (" +
                this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            mszReaders = Marshal.AllocHGlobal((int)iLength);

            iReturn = SCard.SCardListReaders(
            this.m_hContext,
            null,
            mszReaders,
            out iLength);

            if (SCard.E_NO_READERS_AVAILABLE == iReturn)
            {
                Marshal.FreeHGlobal(mszReaders);
                return null;
            }
            else if (SCard.S_SUCCESS != iReturn)
            {
                Marshal.FreeHGlobal(mszReaders);

                String sError = "ListReaders [3] Error!!! (" +
                this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            String[] rmszReaderArray;
            Int32 iReaderCounter = 0;

            var charArray = new char[iLength];
            for (int i = 0; i < iLength; i++)
            {
                charArray[i] = (char)Marshal.ReadByte(mszReaders, i);

                if (Char.MinValue == charArray[i])
                {
                    iReaderCounter += 1;
                }

            } // for

            iReaderCounter--;
            Marshal.FreeHGlobal(mszReaders);

            if (iReaderCounter == 0)
            {
                return null;
            }

            rmszReaderArray = new string[iReaderCounter];

            var prevMszIdx = 0;
            var currMszIdx = 1;
            var rmszIdx = 0;

            while (rmszIdx < iReaderCounter)
            {
                while (charArray[currMszIdx++] != char.MinValue)
                    ;
                rmszReaderArray[rmszIdx++] = new string(charArray, prevMszIdx, currMszIdx - prevMszIdx);
                prevMszIdx = currMszIdx++;
            }

            return rmszReaderArray;

        } // ListReaders()
        /// <summary>
        /// The CardPresent function checks whether a card is present on the specified reader
        /// </summary>
        /// <param name="sReader">Reader Name</param>
        /// <returns></returns>
        public bool CardPresent(String sReader)
        {
            if (0 == this.m_hContext)
            {
                String sError = "CardPresent [1] Error!!! " +
                "(The context is not established.)";
                throw (new Exception(sError));
            }

            SCard_ReaderState[] arReaderStates = new SCard_ReaderState[1];
            arReaderStates[0].m_szReader = sReader;
            arReaderStates[0].m_dwCurrentState = (uint)CARD_STATE.UNAWARE;

            int iReturn = SCard.SCardGetStatusChange(
            this.m_hContext,
            250, // Timeout
            arReaderStates,
            (UInt32)arReaderStates.Length);

            if (SCard.E_NO_READERS_AVAILABLE == iReturn)
            {
                return false;
            }
            else if (SCard.S_SUCCESS != iReturn)
            {
                String sError = "CardPresent [2] Error!!! (" +
                this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            if ((arReaderStates[0].m_dwEventState & (uint)CARD_STATE.EMPTY) == (uint)CARD_STATE.EMPTY)
            {
                // no card present
                return false;
            }

            return true;

        } // CardPresent()

        /// <summary>
        /// The Connect function establishes a connection 
        /// (using a specific resource manager context) between the calling application
        /// and a smart card contained by a specific reader
        /// </summary>
        /// <param name="sReader">Reader Name</param>
        /// <param name="uiShareMode">Shared Mode</param>
        /// <returns>Card handle</returns>
        public uint Connect(String sReader, uint uiShareMode)
        {
            if (0 == this.m_hContext)
            {
                String sError = "Connect [1] Error!!! (The context is not established.)";
                throw (new Exception(sError));
            }

            uint hCard = 0;
            uint dwActiveProtocol = 0;

            IntPtr phCard = Marshal.AllocHGlobal(Marshal.SizeOf(hCard));
            IntPtr pdwActiveProtocol = Marshal.AllocHGlobal(Marshal.SizeOf(dwActiveProtocol));

            int iReturn = SCard.SCardConnect(
            this.m_hContext,
            sReader,
            uiShareMode,
            SCard.PROTOCOL_T0,
            phCard,
            pdwActiveProtocol);

            if (SCard.W_REMOVED_CARD == iReturn)
            {
                Marshal.FreeHGlobal(phCard);
                Marshal.FreeHGlobal(pdwActiveProtocol);
                return 0;
            }
            else if (S_SUCCESS != iReturn)
            {
                Marshal.FreeHGlobal(phCard);
                Marshal.FreeHGlobal(pdwActiveProtocol);

                String sError = "Connect [2] Error!!! (" + this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            hCard = (uint)Marshal.ReadInt32(phCard);

            Marshal.FreeHGlobal(phCard);
            Marshal.FreeHGlobal(pdwActiveProtocol);

            return hCard;
        }

        /// <summary>
        /// The Disconnect function terminates a connection 
        /// (previously opened using SCardConnect) between the calling application and a smart card. 
        /// </summary>
        /// <param name="uiCardHandle">Card handle</param>
        /// <param name="uiDisposition">LEAVE_CARD, RESET_CARD, UNPOWER_CARD, or EJECT_CARD</param>
        public void Disconnect(uint uiCardHandle, uint uiDisposition)
        {
            if (0 != uiCardHandle)
            {
                int iReturn = SCard.SCardDisconnect(uiCardHandle, uiDisposition);
                if (SCard.S_SUCCESS != iReturn)
                {
                    String sError = "Disconnect [1] Error!!! (" + this.ErrorString(iReturn) + ")";
                    throw (new Exception(sError));
                }
            }
        }

        /// <summary>
        /// The Transceive function sends APDU to the smart card
        /// </summary>
        /// <param name="uiCardHandle">Card handle</param>
        /// <param name="abApduCmd">APDU command</param>
        /// <returns>Result from the command</returns>
        public byte[] Transceive(uint uiCardHandle, byte[] abApduCmd)
        {
            if (0 == uiCardHandle)
            {
                String sError = "Transceive [1] Error!!! (Invalid card handle.)";
                throw (new Exception(sError));
            }

            int iApduType = 0;
            if (4 == abApduCmd.Length)
            {
                // 4 Bytes
                // CLA INS P1 P2
                iApduType = 1;
            }
            else if (5 == abApduCmd.Length)
            {
                // 5 Bytes
                // CLA INS P1 P2 LEN
                iApduType = 2;
            }
            else if (abApduCmd.Length > 5)
            {
                if (abApduCmd.Length == (abApduCmd[4] + 5))
                {
                    // CLA INS P1 P2 LEN DATA
                    iApduType = 3;
                }
                else if (abApduCmd.Length == (abApduCmd[4] + 6))
                {
                    // CLA INS P1 P2 LEN DATA LEN
                    iApduType = 4;
                }
            }

            if (0 == iApduType)
            {
                String sError = "Transceive [2] Error!!! (Wrong APDU Format.)";
                throw (new Exception(sError));
            }

            // Start new transaction
            int iReturn = SCard.SCardBeginTransaction(uiCardHandle);
            if (SCard.S_SUCCESS != iReturn)
            {
                String sError = "Transceive [3] Error!!! (" +
                this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            uint uiLe = 0;
            uint uiSendLength = (uint)abApduCmd.Length;

            if (2 == iApduType)
            {
                uiLe = abApduCmd[4];
            }
            else if (4 == iApduType)
            {
                uiSendLength = uiSendLength - 1;
                uiLe = abApduCmd[uiSendLength];
            }

            // To store the result
            byte[] baRecvBuffer_1 = new byte[258];

            // Length of the response buffer
            uint uiRecvLength_1 = (uint)baRecvBuffer_1.Length;

            // Transmit
            iReturn = SCard.SCardTransmit(
            uiCardHandle,
            ref m_ioRequest,
            abApduCmd,
            uiSendLength,
            IntPtr.Zero,
            baRecvBuffer_1,
            out uiRecvLength_1);
            if (SCard.S_SUCCESS != iReturn)
            {
                String sError = "Transceive [4] Error!!! (" +
                this.ErrorString(iReturn) + ")";

                SCard.SCardEndTransaction(uiCardHandle, SCard.LEAVE_CARD);

                throw (new Exception(sError));
            }

            if (4 == iApduType)
            {
                // 0x61 : normal ending, the number of response data still available 
                if (0x61 == baRecvBuffer_1[uiRecvLength_1 - 2])
                {
                    byte[] baSendBuff_2 = { 0x00, 0xC0, 0x00, 0x00, 0x00 };

                    uint uiLe_2 = baRecvBuffer_1[uiRecvLength_1 - 1];

                    // A length of 0 means 256
                    if (0 == uiLe)
                    {
                        uiLe = 256;
                    }
                    if (0 == uiLe_2)
                    {
                        uiLe_2 = 256;
                    }

                    // Request the smaller of the expected and the available length
                    if (uiLe < uiLe_2)
                    {
                        baSendBuff_2[4] = (byte)uiLe;
                    }
                    else
                    {
                        baSendBuff_2[4] = (byte)uiLe_2;
                    }
                    uiSendLength = 5;
                    uiRecvLength_1 = 258;

                    // Get response
                    iReturn = SCard.SCardTransmit(
                    uiCardHandle,
                    ref m_ioRequest,
                    baSendBuff_2,
                    uiSendLength,
                    IntPtr.Zero,
                    baRecvBuffer_1,
                    out uiRecvLength_1);
                    if (SCard.S_SUCCESS != iReturn)
                    {
                        String sError = "Transceive [5] Error!!! (" +
                        this.ErrorString(iReturn) + ")";

                        SCard.SCardEndTransaction(uiCardHandle, SCard.LEAVE_CARD);
                        throw (new Exception(sError));
                    }
                }  // 0x61 : Normal end, response data length in SW2

            }
            else if (2 == iApduType)
            {
                // 0x6C : Wrong length, the correct length is in the last byte
                if (0x6C == baRecvBuffer_1[uiRecvLength_1 - 2])
                {
                    abApduCmd[4] = baRecvBuffer_1[uiRecvLength_1 - 1];
                    uiRecvLength_1 = 258;
                    // Transmit again
                    iReturn = SCard.SCardTransmit(
                    uiCardHandle,
                    ref m_ioRequest,
                    abApduCmd,
                    uiSendLength,
                    IntPtr.Zero,
                    baRecvBuffer_1,
                    out uiRecvLength_1);

                    if (SCard.S_SUCCESS != iReturn)
                    {
                        String sError = "Transceive [6] Error!!! (" +
                        this.ErrorString(iReturn) + ")";

                        SCard.SCardEndTransaction(uiCardHandle, SCard.LEAVE_CARD);

                        throw (new Exception(sError));
                    }
                }
            }

            // End transaction
            iReturn = SCard.SCardEndTransaction(uiCardHandle, SCard.LEAVE_CARD);
            if (SCard.S_SUCCESS != iReturn)
            {
                String sError = "Transceive [7] Error!!! (" +
                this.ErrorString(iReturn) + ")";
                throw (new Exception(sError));
            }

            byte[] baRecvBuffer = new byte[uiRecvLength_1];

            Buffer.BlockCopy(
            baRecvBuffer_1,
            0,
            baRecvBuffer,
            0,
            (int)uiRecvLength_1);

            return baRecvBuffer;

        } // Transceive()

        /// <summary>
        /// Convert the return code to string
        /// </summary>
        /// <param name="iErrorCode">Error code</param>
        /// <returns>Error string</returns>
        public String ErrorString(int iErrorCode)
        {
            switch (iErrorCode)
            {
                case SCard.S_SUCCESS: return "Success.";
                case SCard.F_INTERNAL_ERROR: return "An internal consistency check failed.";
                case SCard.E_CANCELLED: return "The action was cancelled by an SCardCancel request.";
                case SCard.E_INVALID_HANDLE: return "The supplied handle was invalid.";
                case SCard.E_INVALID_PARAMETER: return "One or more of the supplied parameters could not be properly interpreted.";
                case SCard.E_INVALID_TARGET: return "Registry startup information is missing or invalid.";
                case SCard.E_NO_MEMORY: return "Not enough memory available to complete this command.";
                case SCard.F_WAITED_TOO_LONG: return "An internal consistency timer has expired.";
                case SCard.E_INSUFFICIENT_BUFFER: return "The data buffer to receive returned data is too small for the returned data.";
                case SCard.E_UNKNOWN_READER: return "The specified reader name is not recognized.";
                case SCard.E_TIMEOUT: return "The user-specified timeout value has expired.";
                case SCard.E_SHARING_VIOLATION: return "The smart card cannot be accessed because of other connections outstanding.";
                case SCard.E_NO_SMARTCARD: return "The operation requires a Smart Card, but no Smart Card is currently in the device.";
                case SCard.E_UNKNOWN_CARD: return "The specified smart card name is not recognized.";
                case SCard.E_CANT_DISPOSE: return "The system could not dispose of the media in the requested manner.";
                case SCard.E_PROTO_MISMATCH: return "The requested protocols are incompatible with the protocol currently in use with the smart card.";
                case SCard.E_NOT_READY: return "The reader or smart card is not ready to accept commands.";
                case SCard.E_INVALID_VALUE: return "One or more of the supplied parameters values could not be properly interpreted.";
                case SCard.E_SYSTEM_CANCELLED: return "The action was cancelled by the system, presumably to log off or shut down.";
                case SCard.F_COMM_ERROR: return "An internal communications error has been detected.";
                case SCard.F_UNKNOWN_ERROR: return "An internal error has been detected, but the source is unknown.";
                case SCard.E_INVALID_ATR: return "An ATR obtained from the registry is not a valid ATR string.";
                case SCard.E_NOT_TRANSACTED: return "An attempt was made to end a non-existent transaction.";
                case SCard.E_READER_UNAVAILABLE: return "The specified reader is not currently available for use.";
                case SCard.P_SHUTDOWN: return "PRIVATE -- Internal flag to force server termination.";
                case SCard.E_PCI_TOO_SMALL: return "The PCI Receive buffer was too small.";
                case SCard.E_READER_UNSUPPORTED: return "The reader driver does not meet minimal requirements for support.";
                case SCard.E_DUPLICATE_READER: return "The reader driver did not produce a unique reader name.";
                case SCard.E_CARD_UNSUPPORTED: return "The smart card does not meet minimal requirements for support.";
                case SCard.E_NO_SERVICE: return "The Smart card resource manager is not running.";
                case SCard.E_SERVICE_STOPPED: return "The Smart card resource manager has shut down.";
                case SCard.W_UNSUPPORTED_CARD: return "The reader cannot communicate with the smart card, due to ATR configuration conflicts.";
                case SCard.W_UNRESPONSIVE_CARD: return "The smart card is not responding to a reset.";
                case SCard.W_UNPOWERED_CARD: return "Power has been removed from the smart card, so that further communication is not possible.";
                case SCard.W_RESET_CARD: return "The smart card has been reset, so any shared state information is invalid.";
                case SCard.W_REMOVED_CARD: return "The smart card has been removed, so that further communication is not possible.";
                case SCard.E_UNEXPECTED: return "E_UNEXPECTED";
                case SCard.E_ICC_INSTALLATION: return "E_ICC_INSTALLATION";
                case SCard.E_ICC_CREATEORDER: return "E_ICC_CREATEORDER";
                case SCard.E_UNSUPPORTED_FEATURE: return "E_UNSUPPORTED_FEATURE";
                case SCard.E_DIR_NOT_FOUND: return "E_DIR_NOT_FOUND";
                case SCard.E_FILE_NOT_FOUND: return "E_FILE_NOT_FOUND";
                case SCard.E_NO_DIR: return "E_NO_DIR";
                case SCard.E_NO_FILE: return "E_NO_FILE";
                case SCard.E_NO_ACCESS: return "E_NO_ACCESS";
                case SCard.E_WRITE_TOO_MANY: return "E_WRITE_TOO_MANY";
                case SCard.E_BAD_SEEK: return "E_BAD_SEEK";
                case SCard.E_INVALID_CHV: return "E_INVALID_CHV";
                case SCard.E_UNKNOWN_RES_MNG: return "E_UNKNOWN_RES_MNG";
                case SCard.E_NO_SUCH_CERTIFICATE: return "E_NO_SUCH_CERTIFICATE";
                case SCard.E_CERTIFICATE_UNAVAILABLE: return "E_CERTIFICATE_UNAVAILABLE";
                case SCard.E_NO_READERS_AVAILABLE: return "E_NO_READERS_AVAILABLE";
                case SCard.E_COMM_DATA_LOST: return "E_COMM_DATA_LOST";
                case SCard.E_NO_KEY_CONTAINER: return "E_NO_KEY_CONTAINER";
                case SCard.E_SERVER_TOO_BUSY: return "E_SERVER_TOO_BUSY";
                case SCard.W_SECURITY_VIOLATION: return "W_SECURITY_VIOLATION";
                case SCard.W_WRONG_CHV: return "W_WRONG_CHV";
                case SCard.W_CHV_BLOCKED: return "W_CHV_BLOCKED";
                case SCard.W_EOF: return "W_EOF";
                case SCard.W_CANCELLED_BY_USER: return "W_CANCELLED_BY_USER";
                case SCard.W_CARD_NOT_AUTHENTICATED: return "W_CARD_NOT_AUTHENTICATED";
                case SCard.W_CACHE_ITEM_NOT_FOUND: return "W_CACHE_ITEM_NOT_FOUND";
                case SCard.W_CACHE_ITEM_STALE: return "W_CACHE_ITEM_STALE";
                case SCard.W_CACHE_ITEM_TOO_BIG: return "W_CACHE_ITEM_TOO_BIG";
            }

            return "Unknown Error Code (" + iErrorCode + ").";

        } // ErrorString()
    }
}
