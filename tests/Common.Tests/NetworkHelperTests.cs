/*
 * Exercises the network helpers through their public calls: an endpoint table loaded from a
 * semicolon-separated string that tracks which named endpoints are taken, the IPv4 address
 * listing, the numeric and short connect codes that pack an address and port, and the salted SHA-1
 * hasher.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Common.Crypto;
using Common.Network;
using Common.Network.Query;
using Common.Network.Simplification;
using Xunit;

namespace Common.Tests
{
    public class NetworkHelperTests
    {
        [Fact]
        public void EndPointManagerLoadsAndTracksUse()
        {
            NetworkEndPointManager manager = new NetworkEndPointManager();
            // Entries are name;address;port with an empty field between entries, while a string
            // that stops after an address fails to load, as the last assert shows.
            Assert.True(manager.Load("game;127.0.0.1;5000;;chat;127.0.0.1;5001;"));
            NetworkEndPoint chat = manager.GetEndPoint("chat");
            Assert.Equal(IPAddress.Loopback, chat.Address);
            Assert.Equal(5001, chat.Port);
            Assert.False(manager.IsInUse("chat"));
            manager.Use("chat");
            Assert.True(manager.IsInUse("chat") && !manager.IsInUse("game"));
            manager.Release("chat");
            Assert.False(manager.IsInUse("chat"));
            // A name the table never loaded reports as in use rather than free.
            Assert.True(manager.IsInUse("unknown"));
            Assert.False(new NetworkEndPointManager().Load("game;127.0.0.1"));
        }

        [Fact]
        public void IPInfoListsIPv4Addresses()
        {
            var addresses = IPInfo.GetIPv4Addresses(true);
            Assert.Contains(IPAddress.Loopback, addresses);
            Assert.All(addresses, a => Assert.Equal(AddressFamily.InterNetwork, a.AddressFamily));
        }

        [Fact]
        public void ConnectNumbersRoundTrip()
        {
            IPAddress address = IPAddress.Parse("192.168.10.200");
            IPAddress parsed = null;
            ushort port = 0;
            string number = ConnectNumber.Create(address, 50123);
            // A connect number is exactly fifteen digits, and TryParse turns it back into the same
            // address and port.
            Assert.Matches("^[0-9]{15}$", number);
            Assert.True(ConnectNumber.TryParse(number, ref parsed, ref port));
            Assert.Equal(address, parsed);
            Assert.Equal(50123, port);
            Assert.False(ConnectNumber.TryParse("12345abcde12345", ref parsed, ref port));
            // All zeros: 211.211.211.211 and port 54227 turn into 0 when masked.
            Assert.True(ConnectNumber.TryParse("000000000000000", ref parsed, ref port));
            Assert.Equal(IPAddress.Parse("211.211.211.211") + ":54227", parsed + ":" + port);

            string code = ConnectNumber.CreateShort(address, 4711);
            Assert.Equal(10, code.Length);
            // Parsing the lowercased code shows short codes are read without regard to case; a
            // short code is ten characters long.
            Assert.True(ConnectNumber.TryParseShort(code.ToLowerInvariant(), ref parsed, ref port));
            Assert.Equal(address, parsed);
            Assert.Equal(4711, port);
            Assert.True(ConnectNumber.IsValidShort(code));
            // A code that CreateShort made for port 80 still fails IsValidShort, as do text
            // outside the code alphabet and a valid code cut to eight characters.
            Assert.False(ConnectNumber.IsValidShort(ConnectNumber.CreateShort(address, 80)));
            Assert.False(ConnectNumber.IsValidShort("not-base32"));
            Assert.False(ConnectNumber.IsValidShort(code.Substring(0, 8)));
        }

        [Fact]
        public void Sha1HasherHashesSaltAndData()
        {
            // The expected value is the well-known SHA-1 of "abc", so the salt is hashed directly
            // ahead of the data and the result comes back as lowercase hex.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", SHA1Hasher.Hash("a", "bc"));
        }
    }
}
