// Stand-in for the lighting network listener, the service that drives lighting controllers for
// CommClient. It drives nothing: it prints each packet it receives, decoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ZenriVel.DotNetShared;

namespace LightingListener
{
    /// <summary>
    /// Listens on 127.0.0.1 at the port given on the command line, or LORRegistry.DMXListenerPort,
    /// and prints one line per packet: a 7-byte header (command, sequence character, payload length
    /// as five ASCII digits), then the payload.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : LORRegistry.DMXListenerPort;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Console.WriteLine("Client connected");
                    Stream stream = client.GetStream();
                    byte[] header = new byte[7];
                    while (ReadFully(stream, header))
                    {
                        byte[] payload = new byte[int.Parse(Encoding.ASCII.GetString(header, 2, 5))];
                        if (!ReadFully(stream, payload))
                        {
                            break;
                        }
                        Console.WriteLine(Describe(header, payload));
                    }
                    Console.WriteLine("Client disconnected");
                }
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int done = 0;
            while (done < buffer.Length)
            {
                int n = stream.Read(buffer, done, buffer.Length - done);
                if (n <= 0)
                {
                    return false;
                }
                done += n;
            }
            return true;
        }

        private static string Describe(byte[] header, byte[] payload)
        {
            string line = (char)header[0] + " seq " + (char)header[1] + ": ";
            if (header[0] == 'I')
            {
                return line + "identification \"" + Encoding.ASCII.GetString(payload) + "\"";
            }
            if (header[0] == 'L' && payload.Length > 0 && payload[0] == 1)
            {
                return line + "all off";
            }
            if (header[0] == 'L' && payload.Length >= 10)
            {
                if (payload[0] == 3)
                {
                    return line + "DMX universe " + (payload[4] | (payload[5] << 8)) + Intensities(payload, payload.Length);
                }
                if (payload[0] == 4)
                {
                    return line + "network " + payload[4] + " unit " + payload[5] + Intensities(payload, (payload[7] << 8) | payload[8]);
                }
            }
            return line + payload.Length + " bytes";
        }

        /// <summary>
        /// The non-zero intensities as number=value; channel or circuit n is at payload byte 9 + n.
        /// </summary>
        private static string Intensities(byte[] payload, int count)
        {
            List<string> lit = new List<string>();
            for (int n = 1; n <= count && 9 + n < payload.Length; n++)
            {
                if (payload[9 + n] != 0)
                {
                    lit.Add(n + "=" + payload[9 + n]);
                }
            }
            return ": " + (lit.Count == 0 ? "all zero" : string.Join(" ", lit));
        }
    }
}
