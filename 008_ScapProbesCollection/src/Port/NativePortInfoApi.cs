/*
 * Marshalling definitions for the Windows IP Helper connection tables: row and table structs for
 * TCP and UDP over IPv4 and IPv6 in basic, owner-PID and owner-module forms, plus enums for
 * protocol choice, TCP state and table class. Every struct uses sequential layout, so field order
 * and sizes must match the native definitions byte for byte. Each table struct declares the entry
 * count and only the first row; the native buffer holds dwNumEntries rows back to back from that
 * field, so reading them means taking the count and stepping through the buffer by the row size.
 */
using System;
using System.Runtime.InteropServices;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Port
{
    #region MIB_TCPROW_OWNER_PID

    /// <summary>
    /// Used for TCP_TABLE_OWNER_PID_ALL
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCPROW_OWNER_PID
    {
        /// <summary>
        /// Carries a MIB_TCP_STATE code as a raw uint, e.g. 2 for a listening socket.
        /// </summary>
        public uint dwState;
        /// <summary>
        /// IPv4 addresses come in network byte order.
        /// </summary>
        public uint dwLocalAddr;
        /// <summary>
        /// Only the low 16 bits hold the port, in network byte order: port 80 (bytes 0x00 0x50)
        /// reads as 0x5000, i.e. 20480, on a little-endian host until the two bytes are swapped.
        /// </summary>
        public uint dwLocalPort;
        public uint dwRemoteAddr;
        public uint dwRemotePort;
        public uint dwOwningPid;
    }
    #endregion
    #region MIB_TCPROW_OWNER_MODULE

    /// <summary>
    /// Used for TCP_TABLE_OWNER_MODULE_ALL, TCP_TABLE_OWNER_MODULE_CONNECTIONS, TCP_TABLE_OWNER_MODULE_LISTENER
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCPROW_OWNER_MODULE
    {
        public uint dwState;
        public uint dwLocalAddr;
        public uint dwLocalPort;
        public uint dwRemoteAddr;
        public uint dwRemotePort;
        public uint dwOwningPid;
        /// <summary>
        /// Creation time stamp of the endpoint, a native LARGE_INTEGER read as a 64-bit signed
        /// value.
        /// </summary>
        public long liCreateTimestamp;

        /// <summary>
        /// Sixteen ulongs marshalled inline, 16 × 8 = 128 bytes; a different SizeConst would shift
        /// every later row in the buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ulong[] OwningModuleInfo;
    }
    #endregion
    #region MIB_TCPTABLE_OWNER_PID

    /// <summary>
    /// Used for TCP_TABLE_OWNER_PID_*
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCPTABLE_OWNER_PID
    {
        //
        // Summary:
        //     Represents the number of entries in the table.
        public uint dwNumEntries;

        //
        // Summary:
        //     Table of MIB_TCPROW_OWNER_PID objects.
        public MIB_TCPROW_OWNER_PID table;
    }
    #endregion
    #region MIB_TCPTABLE_OWNER_MODULE

    /// <summary>
    /// Used for TCP_TABLE_OWNER_MODULE_*
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCPTABLE_OWNER_MODULE
    {
        //
        // Summary:
        //     Represents the number of entries in the table.
        public uint dwNumEntries;

        //
        // Summary:
        //     Table of MIB_TCPROW_OWNER_MODULE objects.
        public MIB_TCPROW_OWNER_MODULE table;
    }
    #endregion
    #region MIB_TCPROW

    /// <summary>
    /// Used for TCP_TABLE_BASIC_*
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCPROW
    {
        /// <summary>
        /// Basic row: same first five fields as the owner rows, without the owning process id.
        /// </summary>
        public uint dwState;
        public uint dwLocalAddr;
        public uint dwLocalPort;
        public uint dwRemoteAddr;
        public uint dwRemotePort;
    }
    #endregion
    #region MIB_TCPTABLE

    /// <summary>
    /// Used for TCP_TABLE_BASIC_*
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCPTABLE
    {
        //
        // Summary:
        //     Represents the number of entries in the table.
        public uint dwNumEntries;

        //
        // Summary:
        //     Table of MIB_TCPROW objects.
        public MIB_TCPROW table;
    }
    #endregion
    #region MIB_UDPROW_OWNER_PID

    /// <summary>
    /// Used for UDP_TABLE_OWNER_PID
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDPROW_OWNER_PID
    {
        public uint dwLocalAddr;
        public uint dwLocalPort;
        public uint dwOwningPid;
    }
    #endregion
    #region MIB_UDPROW_OWNER_MODULE

    /// <summary>
    /// Used for UDP_TABLE_OWNER_MODULE
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDPROW_OWNER_MODULE
    {
        public uint dwLocalAddr;
        public uint dwLocalPort;
        public uint dwOwningPid;
        public long liCreateTimestamp;
        /// <summary>
        /// Native flags word, kept as a plain int.
        /// </summary>
        public int dwFlags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ulong[] OwningModuleInfo;
    }
    #endregion
    #region MIB_UDPTABLE_OWNER_PID

    /// <summary>
    /// Used for UDP_TABLE_OWNER_PID
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDPTABLE_OWNER_PID
    {
        /// <summary>
        /// Number of MIB_UDPROW_OWNER_PID rows that follow; the first starts at table.
        /// </summary>
        public uint dwNumEntries;

        /// <summary>
        /// Each row is three uints, 12 bytes, so row n sits 4 + 12·n bytes into the buffer, e.g.
        /// row 2 at offset 28.
        /// </summary>
        public MIB_UDPROW_OWNER_PID table;
    }
    #endregion
    #region MIB_UDPTABLE_OWNER_MODULE

    /// <summary>
    /// Used for UDP_TABLE_OWNER_MODULE
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDPTABLE_OWNER_MODULE
    {
        //
        // Summary:
        //     Represents the number of entries in the table.
        public uint dwNumEntries;

        //
        // Summary:
        //     Table of MIB_UDPROW_OWNER_MODULE objects.
        public MIB_UDPROW_OWNER_MODULE table;
    }
    #endregion
    #region MIB_UDPROW

    /// <summary>
    /// Used for UDP_TABLE_BASIC
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDPROW
    {
        public uint dwLocalAddr;
        public uint dwLocalPort;
    }
    #endregion
    #region MIB_UDPTABLE

    /// <summary>
    /// Used for UDP_TABLE_BASIC
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDPTABLE
    {
        //
        // Summary:
        //     Represents the number of entries in the table.
        public uint dwNumEntries;
        //
        // Summary:
        //     Table of MIB_UDPROW objects.
        public MIB_UDPROW table;
    }
    #endregion

    /// <summary>
    /// Flag values can be ORed to ask for several protocols at once: TCPv4 | TCPv6 = 5, all four =
    /// 15.
    /// </summary>
    [Flags]
    internal enum ProtocolType : int
    {
        TCPv4 = 0x00000001,
        UDPv4 = 0x00000002,
        TCPv6 = 0x00000004,
        UDPv6 = 0x00000008
    }

    /// <summary>
    /// Protocol without IP version; TCP is 0 and UDP is 1.
    /// </summary>
    internal enum SimpleProtocolType
    {
        TCP,
        UDP
    }

    #region state

    /// <summary>
    /// Numbering starts at 1 so members match the native codes: LISTEN 2, ESTAB 5, TIME_WAIT 11,
    /// DELETE_TCB 12.
    /// </summary>
    internal enum MIB_TCP_STATE
    {
        MIB_TCP_STATE_CLOSED = 1,
        MIB_TCP_STATE_LISTEN,
        MIB_TCP_STATE_SYN_SENT,
        MIB_TCP_STATE_SYN_RCVD,
        MIB_TCP_STATE_ESTAB,
        MIB_TCP_STATE_FIN_WAIT1,
        MIB_TCP_STATE_FIN_WAIT2,
        MIB_TCP_STATE_CLOSE_WAIT,
        MIB_TCP_STATE_CLOSING,
        MIB_TCP_STATE_LAST_ACK,
        MIB_TCP_STATE_TIME_WAIT,
        MIB_TCP_STATE_DELETE_TCB
    }
    #endregion

    #region IP helper
    /// <summary>
    /// Implicit values 0 to 8 follow declaration order and must match the native enumeration; BASIC
    /// classes pair with MIB_TCPROW, OWNER_PID with the owner-pid rows and OWNER_MODULE with the
    /// module rows.
    /// </summary>
    internal enum TCP_TABLE_CLASS
    {
        TCP_TABLE_BASIC_LISTENER,
        TCP_TABLE_BASIC_CONNECTIONS,
        TCP_TABLE_BASIC_ALL,
        TCP_TABLE_OWNER_PID_LISTENER,
        TCP_TABLE_OWNER_PID_CONNECTIONS,
        TCP_TABLE_OWNER_PID_ALL,
        TCP_TABLE_OWNER_MODULE_LISTENER,
        TCP_TABLE_OWNER_MODULE_CONNECTIONS,
        TCP_TABLE_OWNER_MODULE_ALL
    }

    /// <summary>
    /// UDP_TABLE_BASIC is 0, OWNER_PID 1, OWNER_MODULE 2, each pairing with the UDP row struct of
    /// the same form.
    /// </summary>
    internal enum UDP_TABLE_CLASS
    {
        UDP_TABLE_BASIC,
        UDP_TABLE_OWNER_PID,
        UDP_TABLE_OWNER_MODULE
    }
    #endregion

    #region ipv6 structures
    /// <summary>
    /// IPv6 basic TCP row; here the state comes first, unlike the IPv6 owner rows.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCP6ROW
    {
        public uint State;

        /// <summary>
        /// The 16-byte IPv6 address is stored inline in the row, not as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] LocalAddr;
        /// <summary>
        /// Scope id tells apart link-local addresses on different interfaces.
        /// </summary>
        public uint dwLocalScopeId;
        public uint dwLocalPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] RemoteAddr;
        public uint dwRemoteScopeId;
        public uint dwRemotePort;
    }

    /// <summary>
    /// In the IPv6 owner rows state and pid follow the addresses, while the IPv4 rows put state
    /// first; the order here must follow the native struct, not the IPv4 one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCP6ROW_OWNER_PID
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucLocalAddr;
        public uint dwLocalScopeId;
        public uint dwLocalPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucRemoteAddr;
        public uint dwRemoteScopeId;
        public uint dwRemotePort;

        public uint dwState;
        public uint dwOwningPid;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCP6TABLE_OWNER_PID
    {
        public uint dwNumEntries;

        public MIB_TCP6ROW_OWNER_PID table;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCP6ROW_OWNER_MODULE
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucLocalAddr;
        public uint dwLocalScopeId;
        public uint dwLocalPort;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucRemoteAddr;
        public uint dwRemoteScopeId;
        public uint dwRemotePort;

        public uint dwState;
        public uint dwOwningPid;
        public long liCreateTimestamp;

        /// <summary>
        /// Same 128-byte inline module info as the IPv4 module rows.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ulong[] OwningModuleInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCP6TABLE_OWNER_MODULE
    {
        //
        // Summary:
        //     Represents the number of entries in the table.
        public uint dwNumEntries;

        //
        // Summary:
        //     Table of MIB_TCP6ROW_OWNER_MODULE objects.
        public MIB_TCP6ROW_OWNER_MODULE table;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_TCP6TABLE
    {
        public uint dwNumEntries;

        public MIB_TCP6ROW table;
    }

    /// <summary>
    /// IPv6 UDP rows hold only the local endpoint, as UDP keeps no remote peer or state.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDP6ROW
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucLocalAddr;
        public uint dwLocalScopeId;
        public uint dwLocalPort;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDP6ROW_OWNER_PID
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucLocalAddr;
        public uint dwLocalScopeId;
        public uint dwLocalPort;

        public uint dwOwningPid;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDP6TABLE_OWNER_PID
    {
        public uint dwNumEntries;

        public MIB_UDP6ROW_OWNER_PID table;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDP6ROW_OWNER_MODULE
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ucLocalAddr;
        public uint dwLocalScopeId;
        public uint dwLocalPort;

        public uint dwOwningPid;
        /// <summary>
        /// Timestamp and flags sit after the pid exactly as in the IPv4 UDP module row.
        /// </summary>
        public long liCreateTimestamp;
        public int dwFlags;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ulong[] OwningModuleInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDP6TABLE_OWNER_MODULE
    {
        public uint dwNumEntries;

        public MIB_UDP6ROW_OWNER_MODULE table;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_UDP6TABLE
    {
        /// <summary>
        /// Each MIB_UDP6ROW is 16 + 4 + 4 = 24 bytes, so row n starts 4 + 24·n bytes into the
        /// buffer.
        /// </summary>
        public uint dwNumEntries;

        public MIB_UDP6ROW table;
    }
    #endregion
}
