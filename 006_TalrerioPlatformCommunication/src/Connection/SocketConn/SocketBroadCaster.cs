using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Net.NetworkInformation;

namespace Talrerio.Platform.Communication.Connection.SocketConn
{

    public class SocketBroadCaster : IBroadCaster
    {
        /// <summary>
        /// Both the local bind port of every client and the default destination port.
        /// </summary>
        private const int UDP_PORT = 8000;
        public string BroadCastingMessage { get; set; }
        public IPEndPoint AcknowledgedEndPoint { get; set; }
        public IPEndPoint ClientEndPoint { get; set; }
        /// <summary>
        /// Milliseconds between rounds of sends; the default of 1000 gives one datagram per
        /// interface roughly each second.
        /// </summary>
        public int BroadCastingInterval { get; set; }

        private bool isBroadCasting = true;
        private HashSet<string> processedIPAddresses = new HashSet<string>();

        /// <summary>
        /// StartBroadCasting resets this before looping, so WaitOne acts as a sleep that
        /// StopBrodCasting can cut short with Set.
        /// </summary>
        private readonly ManualResetEvent _broadCasetManualResetEvent = new ManualResetEvent(true);

        /// <summary>
        /// Rebuilt on each StartBroadCasting call, with one client per selected local address.
        /// </summary>
        private List<UdpClient> UdpClients = new List<UdpClient>();
        
        /// <summary>
        /// Only interfaces of these Ethernet or Wi-Fi types are used; other types, such as loopback
        /// or tunnel interfaces, are skipped.
        /// </summary>
        private List<NetworkInterfaceType> SupportedNetworkInterfaceType = new List<NetworkInterfaceType>
        {
            NetworkInterfaceType.Ethernet,
            NetworkInterfaceType.Ethernet3Megabit,
            NetworkInterfaceType.FastEthernetFx,
            NetworkInterfaceType.FastEthernetT,
            NetworkInterfaceType.Wireless80211
        };

        public SocketBroadCaster()
        {
            BroadCastingMessage = "I am xVisor service";
            AcknowledgedEndPoint = new IPEndPoint(IPAddress.Any, 0);
            BroadCastingInterval = 1000;
            // Limited broadcast address, so every host on each attached segment that listens on
            // port 8000 receives the message.
            ClientEndPoint = new IPEndPoint(IPAddress.Broadcast, UDP_PORT);
        }

        public void StartBroadCasting()
        {
            try
            {
               
                // Must come before the sends, because it clears UdpClients and refills it from the
                // current network interfaces.
                RefreshUdpClients();

                // Encoding.ASCII turns any non-ASCII character of the message into '?'.
                byte[] buffer = Encoding.ASCII.GetBytes(BroadCastingMessage);

                foreach (UdpClient udpClient in UdpClients)
                {
                    // Needed on each client before sending to a broadcast address; without it Send
                    // throws a SocketException.
                    udpClient.EnableBroadcast = true;

                    UdpState acknowledgeReceivedState = new UdpState();
                    acknowledgeReceivedState.EndPoint = AcknowledgedEndPoint;
                    acknowledgeReceivedState.Client = udpClient;

                    udpClient.Send(buffer, buffer.Length, ClientEndPoint);
                }

                // Unsignal the event so that each WaitOne below waits the full interval unless
                // StopBrodCasting sets it.
                _broadCasetManualResetEvent.Reset();
                while (isBroadCasting)
                {
                    foreach (var udpClient in UdpClients)
                    {
                        udpClient.Send(buffer, buffer.Length, ClientEndPoint);
                    }
                    // Returns after BroadCastingInterval milliseconds, or at once when the event
                    // is set.
                    _broadCasetManualResetEvent.WaitOne(BroadCastingInterval);
                }

                Console.WriteLine("Shutting down udp client");
                // Reached when the loop ends after a stop request; each client is closed here,
                // which releases its bound port.
                foreach (UdpClient udpClient in UdpClients)
                {
                    udpClient.Close();
                }

            }
            catch (Exception e)
            {
                // Any failure, such as binding a port already in use, ends broadcasting: the flag
                // is cleared and the event set, so IsBroadCasting reports false.
                Console.WriteLine(String.Format("Exception occurred when broadcasting, exception is {0}", e));
                isBroadCasting = false;
                _broadCasetManualResetEvent.Set();
            }
        }

        public Boolean IsBroadCasting()
        {
            return isBroadCasting;
        }

       

        public void StopBrodCasting()
        {
            // Cleared before Set so that the loop, woken by the event, sees false and exits
            // instead of sending again.
            isBroadCasting = false;
            _broadCasetManualResetEvent.Set();
        }


        /// <summary>
        /// Async receive callback. It reads the UdpState passed as AsyncState, ends the receive,
        /// logs the ASCII text and the sender, then posts the next receive with the same state so
        /// that listening continues.
        /// </summary>
        public void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                UdpState udpState = (UdpState)(ar.AsyncState);
                UdpClient client = udpState.Client;
                IPEndPoint endPoint = udpState.EndPoint;

                // EndReceive overwrites endPoint with the sender's address.
                byte[] receiveBytes = client.EndReceive(ar, ref endPoint);
                string receiveString = Encoding.ASCII.GetString(receiveBytes);

                Console.WriteLine("Broadcaster recived {0} from {1}", receiveString, endPoint.ToString());
                client.BeginReceive(new AsyncCallback(ReceiveCallback), udpState);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception occurred in ReceiveCallback, exception is {0}", e);
            }
        }

        //This method is essentially to solve the weird multiple network adapter problem in win machine
        //Windows will use udpclient binding on 0.0.0.0 instead of actuall IP for some reason
        private void RefreshUdpClients()
        {
            // Drops earlier clients from the list before rebuilding it from the interfaces present
            // now.
            UdpClients.Clear();

            var networkInterfaces =
            NetworkInterface.GetAllNetworkInterfaces();

            foreach (var networkInterface in networkInterfaces)
            {
                var ipProperties = networkInterface.GetIPProperties();
                foreach (var ipAddressInformation in ipProperties.UnicastAddresses)
                {
                    // A client is made for each DNS-eligible unicast address on a supported
                    // interface type, so an interface with several such addresses yields several
                    // clients.
                    if (ipAddressInformation.IsDnsEligible && SupportedNetworkInterfaceType.Contains(networkInterface.NetworkInterfaceType))
                    {
                        Console.WriteLine(String.Format("NI {0}, {1}, {2}", networkInterface.Description, networkInterface.Name, networkInterface.NetworkInterfaceType));
                        Console.WriteLine(String.Format("IP {0}, {1}", ipAddressInformation.Address, ipAddressInformation.IsDnsEligible ));
                        // If port 8000 on this address is already taken, this throws, and the
                        // catch in StartBroadCasting stops broadcasting.
                        UdpClients.Add(new UdpClient(new IPEndPoint(ipAddressInformation.Address, UDP_PORT)));
                    }
                    
                }

            }

        }
    }


}
