/*
 * A stand-in for the objects that the Network List Manager service of Windows hands out: networks,
 * connections and their enumerators. It is no part of the NETWORKLIST library. Each network here
 * has the one connection of its adapter, so its connectivity, the OR of its connections', is that
 * connection's.
 */
namespace NlmStandIn
{
    using System;
    using System.Collections;
    using NETWORKLIST;

    internal sealed class StandInNetwork : INetwork
    {
        private readonly NetworkListService service;
        /// <summary>
        /// Stamped when this object is made, so each run and each re-added adapter gets a new
        /// creation time, unlike Windows, which keeps a network's creation time across restarts.
        /// </summary>
        private readonly long created = DateTime.UtcNow.ToFileTimeUtc();
        private string name;
        private string description;
        /// <summary>
        /// Every network starts as Public here, whereas Windows gives a network the category saved
        /// or chosen for it.
        /// </summary>
        private NLM_NETWORK_CATEGORY category = NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PUBLIC;
        internal readonly Guid Id;
        internal readonly StandInConnection Connection;

        /// <summary>
        /// When the network last became connected, as a FILETIME; 0 while it never was.
        /// </summary>
        internal long Connected;

        internal StandInNetwork(NetworkListService service, StandInConnection connection, string name, string description)
        {
            this.service = service;
            Connection = connection;
            Id = NetworkListService.NameGuid("network " + connection.AdapterId);
            this.name = name;
            this.description = description;
        }

        public string GetName() => name;

        public void SetName(string szNetworkNewName)
        {
            name = szNetworkNewName;
            Changed(NLM_NETWORK_PROPERTY_CHANGE.NLM_NETWORK_PROPERTY_CHANGE_NAME);
        }

        public string GetDescription() => description;

        public void SetDescription(string szDescription)
        {
            description = szDescription;
            Changed(NLM_NETWORK_PROPERTY_CHANGE.NLM_NETWORK_PROPERTY_CHANGE_DESCRIPTION);
        }

        public Guid GetNetworkId() => Id;

        public NLM_DOMAIN_TYPE GetDomainType() => Connection.DomainType;

        public IEnumNetworkConnections GetNetworkConnections() => new ConnectionEnumerator(new INetworkConnection[] { Connection });

        public void GetTimeCreatedAndConnected(out uint pdwLowDateTimeCreated, out uint pdwHighDateTimeCreated, out uint pdwLowDateTimeConnected, out uint pdwHighDateTimeConnected)
        {
            pdwLowDateTimeCreated = (uint)created;
            pdwHighDateTimeCreated = (uint)(created >> 32);
            pdwLowDateTimeConnected = (uint)Connected;
            pdwHighDateTimeConnected = (uint)(Connected >> 32);
        }

        public bool IsConnectedToInternet => NetworkListService.IsConnectedToInternet(GetConnectivity());

        public bool IsConnected => NetworkListService.IsConnected(GetConnectivity());

        public NLM_CONNECTIVITY GetConnectivity() => Connection.GetConnectivity();

        public NLM_NETWORK_CATEGORY GetCategory() => category;

        public void SetCategory(NLM_NETWORK_CATEGORY NewCategory)
        {
            category = NewCategory;
            Changed(NLM_NETWORK_PROPERTY_CHANGE.NLM_NETWORK_PROPERTY_CHANGE_CATEGORY_VALUE);
        }

        private void Changed(NLM_NETWORK_PROPERTY_CHANGE property) => service.Fire<INetworkEvents>(sink => sink.NetworkPropertyChanged(Id, property));
    }

    internal sealed class StandInConnection : INetworkConnection, INetworkConnectionCost
    {
        private readonly NetworkListService service;
        private NLM_CONNECTIVITY connectivity;
        internal readonly Guid Id;
        internal readonly Guid AdapterId;
        internal readonly StandInNetwork Network;
        internal NLM_DOMAIN_TYPE DomainType;

        internal StandInConnection(NetworkListService service, Guid adapterId, string name, string description, NLM_CONNECTIVITY connectivity, NLM_DOMAIN_TYPE domainType)
        {
            this.service = service;
            AdapterId = adapterId;
            Id = NetworkListService.NameGuid("connection " + adapterId);
            Network = new StandInNetwork(service, this, name, description);
            SetConnectivity(connectivity);
            DomainType = domainType;
        }

        /// <summary>
        /// Stamps the network's connected time when the connection goes from disconnected to
        /// connected.
        /// </summary>
        internal void SetConnectivity(NLM_CONNECTIVITY value)
        {
            if (!IsConnected && NetworkListService.IsConnected(value))
            {
                Network.Connected = DateTime.UtcNow.ToFileTimeUtc();
            }
            connectivity = value;
        }

        public INetwork GetNetwork() => Network;

        public bool IsConnectedToInternet => NetworkListService.IsConnectedToInternet(connectivity);

        public bool IsConnected => NetworkListService.IsConnected(connectivity);

        public NLM_CONNECTIVITY GetConnectivity() => connectivity;

        public Guid GetConnectionId() => Id;

        public Guid GetAdapterId() => AdapterId;

        public NLM_DOMAIN_TYPE GetDomainType() => DomainType;

        public void GetCost(out uint pCost) => pCost = service.Cost;

        public void GetDataPlanStatus(out NLM_DATAPLAN_STATUS pDataPlanStatus) => pDataPlanStatus = service.DataPlan(AdapterId);
    }

    /// <summary>
    /// A COM enumeration over a fixed list: Next hands out one item at a time, and foreach walks
    /// the whole list from its start.
    /// </summary>
    internal abstract class StandInEnumerator<T> where T : class
    {
        protected readonly T[] items;
        protected int position;

        protected StandInEnumerator(T[] items, int position)
        {
            this.items = items;
            this.position = position;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();

        public void Next(uint celt, out T rgelt, ref uint pceltFetched)
        {
            pceltFetched = celt > 0 && position < items.Length ? 1u : 0u;
            rgelt = pceltFetched == 1 ? items[position++] : null!;
        }

        public void Skip(uint celt) => position = (int)Math.Min(items.Length, position + (long)celt);

        public void Reset() => position = 0;
    }

    internal sealed class NetworkEnumerator : StandInEnumerator<INetwork>, IEnumNetworks
    {
        internal NetworkEnumerator(INetwork[] items, int position = 0) : base(items, position)
        {
        }

        public IEnumNetworks Clone() => new NetworkEnumerator(items, position);
    }

    internal sealed class ConnectionEnumerator : StandInEnumerator<INetworkConnection>, IEnumNetworkConnections
    {
        internal ConnectionEnumerator(INetworkConnection[] items, int position = 0) : base(items, position)
        {
        }

        public IEnumNetworkConnections Clone() => new ConnectionEnumerator(items, position);
    }
}
