/*
 * Parses two address strings, each with an optional prefix length or IPv4 dotted netmask, into
 * masked bytes plus a prefix, then answers one OVAL operation on the pair. Parse relies on
 * ParseAddress, ParseV4 and Mask, and Apply sends equality and the orderings to CompareBytes and
 * containment to IsSubset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Scap.Bridge.Oval.Model;

namespace Scap.Bridge.Oval.Comparers
{
    /// <summary>
    /// ipv4_address and ipv6_address (OVAL 5.11): an address with an optional "/prefix" ("/netmask" for
    /// IPv4; leading zeros are decimal), bits past the prefix zeroed. Equals and not equal compare address
    /// and prefix; the orderings compare addresses and fail when the prefixes differ; subset of / superset
    /// of test network containment. Either family is read whatever the datatype (the port probe reads
    /// IPv6 addresses with the ipv4_address comparer); two families never compare.
    /// </summary>
    public class IPComparer : Comparer
    {
        public IPComparer(DatatypeEnumeration datatype) : base(datatype)
        {
            if (datatype != DatatypeEnumeration.Ipv4_Address && datatype != DatatypeEnumeration.Ipv6_Address)
            {
                throw new ArgumentOutOfRangeException(nameof(datatype));
            }
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            var left = Parse(actual);
            var right = Parse(expected);
            // The family is told by byte length, 4 or 16, and this check also keeps CompareBytes
            // inside both arrays.
            if (left.Address.Length != right.Address.Length)
            {
                throw new FormatException($"\"{actual}\" and \"{expected}\" are addresses of different families.");
            }
            switch (op)
            {
                case OperationEnumeration.Equals:
                case OperationEnumeration.NotEqual:
                    return Relate(op, left.Prefix == right.Prefix ? CompareBytes(left.Address, right.Address) : 1);
                case OperationEnumeration.SubsetOf:
                    return IsSubset(left, right);
                case OperationEnumeration.SupersetOf:
                    return IsSubset(right, left);
            }
            // Only the orderings reach here; networks of different sizes have no order between
            // them, so this fails.
            if (left.Prefix != right.Prefix)
            {
                throw new InvalidOperationException($"\"{actual}\" and \"{expected}\" have different prefix lengths.");
            }
            return Relate(op, CompareBytes(left.Address, right.Address));
        }

        private static bool IsSubset(Network inner, Network outer)
        {
            return inner.Prefix >= outer.Prefix && Mask(inner.Address, outer.Prefix).SequenceEqual(outer.Address);
        }

        private static int CompareBytes(byte[] a, byte[] b)
        {
            for (var i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return 0;
        }

        private static byte[] Mask(byte[] address, int prefix)
        {
            var masked = (byte[])address.Clone();
            for (var i = 0; i < masked.Length; i++)
            {
                // Byte i keeps the prefix minus 8i bits, clamped to 0..8; /20 gives 8, 8, 4 and 0,
                // hence 0xFF, 0xFF, 0xF0 and 0x00 once the cast drops the shifted-out bits.
                var bits = Math.Max(0, Math.Min(8, prefix - i * 8));
                masked[i] &= (byte)(0xFF << (8 - bits));
            }
            return masked;
        }

        private Network Parse(string value)
        {
            var text = value?.Trim() ?? throw Invalid(value);
            var slash = text.IndexOf('/');
            var address = ParseAddress(slash < 0 ? text : text.Substring(0, slash)) ?? throw Invalid(value);
            var prefix = address.Length * 8;
            if (slash >= 0)
            {
                var suffix = text.Substring(slash + 1);
                var mask = address.Length == 4 && suffix.IndexOf('.') >= 0 ? ParseV4(suffix) : null;
                if (mask != null)
                {
                    prefix = mask.Sum(b => Convert.ToString(b, 2).Count(c => c == '1'));
                    if (!Mask(Enumerable.Repeat((byte)0xFF, 4).ToArray(), prefix).SequenceEqual(mask))
                    {
                        throw Invalid(value);
                    }
                }
                else if (!int.TryParse(suffix, NumberStyles.None, CultureInfo.InvariantCulture, out prefix) || prefix > address.Length * 8)
                {
                    // NumberStyles.None admits only digits, so a sign, a space or a prefix past 32
                    // or 128 bits ends here.
                    throw Invalid(value);
                }
            }
            return new Network { Address = Mask(address, prefix), Prefix = prefix };
        }

        private static byte[] ParseAddress(string text)
        {
            if (text.IndexOf(':') < 0)
            {
                return ParseV4(text);
            }
            // Rejects text that IPAddress reads as IPv4, so a colon never admits an IPv4 form.
            return IPAddress.TryParse(text, out var ip) && ip.AddressFamily == AddressFamily.InterNetworkV6 ? ip.GetAddressBytes() : null;
        }

        /// <summary>Dotted quad of decimal numbers 0-255 (leading zeros allowed), else null.</summary>
        private static byte[] ParseV4(string text)
        {
            var parts = text.Split('.');
            var bytes = new byte[4];
            for (var i = 0; i < parts.Length; i++)
            {
                // Four parts of plain digits within 0-255 are required, so "010" reads as 10 and
                // an empty part fails.
                if (parts.Length != 4 || !byte.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    return null;
                }
            }
            return bytes;
        }

        private struct Network
        {
            public byte[] Address;
            public int Prefix;
        }
    }
}
