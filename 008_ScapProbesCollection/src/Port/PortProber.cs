/*
 * Lists the open TCP and UDP ports of the machine as OVAL port items, filtered by the object's
 * protocol, local_address and local_port entities. CollectItems picks each protocol name that
 * matches the protocol entity, reads IPv4 and IPv6 rows for it through GetPortInfo, and hands them
 * to CreateItems. CreateItems narrows the rows to one address family, chosen by the datatype of
 * local_address, and then to matching addresses and ports. It turns each remaining row into an
 * item with CreateElement. Where no address or no port matches, a does_not_exist item is added in
 * place of the rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;

using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Bridge.Extensions;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Port
{
    [Author(Authors.TelrimexW, CodeQuality = CodeQualityMetric.Ugly)]
    internal class PortProber : WinProber
    {
        #region Private Values
        /// <summary>
        /// Source of the raw connection tables read in GetPortInfo, shared by every call on this
        /// prober instance.
        /// </summary>
        private readonly IpHlpApi _ipHlpApi = new IpHlpApi();

        /// <summary>
        /// Each comparer is taken from the shared provider by datatype and evaluates an OVAL
        /// operation between collected text and an entity value; the casts require the provider to
        /// return exactly these types.
        /// </summary>
        private readonly StrComparer _stringComparer = (StrComparer)ComparerProvider.Instance[DatatypeEnumeration.string_type];
        private readonly IntComparer _intComparer = (IntComparer)ComparerProvider.Instance[DatatypeEnumeration.int_type];
        private readonly IPComparer _ipComparer = (IPComparer)ComparerProvider.Instance[DatatypeEnumeration.ipv4_address];
        #endregion

        public override string Name
        {
            get { return "port_object"; }
        }

        public override string ItemName
        {
            get { return "port_item"; }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            var items = new List<ItemType>();

            var protocolEntity = resolvedObj.Entities.Element("protocol");

            // Every SimpleProtocolType name is tested against the protocol entity using its
            // operation, so an operation matching both names produces a separate set of items for
            // TCP and for UDP.
            foreach (var protocol in Enum.GetValues(typeof(SimpleProtocolType)).Cast<object>().Where(protocol => _stringComparer.Compare(protocolEntity.Operation, protocol.ToString(), protocolEntity.Value)))
            {
                // Any selected name other than TCP is handled as UDP. Both v4 and v6 flags are
                // requested, and CreateItems keeps only one family. ToList enumerates the rows
                // here, so an unsupported OS throws at this call.
                if (protocol.ToString() == SimpleProtocolType.TCP.ToString())
                    items.AddRange(CreateItems(resolvedObj, GetPortInfo(ProtocolType.TCPv4 | ProtocolType.TCPv6).ToList(), SimpleProtocolType.TCP));
                else
                    items.AddRange(CreateItems(resolvedObj, GetPortInfo(ProtocolType.UDPv4 | ProtocolType.UDPv6).ToList(), SimpleProtocolType.UDP));
            }

            return items;
        }

        /// <summary>
        /// Builds the items for one protocol by matching addresses first and then ports per
        /// address, adding does_not_exist items where either step finds nothing.
        /// </summary>
        private List<ItemType> CreateItems(ResolvedObject resolvedObj, List<PortInfo> info, SimpleProtocolType simpleProtocolType)
        {
            var items = new List<ItemType>();

            // This is the family used when local_address has a datatype that no case below
            // handles; ips then stays empty, and the result is a single does_not_exist item.
            var protocolType = ProtocolType.TCPv4;

            var ipData = resolvedObj.Entities.Element("local_address");
            var portData = resolvedObj.Entities.Element("local_port");

            var ips = new List<string>();

            switch (ipData.DataType)
            {
                case DatatypeEnumeration.ipv4_address:
                    protocolType = simpleProtocolType == SimpleProtocolType.TCP ? ProtocolType.TCPv4 : ProtocolType.UDPv4;
                    ips = info.Where(i => i.Protocol == protocolType && _ipComparer.Compare(ipData.Operation, i.LocalAddress.ToString(CultureInfo.InvariantCulture), ipData.Value)).Select(i => i.LocalAddress).Distinct().ToList();
                    break;
                case DatatypeEnumeration.ipv6_address:
                    protocolType = simpleProtocolType == SimpleProtocolType.TCP ? ProtocolType.TCPv6 : ProtocolType.UDPv6;
                    ips = info.Where(i => i.Protocol == protocolType && _ipComparer.Compare(ipData.Operation, i.LocalAddress.ToString(CultureInfo.InvariantCulture), ipData.Value)).Select(i => i.LocalAddress).Distinct().ToList();
                    break;
                // A string-typed address is matched with plain text comparison rather than the IP
                // comparer.
                case DatatypeEnumeration.string_type:
                    protocolType = simpleProtocolType == SimpleProtocolType.TCP ? ProtocolType.TCPv4 : ProtocolType.UDPv4;
                    ips = info.Where(i => i.Protocol == protocolType && _stringComparer.Compare(ipData.Operation, i.LocalAddress.ToString(CultureInfo.InvariantCulture), ipData.Value)).Select(i => i.LocalAddress).Distinct().ToList();
                    break;
            }

            // With no matching address, the single item carries only a local_address entity marked
            // does_not_exist, and no port rows are examined.
            if (!ips.Any())
            {
                var item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.does_not_exist
                };
                item.Entities.Add(new EntityItemType("local_address", StatusEnumeration.does_not_exist));
                items.Add(item);
                return items;
            }

            foreach (var ip in ips)
            {
                // Ports are compared as integers against the decimal text of each row's port,
                // limited to this address and family. For example, local_port equals 80 keeps only
                // rows whose LocalPort is 80.
                var ports = info.Where(i => i.Protocol == protocolType && i.LocalAddress == ip && _intComparer.Compare(portData.Operation, i.LocalPort.ToString(CultureInfo.InvariantCulture), portData.Value)).Select(i => i.LocalPort).Distinct().ToList();
               
                // When an address has no matching port, a does_not_exist item is added for it and
                // the next address is examined.
                if (!ports.Any())
                {
                    var item = new ItemType
                    {
                        Name = ItemName,
                        Namespace = ItemNamespace,
                        Status = StatusEnumeration.does_not_exist

                    };
                    item.Entities.Add(new EntityItemType("local_address", ip));
                    item.Entities.Add(new EntityItemType("local_port", StatusEnumeration.does_not_exist, DatatypeEnumeration.int_type));
                    items.Add(item);
                    continue;
                }

                foreach (var port in ports)
                {
                    // One item is produced per matching row, so a port shared by several rows,
                    // such as a listening and a connected TCP socket, yields several items.
                    items.AddRange(info.Where(i => i.LocalAddress == ip && i.LocalPort == port && i.Protocol == protocolType).Select(CreateElement));
                }
            }

            return items;
        }

        /// <summary>
        /// Maps one connection row to an item with six entities, reducing the row's v4 or v6
        /// protocol to the plain TCP or UDP name.
        /// </summary>
        private ItemType CreateElement(PortInfo portInfo)
        {
            if (portInfo == null) 
                throw new ArgumentNullException("portInfo");

            var item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace
            };
            item.Entities.Add(new EntityItemType("local_address", portInfo.LocalAddress));
            item.Entities.Add(new EntityItemType("local_port", portInfo.LocalPort.ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.int_type));
            item.Entities.Add(new EntityItemType("protocol", ((portInfo.Protocol == ProtocolType.TCPv4 || portInfo.Protocol == ProtocolType.TCPv6)
                                                                ? SimpleProtocolType.TCP
                                                                : SimpleProtocolType.UDP).GetNameOrDescription()));
            item.Entities.Add(new EntityItemType("pid", portInfo.PID.ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.int_type));
            // UDP rows are built with an empty foreign address and so report foreign_address as
            // not_collected. Their foreign_port is still written, as 0.
            item.Entities.Add(string.IsNullOrEmpty(portInfo.ForeignAddress) ? new EntityItemType("foreign_address", StatusEnumeration.not_collected) : new EntityItemType("foreign_address", portInfo.ForeignAddress));
            item.Entities.Add(new EntityItemType("foreign_port", portInfo.ForeignPort.ToString(CultureInfo.InvariantCulture)));

            return item;
        }

        /// <summary>
        /// Yields rows lazily for every protocol flag set in protocolType. Only the Extended branch
        /// reports owning PIDs and IPv6 rows. Standard yields IPv4 only, with PID 0. Any other OS
        /// version throws, but only once the result is enumerated.
        /// </summary>
        private IEnumerable<PortInfo> GetPortInfo(ProtocolType protocolType)
        {
            switch (OSHelper.SupportVersion)
            {
                case SupportVersionEnum.Extended: { 
                    // Each flag is tested on its own, so a value like TCPv4 | TCPv6 yields all
                    // TCPv4 rows followed by all TCPv6 rows.
                    if ((protocolType & ProtocolType.TCPv4) == ProtocolType.TCPv4)
                        foreach (var tcpRow in _ipHlpApi.GetTcpRowOwnerPid())
                            yield return new PortInfo(tcpRow.dwOwningPid, GetIpAddress(tcpRow.dwLocalAddr), Convert.ToUInt16(GetPort(tcpRow.dwLocalPort)), GetIpAddress(tcpRow.dwRemoteAddr), Convert.ToUInt16(GetPort(tcpRow.dwRemotePort)), ProtocolType.TCPv4);

                    if ((protocolType & ProtocolType.UDPv4) == ProtocolType.UDPv4)
                        foreach (var udpRow in _ipHlpApi.GetUdpRowOwnerPid())
                            yield return new PortInfo(udpRow.dwOwningPid, GetIpAddress(udpRow.dwLocalAddr), Convert.ToUInt16(GetPort(udpRow.dwLocalPort)), string.Empty, 0, ProtocolType.UDPv4);

                    // IPv6 addresses are built from the row's raw address bytes plus its scope id,
                    // so a nonzero scope id appears as a percent suffix in the text.
                    if ((protocolType & ProtocolType.TCPv6) == ProtocolType.TCPv6)
                        foreach (var tcpRow in _ipHlpApi.GetTcp6RowOwnerPid())
                            yield return new PortInfo(tcpRow.dwOwningPid, new IPAddress(tcpRow.ucLocalAddr, tcpRow.dwLocalScopeId).ToString(), Convert.ToUInt16(GetPort(tcpRow.dwLocalPort)), new IPAddress(tcpRow.ucRemoteAddr, tcpRow.dwRemoteScopeId).ToString(), Convert.ToUInt16(GetPort(tcpRow.dwRemotePort)), ProtocolType.TCPv6);

                    if ((protocolType & ProtocolType.UDPv6) == ProtocolType.UDPv6)
                        foreach (var udpRow in _ipHlpApi.GetUdp6RowOwnerPid())
                            yield return new PortInfo(udpRow.dwOwningPid, new IPAddress(udpRow.ucLocalAddr, udpRow.dwLocalScopeId).ToString(), Convert.ToUInt16(GetPort(udpRow.dwLocalPort)), string.Empty, 0, ProtocolType.UDPv6);

                    break; 
                }
                case SupportVersionEnum.Standard: {
                    if ((protocolType & ProtocolType.TCPv4) == ProtocolType.TCPv4)
                        foreach (var tcpRow in _ipHlpApi.GetTcpRow())
                            yield return new PortInfo(0, GetIpAddress(tcpRow.dwLocalAddr), Convert.ToUInt16(GetPort(tcpRow.dwLocalPort)), GetIpAddress(tcpRow.dwRemoteAddr), Convert.ToUInt16(GetPort(tcpRow.dwRemotePort)), ProtocolType.TCPv4);

                    if ((protocolType & ProtocolType.UDPv4) == ProtocolType.UDPv4)
                        foreach (var udpRow in _ipHlpApi.GetUdpRow())
                            yield return new PortInfo(0, GetIpAddress(udpRow.dwLocalAddr), Convert.ToUInt16(GetPort(udpRow.dwLocalPort)), string.Empty, 0, ProtocolType.UDPv4);

                    break; 
                }
                default:
                    throw new NotSupportedException("Operating system not supported.");
            }
            
        }

        /// <summary>
        /// The table holds an IPv4 address as a uint whose lowest byte is the first octet, so the
        /// bytes are printed from low to high. For example, 0x0100007F gives b4=127, b3=0, b2=0 and
        /// b1=1, which prints as 127.0.0.1.
        /// </summary>
        private static string GetIpAddress(uint number)
        {
            var b1 = (byte)((number >> 24) & 0xFF);
            var b2 = (byte)((number >> 16) & 0xFF);
            var b3 = (byte)((number >> 8) & 0xFF);
            var b4 = (byte)((number) & 0xFF);

            return string.Format(@"{0}.{1}.{2}.{3}", b4, b3, b2, b1);
        }

        /// <summary>
        /// The port sits in the low 16 bits in network byte order, so the two low bytes are
        /// swapped. For example, 0xBB01 gives b1=187 and b2=1, and 187 + 256 = 443. Higher bits are
        /// dropped, which keeps the result within 0 to 65535 for Convert.ToUInt16.
        /// </summary>
        private static int GetPort(uint number)
        {
            var b1 = (byte)((number >> 8) & 0xFF);
            var b2 = (byte)((number) & 0xFF);
            return b1 + (b2 << 8);
        }
    }
}
