using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// Create a single client for each application.
    /// Call setchannel right before outputting the channel.
    /// </summary>
    public static class CommClient
    {
        /// <summary>
        /// Every packet starts with a 7-byte header: command, sequence character and five ASCII
        /// digits of payload length.
        /// </summary>
        const int HEADER_LEN = 7;
        const byte LIGHTING_COMMAND = 0x4c;
        const byte IDENTIFICATION_COMMAND = (byte)'I';

        const byte LIGHTING_SUBCMD_ALL_OFF = 1;
        const byte LIGHTING_SUBCMD_DMX_EFFECT_FOR_ADDRESS = 0;
        const byte LIGHTING_SUBCMD_DMX_INTENSITIES = 3;
        const byte LIGHTING_SUBCMD_LOR_EFFECT_FOR_CIRCUIT = 2;
        const byte LIGHTING_SUBCMD_LOR_INTENSITIES = 4;

        public static event EventHandler ConnectionFailure;

        private static bool m_enabled = false;
        /// <summary>
        /// Cycles '0' to '9' and is reset to '0' on each new connection.
        /// </summary>
        private static char m_seqchar = '0';         // Sequence number 0 to 9
        private static TcpClient client = null;
        /// <summary>
        /// Units are kept across blocks; StartBlock clears only the DMX universes, so LOR circuit
        /// intensities persist until overwritten.
        /// </summary>
        private static List<LorUnit> UnitList = new List<LorUnit>();
        private static List<DmxUniverse> UnivList = new List<DmxUniverse>();

        private static LorUnit currentUnit = null;
        private static DmxUniverse currentUniv = null;

        /// <summary>
        /// Holds one LOR unit's intensity packet; circuit n is stored at HEADER_LEN + 9 + n, so
        /// circuits above 521 would overrun the 531-byte buffer.
        /// </summary>
        private class LorUnit
        {
            public readonly byte[] buffer = new byte[531];

            public LorUnit(int NetworkNumber, int UnitIdenifier)
            {
                NetNumber = NetworkNumber;
                UnitId = UnitIdenifier;
                MaxCircuit = -1;

                buffer[HEADER_LEN + 0] = LIGHTING_SUBCMD_LOR_INTENSITIES; // Sub-command
                buffer[HEADER_LEN + 1] = 0;             // Data Sub-command Length (6), 2 bytes
                buffer[HEADER_LEN + 2] = 6;
                buffer[HEADER_LEN + 3] = 2;             // For nonzero network, downstream command bit set
                buffer[HEADER_LEN + 4] = (byte)NetNumber;
                buffer[HEADER_LEN + 5] = (byte)UnitId;  // Device id
                buffer[HEADER_LEN + 6] = 1;		// For NON-DMX - Subchannel 1 always
                buffer[HEADER_LEN + 7] = 0;             // Circuit Subchannel Length, 2 bytes
                buffer[HEADER_LEN + 8] = 0;
                buffer[HEADER_LEN + 9] = 2;
            }

            public int MaxCircuit { get; private set; }

            public int NetNumber { get; private set; }

            public int UnitId { get; private set; }

            /// <summary>
            /// Records the highest circuit touched so UpdateCommandLength and SendBlock size the
            /// packet to it.
            /// </summary>
            public void SetIntensity(int circuit, byte intensity)
            {
                buffer[HEADER_LEN + 9 + circuit] = intensity;
                MaxCircuit = Math.Max(MaxCircuit, circuit);
            }

            // Update the message len fields based on the max number of circuits used this block
            public void UpdateCommandLength()
            {
                // Lengths are written high byte first, as the constructor's (0, 6); MaxCircuit 16
                // gives block length 22 in bytes 8 and 9 of the buffer.
                int n = MaxCircuit + 6;	//Block Length

                buffer[HEADER_LEN + 2] = (byte)(n & 0xff);
                buffer[HEADER_LEN + 1] = (byte)((n >> 8) & 0xff);

                buffer[HEADER_LEN + 8] = (byte)MaxCircuit;		// Two byte length
                buffer[HEADER_LEN + 7] = (byte)(MaxCircuit >> 8);
            }
        }

        /// <summary>
        /// Holds one DMX universe's packet, always sent at full buffer length regardless of how
        /// many channels were set.
        /// </summary>
        private class DmxUniverse
        {
            public readonly byte[] buffer = new byte[531];

            public DmxUniverse(int UniverseNumber)
            {
                UnivNumber = UniverseNumber;

                buffer[0 + HEADER_LEN] = LIGHTING_SUBCMD_DMX_INTENSITIES; // Sub-command
                buffer[1 + HEADER_LEN] = 0;					// SubCommand Len (6), 2 bytes
                buffer[2 + HEADER_LEN] = 6;

                buffer[3 + HEADER_LEN] = 2;					// Broadcast command flag bit set
                // Universe number is two bytes little-endian, so universes above 65535 are
                // truncated.
                buffer[4 + HEADER_LEN] = (byte)UnivNumber;			// Universe number, 2 bytes little-endian
                buffer[5 + HEADER_LEN] = (byte)(UnivNumber >> 8);

                buffer[6 + HEADER_LEN] = 1;					// Unused subchannel
                buffer[7 + HEADER_LEN] = 0;					// Channel Subchannel Length (#DMXChannels)
                buffer[8 + HEADER_LEN] = 0;

                buffer[9 + HEADER_LEN] = 2;					// Always channel 2
            }

            public int UnivNumber { get; private set; }

            public void SetIntensity(int channel, byte intensity)
            {
                buffer[channel + 9 + HEADER_LEN] = intensity;
            }
        }


        public static bool Enabled
        {
            get
            {
                return m_enabled;
            }

            set
            {
                // Setting the same value again does nothing, so Connect and LightsOff run only on
                // a real change.
                if (m_enabled != value)
                {
                    if (value)
                    {
                        // Connect is asynchronous; ConnectCallback sends the identification
                        // message once the socket is connected.
                        m_enabled = value;
                        Connect();
                    }
                    else
                    {
                        // Cleared first so SetChannel stops storing intensities before shutdown
                        // begins.
                        m_enabled = value;          // Tell the send message to stop before we disconnect from the pipe.
                        LightsOff();
                        System.Threading.Thread.Sleep(100);      // Make sure the LightsOff command gets sent before the pipe closes.
                        Disconnect();
                    }
                }
            }
        }

        public static string AppIdentity { get; set; }

        public static void LightsOff()
        {
            // 7-byte header plus an all-off sub-command with zero-length data, 4 payload bytes in
            // total.
            byte[] buffer = new byte[11];

            buffer[HEADER_LEN] = LIGHTING_SUBCMD_ALL_OFF;  // Sub-command
            buffer[8] = 0;					// Data Subcommand Len (Always 0).  SubCommand data len, 2 bytes
            buffer[9] = 0;
            buffer[10] = 0;

            SendMessage(LIGHTING_COMMAND, buffer, buffer.Length - HEADER_LEN); //SendMessage calls IncrSeqChar()
        }

        /// <summary>
        /// Sends every DMX universe, then each LOR unit that has a circuit above 0; send errors
        /// inside are swallowed so one block failure never throws to the caller.
        /// </summary>
        public static void SendBlock()
        {
            try
            {
                foreach (DmxUniverse univ in UnivList)
                {
                    SendMessage(LIGHTING_COMMAND, univ.buffer, univ.buffer.Length - HEADER_LEN); //SendMessage calls IncrSeqChar()
                }

                foreach (LorUnit unit in UnitList)
                {
                    int LastCircuit = unit.MaxCircuit;
                    // A unit whose only circuit is 0 or none is skipped.
                    if (LastCircuit > 0)
                    {
                        unit.UpdateCommandLength();
                        // pad to nearest 32-bit boundary
                        // LastCircuit + 10 for header
                        // 3 for pad to 32-bit alignemnt
                        int n = LastCircuit + 10 + 3 & 0x3fc;
                        // Payload length rounds up to a multiple of 4: LastCircuit 16 gives 16 +
                        // 13 = 29, masked to 28.
                        SendMessage(LIGHTING_COMMAND, unit.buffer, n); //SendMessage calls IncrSeqChar()
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private static void SendIdentificationMessage()
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes(AppIdentity);
            byte[] msg = new byte[data.Length + HEADER_LEN];
            System.Array.Copy(data, 0, msg, HEADER_LEN, data.Length);
            SendMessage(IDENTIFICATION_COMMAND, msg, msg.Length - HEADER_LEN);
        }

        /// <summary>
        /// Stores the intensity of a circuit of a unit (or a channel of a DMX universe)
        /// for the next block.
        /// </summary>
        /// <param name="devtype"></param>
        /// <param name="netnum"></param>
        /// <param name="unitnum"></param>
        /// <param name="circuit"></param>
        /// <param name="intensity"></param>
        public static void SetChannel(int devtype, int netnum, byte unitnum, short circuit, byte intensity)
        {
            // Calls are ignored while disabled or before the asynchronous connect has completed.
            if (m_enabled)
            {
                if (client == null)
                    return;

                if (!client.Connected)
                    return;

                switch (devtype)
                {
                    case 1: // NON_DMX
                        // Caches the last unit so consecutive calls for the same unit skip the
                        // list search.
                        if (currentUnit == null || netnum != currentUnit.NetNumber || unitnum != currentUnit.UnitId)
                            currentUnit = FindLorUnit(netnum, unitnum);
                        // circuit is used as a buffer offset, so it must stay within the unit
                        // buffer.
                        currentUnit.SetIntensity(circuit, intensity);
                        break;

                    case 7: // It's called EXPERIMENTAL_DMX, but really this is just out standard DMX output
                        if (currentUniv == null || netnum != currentUniv.UnivNumber)
                            currentUniv = FindDmxUniverse(netnum);
                        currentUniv.SetIntensity(circuit, intensity);
                        break;

                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Call before setting DMX channels for a frame; it discards all universe buffers, and LOR
        /// units are left as they were.
        /// </summary>
        public static void StartBlock()
        {
            currentUniv = null;
            UnivList.Clear();
        }

        private static DmxUniverse FindDmxUniverse(int UniverseNumber)
        {
            foreach (DmxUniverse univ in UnivList)
            {
                if (univ.UnivNumber == UniverseNumber)
                    return univ;
            }

            DmxUniverse newunit = new DmxUniverse(UniverseNumber);
            UnivList.Add(newunit);

            return newunit;
        }

        private static LorUnit FindLorUnit(int NetworkNumber, int UnitIdenifier)
        {
            foreach (LorUnit unit in UnitList)
            {
                if (unit.NetNumber == NetworkNumber && unit.UnitId == UnitIdenifier)
                    return unit;
            }

            LorUnit newunit = new LorUnit(NetworkNumber, UnitIdenifier);
            UnitList.Add(newunit);

            return newunit;
        }


        private static void IncrSeqChar()
        {
            m_seqchar++;
            if (m_seqchar > '9')
                m_seqchar = '0';
        }

        /// <summary>
        /// Only acts when a handler is subscribed; without one the client stays open and Enabled
        /// stays true.
        /// </summary>
        private static void onConnectionFailure(EventArgs e)
        {
            EventHandler handler = ConnectionFailure;
            if (handler != null)
            {
                Disconnect();
                handler(null, e);
                m_enabled = false;
            }
        }

        private class ReadStateObject
        {
            public ReadStateObject(NetworkStream _stream, int bufferSize)
            {
                Stream = _stream;
                ReadBuffer = new byte[bufferSize];
            }

            public NetworkStream Stream { get; set; }
            public byte[] ReadBuffer;
        }

        /// <summary>
        /// Drains any data the service sent so it does not back up; the bytes read are discarded.
        /// </summary>
        private static void ReadCallBack(IAsyncResult ar)
        {
            ReadStateObject state = (ReadStateObject)ar.AsyncState;
            NetworkStream stream = state.Stream;
            try
            {
                stream.EndRead(ar);
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReadCallBack: " + e.ToString());
            }
        }

        /// <summary>
        /// Do not call this directly, this function fills in the packet header
        /// of protocol V2.0 and writes the packet.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="buffer"></param>
        /// <param name="commandlen"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]    // The connect callback's thread sends too.
        private static void SendMessage(byte command, byte[] buffer, int commandlen)
        {
            // Silently drops the message when there is no connected client; the sequence character
            // is not advanced in that case.
            if (client == null)
                return;

            if (!client.Connected)
                return;

            NetworkStream writeStream = client.GetStream();

            buffer[0] = command;       // Command
            buffer[1] = (byte)m_seqchar;

            // Length is five ASCII decimal digits, so commandlen must stay below 100000; 28 is
            // sent as "00028".
            string pktLenStr = commandlen.ToString("00000");
            buffer[2] = (byte)pktLenStr[0];
            buffer[3] = (byte)pktLenStr[1];
            buffer[4] = (byte)pktLenStr[2];
            buffer[5] = (byte)pktLenStr[3];
            buffer[6] = (byte)pktLenStr[4];

            try
            {
                if (writeStream.DataAvailable)
                {
                    ReadStateObject state = new ReadStateObject(writeStream, 1024);
                    writeStream.BeginRead(state.ReadBuffer, 0, state.ReadBuffer.Length, new AsyncCallback(ReadCallBack), state);
                }
                // Header length is added here, so callers pass payload length only and the buffer
                // must hold commandlen + 7 bytes.
                writeStream.Write(buffer, 0, commandlen + HEADER_LEN);
                // Sequence advances only after a successful write.
                IncrSeqChar();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                onConnectionFailure(EventArgs.Empty);
            }
        }

        // --------------
        // TCP functions
        // --------------

        /// <summary>
        /// Establishes TCP connection to the server on the specified port.
        /// </summary>
        private static void Connect()
        {
            // Connects only to the local machine, on the port read from the registry (8837 if none
            // is stored).
            int port = LORRegistry.DMXListenerPort;
            Trace.WriteLine("Attempting connection to port: " + port);
            try
            {
                client = new TcpClient(AddressFamily.InterNetwork);
                client.BeginConnect("127.0.0.1", port, new AsyncCallback(ConnectCallback), client);
                Trace.WriteLine("Socket connection initiated");
            }
            catch (Exception e)
            {
                Console.WriteLine("Connect() error: " + e.ToString());
                onConnectionFailure(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Callback function for TCP connection
        /// </summary>
        /// <param name="asyncresult"></param>
        private static void ConnectCallback(IAsyncResult asyncresult)
        {
            try
            {
                Trace.WriteLine("ConnectCallback() started");
                TcpClient tmpclient = asyncresult.AsyncState as TcpClient;
                // Client is null once Disconnect has closed the TcpClient, so a late callback
                // after disabling is ignored.
                if (tmpclient.Client != null)
                {
                    tmpclient.EndConnect(asyncresult);
                    m_seqchar = '0';
                    Trace.WriteLine("Socket connected to " + tmpclient.Client.RemoteEndPoint.ToString());
                    if (!string.IsNullOrEmpty(AppIdentity))
                    {
                        SendIdentificationMessage();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Socket connection failed: " + e.ToString());
                onConnectionFailure(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disconnect from the server and close the TCP connection.
        /// </summary>
        private static void Disconnect()
        {
            Trace.WriteLine("TCP Disconnect");
            if (client != null)
            {
                try
                {
                    Trace.WriteLine("TCP Disconnect: closing");
                    client.Close();
                    client = null;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Disconnect error: " + e.ToString());
                }
            }
        }
    }
}
