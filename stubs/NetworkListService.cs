/*
 * A stand-in for the Network List Manager service of Windows, and for the COM runtime's part in
 * it, on machines that have neither. It is no part of the NETWORKLIST library: it lets a program,
 * the example and the tests run the library here. It keeps one network and one connection for each
 * network adapter, which the host adds, changes and drops with Update and Remove, or takes from this
 * machine's interfaces with Scan. Cost is machine-wide: every connection and destination has the
 * same, so a data plan names no interface for a destination.
 */
namespace NlmStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security.Cryptography;
    using System.Text;
    using NETWORKLIST;
    using static NETWORKLIST.NLM_CONNECTIVITY;

    public sealed class NetworkListService : INetworkListManager, INetworkCostManager, IConnectionPointContainer, IDisposable,
        INetworkListManagerEvents_Event, INetworkEvents_Event, INetworkConnectionEvents_Event, INetworkCostManagerEvents_Event, INetworkConnectionCostEvents_Event
    {
        /// <summary>
        /// What a data plan reads for a value that is not supplied.
        /// </summary>
        private const uint Unknown = 0xFFFFFFFF;

        // By adapter id; the lock on it guards all of the service's state.
        private readonly Dictionary<Guid, StandInConnection> connections = new();
        private readonly Dictionary<Guid, StandInConnectionPoint> connectionPoints;
        private readonly Dictionary<Type, object> providers = new();
        private readonly List<NLM_SOCKADDR> destinations = new();
        private NLM_SIMULATED_PROFILE_INFO? profile;

        public NetworkListService()
        {
            Type[] eventInterfaces = { typeof(INetworkListManagerEvents), typeof(INetworkEvents), typeof(INetworkConnectionEvents), typeof(INetworkCostManagerEvents), typeof(INetworkConnectionCostEvents) };
            connectionPoints = eventInterfaces.ToDictionary(type => type.GUID, type => new StandInConnectionPoint(this, type));
        }

        /// <summary>
        /// A service over this machine's interfaces, scanned again whenever an address changes, and
        /// whenever a link goes up or down, which on Linux changes no address that .NET reports.
        /// </summary>
        public static NetworkListService ThisMachine()
        {
            var service = new NetworkListService();
            service.Scan();
            NetworkChange.NetworkAddressChanged += service.Rescan;
            NetworkChange.NetworkAvailabilityChanged += service.Rescan;
            return service;
        }

        private void Rescan(object? sender, EventArgs e) => Scan();

        /// <summary>
        /// Adds the adapter's network and connection, or changes the connectivity and domain type of
        /// one already there; name and description are taken only when it is added.
        /// </summary>
        public void Update(Guid adapterId, string name, string description, NLM_CONNECTIVITY connectivity, NLM_DOMAIN_TYPE domainType)
        {
            lock (connections)
            {
                NLM_CONNECTIVITY before = GetConnectivity();
                if (!connections.TryGetValue(adapterId, out StandInConnection? connection))
                {
                    connection = new StandInConnection(this, adapterId, name, description, connectivity, domainType);
                    connections.Add(adapterId, connection);
                    Fire<INetworkEvents>(sink => sink.NetworkAdded(connection.Network.Id));
                }
                else
                {
                    if (connection.GetConnectivity() != connectivity)
                    {
                        connection.SetConnectivity(connectivity);
                        Fire<INetworkConnectionEvents>(sink => sink.NetworkConnectionConnectivityChanged(connection.Id, connectivity));
                        Fire<INetworkEvents>(sink => sink.NetworkConnectivityChanged(connection.Network.Id, connection.Network.GetConnectivity()));
                    }
                    if (connection.DomainType != domainType)
                    {
                        connection.DomainType = domainType;
                        Fire<INetworkConnectionEvents>(sink => sink.NetworkConnectionPropertyChanged(connection.Id, NLM_CONNECTION_PROPERTY_CHANGE.NLM_CONNECTION_PROPERTY_CHANGE_AUTHENTICATION));
                    }
                }
                FireIfConnectivityChanged(before);
            }
        }

        public void Remove(Guid adapterId)
        {
            lock (connections)
            {
                NLM_CONNECTIVITY before = GetConnectivity();
                if (connections.Remove(adapterId, out StandInConnection? connection))
                {
                    Fire<INetworkEvents>(sink => sink.NetworkDeleted(connection.Network.Id));
                    FireIfConnectivityChanged(before);
                }
            }
        }

        /// <summary>
        /// Applies this machine's interfaces, loopback left out, and drops the adapters that are
        /// gone.
        /// </summary>
        public void Scan()
        {
            lock (connections)
            {
                var present = new HashSet<Guid>();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        // The adapter id is a hash of the interface's id, so GetAdapterId returns
                        // this hash rather than the adapter GUID that Windows reports for the same
                        // adapter.
                        Guid adapterId = NameGuid("adapter " + adapter.Id);
                        present.Add(adapterId);
                        Update(adapterId, adapter.Name, adapter.Description, ConnectivityOf(adapter), NLM_DOMAIN_TYPE.NLM_DOMAIN_TYPE_NON_DOMAIN_NETWORK);
                    }
                }
                foreach (Guid adapterId in connections.Keys.Where(id => !present.Contains(id)).ToList())
                {
                    Remove(adapterId);
                }
            }
        }

        private static NLM_CONNECTIVITY ConnectivityOf(NetworkInterface adapter)
        {
            if (adapter.OperationalStatus != OperationalStatus.Up)
            {
                return NLM_CONNECTIVITY_DISCONNECTED;
            }
            IPInterfaceProperties properties = adapter.GetIPProperties();
            return ConnectivityOf(properties, AddressFamily.InterNetwork, NLM_CONNECTIVITY_IPV4_INTERNET, NLM_CONNECTIVITY_IPV4_LOCALNETWORK, NLM_CONNECTIVITY_IPV4_SUBNET, NLM_CONNECTIVITY_IPV4_NOTRAFFIC)
                | ConnectivityOf(properties, AddressFamily.InterNetworkV6, NLM_CONNECTIVITY_IPV6_INTERNET, NLM_CONNECTIVITY_IPV6_LOCALNETWORK, NLM_CONNECTIVITY_IPV6_SUBNET, NLM_CONNECTIVITY_IPV6_NOTRAFFIC);
        }

        /// <summary>
        /// For one address family: a gateway reaches the Internet, a routable address a local
        /// network, a link-local one the subnet alone.
        /// </summary>
        private static NLM_CONNECTIVITY ConnectivityOf(IPInterfaceProperties properties, AddressFamily family, NLM_CONNECTIVITY internet, NLM_CONNECTIVITY localNetwork, NLM_CONNECTIVITY subnet, NLM_CONNECTIVITY noTraffic)
        {
            // Any gateway of the family counts as Internet connectivity here, whereas Windows
            // marks a network as on the Internet only after probing past the gateway.
            if (properties.GatewayAddresses.Any(gateway => gateway.Address.AddressFamily == family))
            {
                return internet;
            }
            List<IPAddress> addresses = properties.UnicastAddresses.Select(unicast => unicast.Address).Where(address => address.AddressFamily == family).ToList();
            if (addresses.Any(address => !address.IsIPv6LinkLocal && !address.ToString().StartsWith("169.254.", StringComparison.Ordinal)))
            {
                return localNetwork;
            }
            return addresses.Count > 0 ? subnet : noTraffic;
        }

        /// <summary>
        /// A Guid that is the same for the same text in every run.
        /// </summary>
        internal static Guid NameGuid(string text) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text)));

        internal static bool IsConnected(NLM_CONNECTIVITY connectivity) => connectivity != NLM_CONNECTIVITY_DISCONNECTED;

        internal static bool IsConnectedToInternet(NLM_CONNECTIVITY connectivity) => (connectivity & (NLM_CONNECTIVITY_IPV4_INTERNET | NLM_CONNECTIVITY_IPV6_INTERNET)) != 0;

        /// <summary>
        /// Calls every sink advised for the event interface T.
        /// </summary>
        internal void Fire<T>(Action<T> call) => connectionPoints[typeof(T).GUID].Fire(call);

        private void FireIfConnectivityChanged(NLM_CONNECTIVITY before)
        {
            NLM_CONNECTIVITY now = GetConnectivity();
            if (now != before)
            {
                Fire<INetworkListManagerEvents>(sink => sink.ConnectivityChanged(now));
            }
        }

        public IEnumNetworks GetNetworks(NLM_ENUM_NETWORK Flags)
        {
            lock (connections)
            {
                NLM_ENUM_NETWORK connected = NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_CONNECTED, disconnected = NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_DISCONNECTED;
                return new NetworkEnumerator(connections.Values.Select(connection => connection.Network).Where(network => (Flags & (network.IsConnected ? connected : disconnected)) != 0).ToArray<INetwork>());
            }
        }

        public INetwork GetNetwork(Guid gdNetworkId) => Find(connection => connection.Network.Id == gdNetworkId).Network;

        public IEnumNetworkConnections GetNetworkConnections()
        {
            lock (connections)
            {
                return new ConnectionEnumerator(connections.Values.ToArray<INetworkConnection>());
            }
        }

        public INetworkConnection GetNetworkConnection(Guid gdNetworkConnectionId) => Find(connection => connection.Id == gdNetworkConnectionId);

        bool INetworkListManager.IsConnectedToInternet => IsConnectedToInternet(GetConnectivity());

        bool INetworkListManager.IsConnected => IsConnected(GetConnectivity());

        private StandInConnection Find(Func<StandInConnection, bool> match)
        {
            lock (connections)
            {
                return connections.Values.FirstOrDefault(match) ?? throw new ArgumentException("No network or connection has this id.");
            }
        }

        /// <summary>
        /// The OR of every connection's connectivity.
        /// </summary>
        public NLM_CONNECTIVITY GetConnectivity()
        {
            lock (connections)
            {
                return connections.Values.Aggregate(NLM_CONNECTIVITY_DISCONNECTED, (all, connection) => all | connection.GetConnectivity());
            }
        }

        public void SetSimulatedProfileInfo(ref NLM_SIMULATED_PROFILE_INFO pSimulatedInfo) => ChangeProfile(pSimulatedInfo);

        public void ClearSimulatedProfileInfo() => ChangeProfile(null);

        /// <summary>
        /// Without a simulated profile the cost is always UNRESTRICTED here, whereas Windows
        /// reports the cost of the connections actually in use.
        /// </summary>
        internal uint Cost => (uint)(profile?.cost ?? NLM_CONNECTION_COST.NLM_CONNECTION_COST_UNRESTRICTED);

        /// <summary>
        /// Bandwidth and maximum transfer size always read as not supplied, and usage and limit do
        /// too unless a simulated profile sets them; nothing here comes from a real data plan.
        /// </summary>
        internal NLM_DATAPLAN_STATUS DataPlan(Guid interfaceGuid) => new NLM_DATAPLAN_STATUS
        {
            InterfaceGuid = interfaceGuid,
            UsageData = new NLM_USAGE_DATA { UsageInMegabytes = profile?.UsageInMegabytes ?? Unknown },
            DataLimitInMegabytes = profile?.DataLimitInMegabytes ?? Unknown,
            InboundBandwidthInKbps = Unknown,
            OutboundBandwidthInKbps = Unknown,
            MaxTransferSizeInMegabytes = Unknown,
        };

        /// <summary>
        /// Sets or clears the profile, and tells each connection, the machine as a whole and each
        /// destination when the cost or the data plan changed.
        /// </summary>
        private void ChangeProfile(NLM_SIMULATED_PROFILE_INFO? newProfile)
        {
            lock (connections)
            {
                uint cost = Cost;
                NLM_DATAPLAN_STATUS dataPlan = DataPlan(Guid.Empty);
                profile = newProfile;
                List<NLM_SOCKADDR> addresses = destinations.Prepend(new NLM_SOCKADDR { data = new byte[128] }).ToList();
                if (Cost != cost)
                {
                    foreach (StandInConnection connection in connections.Values)
                    {
                        Fire<INetworkConnectionCostEvents>(sink => sink.ConnectionCostChanged(connection.Id, Cost));
                    }
                    foreach (NLM_SOCKADDR destination in addresses)
                    {
                        NLM_SOCKADDR address = destination;
                        Fire<INetworkCostManagerEvents>(sink => sink.CostChanged(Cost, ref address));
                    }
                }
                if (!DataPlan(Guid.Empty).Equals(dataPlan))
                {
                    foreach (StandInConnection connection in connections.Values)
                    {
                        Fire<INetworkConnectionCostEvents>(sink => sink.ConnectionDataPlanStatusChanged(connection.Id));
                    }
                    foreach (NLM_SOCKADDR destination in addresses)
                    {
                        NLM_SOCKADDR address = destination;
                        Fire<INetworkCostManagerEvents>(sink => sink.DataPlanStatusChanged(ref address));
                    }
                }
            }
        }

        /// <summary>
        /// The destination is ignored: every address gets the machine-wide cost, unlike Windows,
        /// which gives the cost of the connection that would reach that destination.
        /// </summary>
        public void GetCost(out uint pCost, ref NLM_SOCKADDR pDestIPAddr) => pCost = Cost;

        /// <summary>
        /// The destination is likewise ignored here.
        /// </summary>
        public void GetDataPlanStatus(out NLM_DATAPLAN_STATUS pDataPlanStatus, ref NLM_SOCKADDR pDestIPAddr) => pDataPlanStatus = DataPlan(Guid.Empty);

        /// <summary>
        /// Reads length addresses, laid one after another from pDestIPAddrList on.
        /// </summary>
        public void SetDestinationAddresses(uint length, ref NLM_SOCKADDR pDestIPAddrList, bool bAppend)
        {
            lock (connections)
            {
                if (!bAppend)
                {
                    destinations.Clear();
                }
                for (int i = 0; i < length; i++)
                {
                    destinations.Add(new NLM_SOCKADDR { data = (byte[])Unsafe.Add(ref pDestIPAddrList, i).data.Clone() });
                }
            }
        }

        /// <summary>
        /// Throws, unlike a COM connection point container, which enumerates its connection points;
        /// only FindConnectionPoint works in this stub.
        /// </summary>
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotImplementedException();

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = connectionPoints.TryGetValue(riid, out StandInConnectionPoint? point) ? point : throw new COMException("No connection point serves this interface.", StandInConnectionPoint.NoConnection);
        }

        /// <summary>
        /// The COM runtime's part: the provider that the _Event interface's ComEventInterface names,
        /// built once over this object.
        /// </summary>
        private T Provider<T>()
        {
            lock (providers)
            {
                if (!providers.TryGetValue(typeof(T), out object? provider))
                {
                    provider = Activator.CreateInstance(typeof(T).GetCustomAttribute<ComEventInterfaceAttribute>()!.EventProvider, this)!;
                    providers.Add(typeof(T), provider);
                }
                return (T)provider;
            }
        }

        /// <summary>
        /// Disposes the event providers, as releasing the COM object does, and stops rescanning.
        /// </summary>
        public void Dispose()
        {
            NetworkChange.NetworkAddressChanged -= Rescan;
            NetworkChange.NetworkAvailabilityChanged -= Rescan;
            lock (providers)
            {
                foreach (IDisposable provider in providers.Values)
                {
                    provider.Dispose();
                }
            }
        }

        event INetworkListManagerEvents_ConnectivityChangedEventHandler INetworkListManagerEvents_Event.ConnectivityChanged
        {
            add => Provider<INetworkListManagerEvents_Event>().ConnectivityChanged += value;
            remove => Provider<INetworkListManagerEvents_Event>().ConnectivityChanged -= value;
        }

        event INetworkEvents_NetworkAddedEventHandler INetworkEvents_Event.NetworkAdded
        {
            add => Provider<INetworkEvents_Event>().NetworkAdded += value;
            remove => Provider<INetworkEvents_Event>().NetworkAdded -= value;
        }

        event INetworkEvents_NetworkDeletedEventHandler INetworkEvents_Event.NetworkDeleted
        {
            add => Provider<INetworkEvents_Event>().NetworkDeleted += value;
            remove => Provider<INetworkEvents_Event>().NetworkDeleted -= value;
        }

        event INetworkEvents_NetworkConnectivityChangedEventHandler INetworkEvents_Event.NetworkConnectivityChanged
        {
            add => Provider<INetworkEvents_Event>().NetworkConnectivityChanged += value;
            remove => Provider<INetworkEvents_Event>().NetworkConnectivityChanged -= value;
        }

        event INetworkEvents_NetworkPropertyChangedEventHandler INetworkEvents_Event.NetworkPropertyChanged
        {
            add => Provider<INetworkEvents_Event>().NetworkPropertyChanged += value;
            remove => Provider<INetworkEvents_Event>().NetworkPropertyChanged -= value;
        }

        event INetworkConnectionEvents_NetworkConnectionConnectivityChangedEventHandler INetworkConnectionEvents_Event.NetworkConnectionConnectivityChanged
        {
            add => Provider<INetworkConnectionEvents_Event>().NetworkConnectionConnectivityChanged += value;
            remove => Provider<INetworkConnectionEvents_Event>().NetworkConnectionConnectivityChanged -= value;
        }

        event INetworkConnectionEvents_NetworkConnectionPropertyChangedEventHandler INetworkConnectionEvents_Event.NetworkConnectionPropertyChanged
        {
            add => Provider<INetworkConnectionEvents_Event>().NetworkConnectionPropertyChanged += value;
            remove => Provider<INetworkConnectionEvents_Event>().NetworkConnectionPropertyChanged -= value;
        }

        event INetworkCostManagerEvents_CostChangedEventHandler INetworkCostManagerEvents_Event.CostChanged
        {
            add => Provider<INetworkCostManagerEvents_Event>().CostChanged += value;
            remove => Provider<INetworkCostManagerEvents_Event>().CostChanged -= value;
        }

        event INetworkCostManagerEvents_DataPlanStatusChangedEventHandler INetworkCostManagerEvents_Event.DataPlanStatusChanged
        {
            add => Provider<INetworkCostManagerEvents_Event>().DataPlanStatusChanged += value;
            remove => Provider<INetworkCostManagerEvents_Event>().DataPlanStatusChanged -= value;
        }

        void INetworkConnectionCostEvents_Event.add_ConnectionCostChanged(INetworkConnectionCostEvents_ConnectionCostChangedEventHandler handler) => Provider<INetworkConnectionCostEvents_Event>().add_ConnectionCostChanged(handler);

        void INetworkConnectionCostEvents_Event.remove_ConnectionCostChanged(INetworkConnectionCostEvents_ConnectionCostChangedEventHandler handler) => Provider<INetworkConnectionCostEvents_Event>().remove_ConnectionCostChanged(handler);

        void INetworkConnectionCostEvents_Event.add_ConnectionDataPlanStatusChanged(INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler handler) => Provider<INetworkConnectionCostEvents_Event>().add_ConnectionDataPlanStatusChanged(handler);

        void INetworkConnectionCostEvents_Event.remove_ConnectionDataPlanStatusChanged(INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler handler) => Provider<INetworkConnectionCostEvents_Event>().remove_ConnectionDataPlanStatusChanged(handler);
    }
}
