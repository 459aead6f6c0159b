using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Scap.Probes.Collection.Port
{
    /// <summary>
    /// Wrapper for iphlpapi.dll functions - https://msdn.microsoft.com/en-us/library/windows/desktop/aa365950(v=vs.85).aspx
    /// </summary>
    internal sealed class IpHlpApi
    {
        private const int AF_INET = 2; // IP_v4
        private const int AF_INET6 = 23; // IP_v6
        private const int NO_ERROR = 0;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        #region Externs

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern int GetTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(IntPtr pTcpTable, ref int pdwSize, bool bOrder, int ulAf, TCP_TABLE_CLASS TableClass, int Reserved);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern int GetUdpTable(IntPtr pUdpTable, ref int pdwSize, bool bOrder);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedUdpTable(IntPtr pUdpTable, ref int pdwSize, bool bOrder, int ulAf, UDP_TABLE_CLASS TableClass, int Reserved);

        [DllImport("iphlpapi.dll")]
        private static extern uint SetTcpEntry(IntPtr pTcpRow);
        #endregion

        #region Methods
        /// <summary>
        /// Reads the IPv4 TCP table without owning processes, sorted. Each method makes two calls:
        /// the first call with a null buffer only reports the required size in AllocSize, and the
        /// second call fills the buffer. If the table grew in between, the fill call reports the
        /// new size and is repeated with a buffer of that size.
        /// </summary>
        public MIB_TCPROW[] GetTcpRow()
        {
            MIB_TCPROW[] tTable;
            var AllocSize = 0;

            // getting the right buffer size
            GetTcpTable(IntPtr.Zero, ref AllocSize, true);

            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(AllocSize);
            try
            {
                uint NumEntries;
                int ret;

                // get the data to the buffer, but don't forget the check the returned value :)
                while ((ret = GetTcpTable(buffer, ref AllocSize, true)) == ERROR_INSUFFICIENT_BUFFER)
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)AllocSize);
                if (ret == NO_ERROR)
                {
                    // get number of entries in the table.
                    var tMessage = (MIB_TCPTABLE) Marshal.PtrToStructure(buffer, typeof(MIB_TCPTABLE));
                    // The rows start right after the leading DWORD count. For example, with 4-byte
                    // counts and 20-byte MIB_TCPROW rows, row i is at buffer + 4 + 20*i.
                    var curBuffer = (IntPtr)((long)buffer + Marshal.SizeOf(tMessage.dwNumEntries));

                    // buffer we will be returning 
                    tTable = new MIB_TCPROW[tMessage.dwNumEntries];
                    NumEntries = tMessage.dwNumEntries;

                    // NumEntries is uint, so int i is promoted for the comparison. A zero count
                    // returns an empty array.
                    for (var i = 0; i < NumEntries; i++)
                    {
                        // cast the current buffer back to our structure
                        var tTableRow = (MIB_TCPROW)Marshal.PtrToStructure(curBuffer, typeof(MIB_TCPROW));

                        // add the structure to our return buffer
                        tTable[i] = tTableRow;

                        // get pointer to next bit
                        curBuffer = (IntPtr)((long)curBuffer + Marshal.SizeOf(tTableRow));
                    }
                }
                else { 
                    // The table call is declared with an int return and compared with NO_ERROR
                    // (0). Any other code raises an exception carrying it, and the finally block
                    // still frees the buffer.
                    throw new Win32Exception(ret);
                }
            }
            finally
            {
                // we are responsible for freeing it at this point
                Marshal.FreeHGlobal(buffer);
            }
            return tTable;
        }

        /// <summary>
        /// Reads the IPv4 TCP table in all states with the owning PID, using
        /// TCP_TABLE_OWNER_PID_ALL and AF_INET.
        /// </summary>
        public MIB_TCPROW_OWNER_PID[] GetTcpRowOwnerPid()
        {
            MIB_TCPROW_OWNER_PID[] tTable;
            var AllocSize = 0;

            // getting the right buffer size
            GetExtendedTcpTable(IntPtr.Zero, ref AllocSize, true, AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0);

            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(AllocSize);
            try
            {
                uint NumEntries;
                uint ret;

                // get the data to the buffer, but don't forget the check the returned value :)
                while ((ret = GetExtendedTcpTable(buffer, ref AllocSize, true, AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0)) == ERROR_INSUFFICIENT_BUFFER)
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)AllocSize);
                if (ret == NO_ERROR)
                {
                    // get number of entries in the table.
                    var tMessage = (MIB_TCPTABLE_OWNER_PID)Marshal.PtrToStructure(buffer, typeof(MIB_TCPTABLE_OWNER_PID));
                    var curBuffer = (IntPtr)((long)buffer + Marshal.SizeOf(tMessage.dwNumEntries));

                    // buffer we will be returning 
                    tTable = new MIB_TCPROW_OWNER_PID[tMessage.dwNumEntries];
                    NumEntries = tMessage.dwNumEntries;

                    for (var i = 0; i < NumEntries; i++)
                    {
                        // cast the current buffer back to our structure
                        var tTableRow = (MIB_TCPROW_OWNER_PID)Marshal.PtrToStructure(curBuffer, typeof(MIB_TCPROW_OWNER_PID));

                        // add the structure to our return buffer
                        tTable[i] = tTableRow;

                        // get pointer to next bit
                        curBuffer = (IntPtr)((long)curBuffer + Marshal.SizeOf(tTableRow));
                    }
                }
                else
                    throw new Win32Exception((int)ret);
            }
            finally
            {
                // we are responsible for freeing it at this point
                Marshal.FreeHGlobal(buffer);
            }
            return tTable;
        }

        /// <summary>
        /// Reads the IPv4 UDP listener table without PIDs, with the same two-call size-then-fill
        /// pattern.
        /// </summary>
        public MIB_UDPROW[] GetUdpRow()
        {
            MIB_UDPROW[] tTable;
            var AllocSize = 0;

            // getting the right buffer size
            GetUdpTable(IntPtr.Zero, ref AllocSize, true);

            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(AllocSize);
            try
            {
                uint NumEntries;
                int ret;

                // get the data to the buffer, but don't forget the check the returned value :)
                while ((ret = GetUdpTable(buffer, ref AllocSize, true)) == ERROR_INSUFFICIENT_BUFFER)
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)AllocSize);
                if (ret == NO_ERROR)
                {
                    // get number of entries in the table.
                    var tMessage = (MIB_UDPTABLE)Marshal.PtrToStructure(buffer, typeof(MIB_UDPTABLE));
                    var curBuffer = (IntPtr)((long)buffer + Marshal.SizeOf(tMessage.dwNumEntries));

                    // buffer we will be returning 
                    tTable = new MIB_UDPROW[tMessage.dwNumEntries];
                    NumEntries = tMessage.dwNumEntries;

                    for (var i = 0; i < NumEntries; i++)
                    {
                        // cast the current buffer back to our structure
                        var tTableRow = (MIB_UDPROW)Marshal.PtrToStructure(curBuffer, typeof(MIB_UDPROW));

                        // add the structure to our return buffer
                        tTable[i] = tTableRow;

                        // get pointer to next bit
                        curBuffer = (IntPtr)((long)curBuffer + Marshal.SizeOf(tTableRow));
                    }
                }
                else
                    throw new Win32Exception(ret);
            }
            finally
            {
                // we are responsible for freeing it at this point
                Marshal.FreeHGlobal(buffer);
            }
            return tTable;
        }

        /// <summary>
        /// Reads the IPv4 UDP table with the owning PID, using AF_INET.
        /// </summary>
        public MIB_UDPROW_OWNER_PID[] GetUdpRowOwnerPid()
        {
            MIB_UDPROW_OWNER_PID[] tTable;
            var AllocSize = 0;

            // getting the right buffer size
            GetExtendedUdpTable(IntPtr.Zero, ref AllocSize, true, AF_INET, UDP_TABLE_CLASS.UDP_TABLE_OWNER_PID, 0);

            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(AllocSize);
            try
            {
                uint NumEntries;
                uint ret;

                // get the data to the buffer, but don't forget the check the returned value :)
                while ((ret = GetExtendedUdpTable(buffer, ref AllocSize, true, AF_INET, UDP_TABLE_CLASS.UDP_TABLE_OWNER_PID, 0)) == ERROR_INSUFFICIENT_BUFFER)
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)AllocSize);
                if (ret == NO_ERROR)
                {
                    // get number of entries in the table.
                    var tMessage = (MIB_UDPTABLE_OWNER_PID)Marshal.PtrToStructure(buffer, typeof(MIB_UDPTABLE_OWNER_PID));
                    var curBuffer = (IntPtr)((long)buffer + Marshal.SizeOf(tMessage.dwNumEntries));

                    // buffer we will be returning 
                    tTable = new MIB_UDPROW_OWNER_PID[tMessage.dwNumEntries];
                    NumEntries = tMessage.dwNumEntries;

                    for (var i = 0; i < NumEntries; i++)
                    {
                        // cast the current buffer back to our structure
                        var tTableRow = (MIB_UDPROW_OWNER_PID)Marshal.PtrToStructure(curBuffer, typeof(MIB_UDPROW_OWNER_PID));

                        // add the structure to our return buffer
                        tTable[i] = tTableRow;

                        // get pointer to next bit
                        curBuffer = (IntPtr)((long)curBuffer + Marshal.SizeOf(tTableRow));
                    }
                }
                else
                    throw new Win32Exception((int)ret);
            }
            finally
            {
                // we are responsible for freeing it at this point
                Marshal.FreeHGlobal(buffer);
            }
            return tTable;
        }

        /// <summary>
        /// Same as the IPv4 owner-PID TCP read, but for AF_INET6. The rows are
        /// MIB_TCP6ROW_OWNER_PID, so their larger size sets the stride.
        /// </summary>
        public MIB_TCP6ROW_OWNER_PID[] GetTcp6RowOwnerPid()
        {
            MIB_TCP6ROW_OWNER_PID[] tTable;
            var AllocSize = 0;

            // getting the right buffer size
            GetExtendedTcpTable(IntPtr.Zero, ref AllocSize, true, AF_INET6, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0);

            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(AllocSize);
            try
            {
                uint NumEntries;
                uint ret;

                // get the data to the buffer, but don't forget the check the returned value :)
                while ((ret = GetExtendedTcpTable(buffer, ref AllocSize, true, AF_INET6, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0)) == ERROR_INSUFFICIENT_BUFFER)
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)AllocSize);
                if (ret == NO_ERROR)
                {
                    // get number of entries in the table.
                    var tMessage = (MIB_TCP6TABLE_OWNER_PID)Marshal.PtrToStructure(buffer, typeof(MIB_TCP6TABLE_OWNER_PID));
                    // The count is followed by the rows, and the offset comes from the count
                    // field's marshalled size. This assumes the first row starts right after the
                    // count with no padding.
                    var curBuffer = (IntPtr)((long)buffer + Marshal.SizeOf(tMessage.dwNumEntries));

                    // buffer we will be returning 
                    tTable = new MIB_TCP6ROW_OWNER_PID[tMessage.dwNumEntries];
                    NumEntries = tMessage.dwNumEntries;

                    for (var i = 0; i < NumEntries; i++)
                    {
                        // cast the current buffer back to our structure
                        var tTableRow = (MIB_TCP6ROW_OWNER_PID)Marshal.PtrToStructure(curBuffer, typeof(MIB_TCP6ROW_OWNER_PID));

                        // add the structure to our return buffer
                        tTable[i] = tTableRow;

                        // get pointer to next bit
                        curBuffer = (IntPtr)((long)curBuffer + Marshal.SizeOf(tTableRow));
                    }
                }
                else
                    throw new Win32Exception((int)ret);
            }
            finally
            {
                // we are responsible for freeing it at this point
                Marshal.FreeHGlobal(buffer);
            }
            return tTable;
        }

        /// <summary>
        /// IPv6 UDP table with the owning PID, using AF_INET6.
        /// </summary>
        public MIB_UDP6ROW_OWNER_PID[] GetUdp6RowOwnerPid()
        {
            MIB_UDP6ROW_OWNER_PID[] tTable;
            var AllocSize = 0;

            // getting the right buffer size
            GetExtendedUdpTable(IntPtr.Zero, ref AllocSize, true, AF_INET6, UDP_TABLE_CLASS.UDP_TABLE_OWNER_PID, 0);

            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(AllocSize);
            try
            {
                uint NumEntries;
                uint ret;

                // get the data to the buffer, but don't forget the check the returned value :)
                while ((ret = GetExtendedUdpTable(buffer, ref AllocSize, true, AF_INET6, UDP_TABLE_CLASS.UDP_TABLE_OWNER_PID, 0)) == ERROR_INSUFFICIENT_BUFFER)
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)AllocSize);
                if (ret == NO_ERROR)
                {
                    // get number of entries in the table.
                    var tMessage = (MIB_UDP6TABLE_OWNER_PID)Marshal.PtrToStructure(buffer, typeof(MIB_UDP6TABLE_OWNER_PID));
                    var curBuffer = (IntPtr)((long)buffer + Marshal.SizeOf(tMessage.dwNumEntries));

                    // buffer we will be returning 
                    tTable = new MIB_UDP6ROW_OWNER_PID[tMessage.dwNumEntries];
                    NumEntries = tMessage.dwNumEntries;

                    for (var i = 0; i < NumEntries; i++)
                    {
                        // cast the current buffer back to our structure
                        var tTableRow = (MIB_UDP6ROW_OWNER_PID)Marshal.PtrToStructure(curBuffer, typeof(MIB_UDP6ROW_OWNER_PID));

                        // add the structure to our return buffer
                        tTable[i] = tTableRow;

                        // get pointer to next bit
                        curBuffer = (IntPtr)((long)curBuffer + Marshal.SizeOf(tTableRow));
                    }
                }
                else
                    throw new Win32Exception((int)ret);
            }
            finally
            {
                // we are responsible for freeing it at this point
                Marshal.FreeHGlobal(buffer);
            }
            return tTable;
        }

        /// <summary>
        /// Writes one row back to the TCP table through SetTcpEntry; the row is copied into native
        /// memory first.
        /// </summary>
        public void SetTcpState(MIB_TCPROW row)
        {
            // allocate the memory, do it in a try/finally block, to ensure that it will be freed
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(row));
            try
            {
                // The buffer is freshly allocated, so there is no old structure to release;
                // passing false skips that step.
                Marshal.StructureToPtr(row, buffer, false);
                // SetTcpEntry returns its error code instead of setting the last error.
                var ret = SetTcpEntry(buffer);
                if (ret != NO_ERROR)
                    throw new Win32Exception((int)ret);
            }
            finally
            {
                // free the allocated memory
                Marshal.FreeHGlobal(buffer);
            }
        }
        #endregion
    }

    #region Structs

    /// <summary>
    /// A plain holder for one connection's owner PID, endpoints and protocol. The properties are
    /// set only through the constructor.
    /// </summary>
    internal class PortInfo
    {
        public PortInfo()
        {
        }

        public PortInfo(uint pid, string localAddress, ushort localPort, string foreignAddress, ushort foreignPort,
            ProtocolType protocolType)
        {
                PID = pid;
                LocalAddress = localAddress;
                LocalPort = localPort;
                Protocol = protocolType;
                ForeignAddress = foreignAddress;
                ForeignPort = foreignPort;
        }

        public uint PID { get; private set; }

        public string LocalAddress { get; private set; }

        public ushort LocalPort { get; private set; }

        public ProtocolType Protocol { get; private set; }

        public string ForeignAddress { get; private set; }

        public ushort ForeignPort { get; private set; }

        public override string ToString()
        {
            return $"{LocalAddress} ({LocalPort})";
        }
    }

    #endregion
}
