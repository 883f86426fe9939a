/*
 * Runs the lighting client against a loopback listener and checks the bytes it sends. Each test
 * gets a listener on a free port, and that port number is written to the registry setting the
 * client reads. Dispose disables the static client, stops the listener and removes the setting.
 * ReadPacket splits the stream into packets so the tests can check heads, sequence characters and
 * payloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZenriVel.DotNetShared;

namespace ZenriVel.Tests
{
    public class CommClientTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);

        public CommClientTests()
        {
            m_listener.Start();
            RegistrySetting.SetListenerPort(((IPEndPoint)m_listener.LocalEndpoint).Port);
        }

        public void Dispose()
        {
            CommClient.Enabled = false;
            m_listener.Stop();
            RegistrySetting.RemoveListenerPort();
        }

        /// <summary>
        /// Reads one packet: the command and sequence characters, then the payload.
        /// </summary>
        private static byte[] ReadPacket(Stream stream, out string head)
        {
            // The 7-byte header holds two characters of head, then a five-digit decimal payload
            // length.
            byte[] header = ReadBytes(stream, 7);
            head = Encoding.ASCII.GetString(header, 0, 2);
            return ReadBytes(stream, int.Parse(Encoding.ASCII.GetString(header, 2, 5)));
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                // Read may return fewer bytes than asked for, so the loop keeps going, and a
                // return of 0 means the peer closed.
                int n = stream.Read(buffer, done, count - done);
                Assert.True(n > 0, "connection closed");
                done += n;
            }
            return buffer;
        }

        [Fact]
        public void LightingOutput()
        {
            CommClient.AppIdentity = "Tester";
            CommClient.Enabled = true;
            using (TcpClient peer = m_listener.AcceptTcpClient())
            {
                NetworkStream stream = peer.GetStream();
                // The timeout keeps a packet that never arrives from hanging the test.
                stream.ReadTimeout = 5000;
                string head;
                // The first packet is I0, and it carries the AppIdentity text.
                Assert.Equal("Tester", Encoding.ASCII.GetString(ReadPacket(stream, out head)));
                Assert.Equal("I0", head);

                CommClient.StartBlock();
                CommClient.SetChannel(7, 258, 0, 1, 11);
                CommClient.SetChannel(7, 258, 0, 512, 12);
                CommClient.SetChannel(1, 2, 5, 1, 21);
                CommClient.SetChannel(1, 2, 5, 16, 22);
                CommClient.SendBlock();

                // DMX channels go out first as a 524-byte L1 packet. Channel 1's value sits at
                // index 10 and channel 512's at 521, so channel n is at index 9 + n.
                byte[] dmx = ReadPacket(stream, out head);
                Assert.Equal("L1", head);
                Assert.Equal(524, dmx.Length);
                Assert.Equal(new byte[] { 3, 0, 6, 2, 2, 1, 1, 0, 0, 2, 11 }, Sub(dmx, 0, 11));
                Assert.Equal(12, dmx[521]);

                // The unit's circuits follow as a 28-byte L2 packet, with circuit 1 at index 10
                // and circuit 16 at index 25, the same 9 + n layout.
                byte[] unit = ReadPacket(stream, out head);
                Assert.Equal("L2", head);
                Assert.Equal(28, unit.Length);
                Assert.Equal(new byte[] { 4, 0, 22, 2, 2, 5, 1, 0, 16, 2, 21 }, Sub(unit, 0, 11));
                Assert.Equal(22, unit[25]);

                // Each SendBlock resends both packets with the channels kept from before. The
                // sequence character continues from L1 and L2, running 3 to 9 and then wrapping to
                // 0.
                for (int block = 0; block < 4; block++)
                {
                    CommClient.SendBlock();
                }
                List<char> seqs = new List<char>();
                for (int i = 0; i < 8; i++)
                {
                    ReadPacket(stream, out head);
                    seqs.Add(head[1]);
                }
                Assert.Equal("34567890", new string(seqs.ToArray()));

                // Disabling sends one final L1 packet, whose sequence 1 follows the 0.
                CommClient.Enabled = false;
                Assert.Equal(new byte[] { 1, 0, 0, 0 }, ReadPacket(stream, out head));
                Assert.Equal("L1", head);
            }
        }

        private static byte[] Sub(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }

        [Fact]
        public void ConnectionFailureWhenNothingListens()
        {
            // With the listener stopped, the stored port has nothing behind it, so connecting
            // fails.
            m_listener.Stop();
            ManualResetEvent failed = new ManualResetEvent(false);
            EventHandler handler = delegate { failed.Set(); };
            CommClient.ConnectionFailure += handler;
            try
            {
                CommClient.Enabled = true;
                Assert.True(failed.WaitOne(5000));
                // The short sleep gives the client time to turn itself off after raising the
                // event.
                Thread.Sleep(200);
                Assert.False(CommClient.Enabled);
            }
            finally
            {
                // ConnectionFailure is static, so the handler is removed to keep it out of later
                // tests.
                CommClient.ConnectionFailure -= handler;
            }
        }
    }
}
