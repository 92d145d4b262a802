// One test for each job of the library, run as a program runs it, over the stand-in service.
using System;
using System.Collections.Generic;
using System.Linq;
using NETWORKLIST;
using NlmStandIn;
using Xunit;
using static NETWORKLIST.NLM_CONNECTIVITY;

namespace NETWORKLIST.Tests;

/// <summary>
/// A stand-in with a wired adapter on the Internet and a wireless one that is disconnected.
/// </summary>
public abstract class StandInTest
{
    protected static readonly Guid Wired = new("00000000-0000-0000-0000-0000000000a1");
    protected static readonly Guid Wireless = new("00000000-0000-0000-0000-0000000000a2");
    /// <summary>
    /// IPv4 Internet plus IPv6 local network; while Wireless is disconnected, the tests expect the
    /// manager's connectivity to equal this.
    /// </summary>
    protected const NLM_CONNECTIVITY WiredConnectivity = NLM_CONNECTIVITY_IPV4_INTERNET | NLM_CONNECTIVITY_IPV6_LOCALNETWORK;
    protected const NLM_DOMAIN_TYPE NonDomain = NLM_DOMAIN_TYPE.NLM_DOMAIN_TYPE_NON_DOMAIN_NETWORK;
    /// <summary>
    /// xUnit builds the test class anew for each test, so every test starts from this two-network
    /// service.
    /// </summary>
    protected readonly NetworkListService service = new();

    protected StandInTest()
    {
        // The tests expect Wired, added first, to be listed before Wireless.
        service.Update(Wired, "Wired", "Ethernet adapter", WiredConnectivity, NonDomain);
        service.Update(Wireless, "Wireless", "Wi-Fi adapter", NLM_CONNECTIVITY_DISCONNECTED, NonDomain);
    }

    protected INetworkListManager Manager => service;

    /// <summary>
    /// Single throws if any network has other than one connection, or if not exactly one network
    /// has the adapter.
    /// </summary>
    protected INetwork Network(Guid adapter) =>
        Manager.GetNetworks(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_ALL).Cast<INetwork>().Single(network => network.GetNetworkConnections().Cast<INetworkConnection>().Single().GetAdapterId() == adapter);

    protected INetworkConnection Connection(Guid adapter) => Network(adapter).GetNetworkConnections().Cast<INetworkConnection>().Single();

    /// <summary>
    /// Only the name, cost, usage and limit are set; every other field keeps its default.
    /// </summary>
    protected static NLM_SIMULATED_PROFILE_INFO Profile(NLM_CONNECTION_COST cost, uint usage, uint limit) =>
        new() { ProfileName = "Simulated", cost = cost, UsageInMegabytes = usage, DataLimitInMegabytes = limit };

    /// <summary>
    /// An IPv4 socket address, 192.0.2.last.
    /// </summary>
    protected static NLM_SOCKADDR Destination(byte last)
    {
        // Byte 0 holds family 2, the IPv4 value, and bytes 4 to 7 hold the address, so
        // Destination(7) puts 192, 0, 2, 7 there and data[7] is 7.
        var address = new NLM_SOCKADDR { data = new byte[128] };
        address.data[0] = 2;
        new byte[] { 192, 0, 2, last }.CopyTo(address.data, 4);
        return address;
    }

    /// <summary>
    /// Removing a provider's last sink releases its connection point, which only Windows can do.
    /// </summary>
    protected static void RemoveLast(Action remove)
    {
        if (OperatingSystem.IsWindows())
        {
            remove();
        }
        else
        {
            // Assert.Throws fails the test if nothing is thrown or if another exception type is
            // thrown.
            Assert.Throws<PlatformNotSupportedException>(remove);
        }
    }
}

public class NetworkListTests : StandInTest
{
    /// <summary>
    /// Unrestricted is 0x1, the cost expected once no simulated profile is set.
    /// </summary>
    private static readonly NLM_CONNECTION_COST Unrestricted = NLM_CONNECTION_COST.NLM_CONNECTION_COST_UNRESTRICTED;

    private List<string> Names(NLM_ENUM_NETWORK flags) => Manager.GetNetworks(flags).Cast<INetwork>().Select(network => network.GetName()).ToList();

    [Fact]
    public void ListsNetworksByEachFilter()
    {
        // Wired is the only network with connectivity in the fixture, so it alone is listed as
        // connected.
        Assert.Equal(new[] { "Wired" }, Names(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_CONNECTED));
        Assert.Equal(new[] { "Wireless" }, Names(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_DISCONNECTED));
        Assert.Equal(new[] { "Wired", "Wireless" }, Names(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_ALL));
    }

    [Fact]
    public void WalksTheEnumeratorWithForeachAndNext()
    {
        IEnumNetworks networks = Manager.GetNetworks(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_ALL);
        // Counting walks the enumerator with foreach, yet Next below still starts at Wired, so the
        // test expects that walk to leave the Next position alone.
        Assert.Equal(2, networks.Cast<INetwork>().Count());
        uint fetched = 0;
        networks.Next(1, out INetwork first, ref fetched);
        Assert.Equal(("Wired", 1u), (first.GetName(), fetched));
        // The clone keeps the position after Wired; Skip(1) on the original passes Wireless, so
        // its Next returns null with fetched 0, while the clone's Next returns Wireless.
        IEnumNetworks clone = networks.Clone();
        networks.Skip(1);
        networks.Next(1, out INetwork none, ref fetched);
        Assert.Equal((null, 0u), (none, fetched));
        clone.Next(1, out INetwork second, ref fetched);
        Assert.Equal(("Wireless", 1u), (second.GetName(), fetched));
        networks.Reset();
        networks.Next(1, out INetwork again, ref fetched);
        // After Reset, Next returns the same object as the first fetch, not a new one.
        Assert.Same(first, again);
    }

    [Fact]
    public void FindsANetworkAndAConnectionByIdAndMovesBetweenThem()
    {
        INetwork network = Manager.GetNetwork(Network(Wired).GetNetworkId());
        INetworkConnection connection = network.GetNetworkConnections().Cast<INetworkConnection>().Single();
        Assert.Equal(Wired, connection.GetAdapterId());
        // A lookup by connection id returns the very same connection instance.
        Assert.Same(connection, Manager.GetNetworkConnection(connection.GetConnectionId()));
        Assert.Equal(network.GetNetworkId(), connection.GetNetwork().GetNetworkId());
        // Adapter, network and connection ids are distinct, so passing one kind where another is
        // expected throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Manager.GetNetwork(Wired));
        Assert.Throws<ArgumentException>(() => Manager.GetNetworkConnection(network.GetNetworkId()));
    }

    [Fact]
    public void ReadsTheManagersConnectivity()
    {
        Assert.Equal(WiredConnectivity, Manager.GetConnectivity());
        service.Update(Wireless, "Wireless", "Wi-Fi adapter", NLM_CONNECTIVITY_IPV6_INTERNET, NonDomain);
        // The manager reports Wired's flags plus Wireless's IPv6 Internet, and IPv6 Internet alone
        // makes Wireless count as connected to the Internet.
        Assert.Equal(WiredConnectivity | NLM_CONNECTIVITY_IPV6_INTERNET, Manager.GetConnectivity());
        Assert.True(Network(Wireless).IsConnectedToInternet);
    }

    [Fact]
    public void RenamesDescribesAndRecategorisesANetwork()
    {
        INetwork network = Network(Wired);
        network.SetName("Office");
        network.SetDescription("Office LAN");
        network.SetCategory(NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PRIVATE);
        // A new lookup by id sees all three changes, so the service keeps what was set through
        // another INetwork.
        INetwork found = Manager.GetNetwork(network.GetNetworkId());
        Assert.Equal(("Office", "Office LAN", NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PRIVATE), (found.GetName(), found.GetDescription(), found.GetCategory()));
    }

    [Fact]
    public void SetsAndClearsASimulatedProfile()
    {
        var costManager = (INetworkCostManager)Manager;
        NLM_SOCKADDR destination = Destination(1);
        NLM_SIMULATED_PROFILE_INFO profile = Profile(NLM_CONNECTION_COST.NLM_CONNECTION_COST_VARIABLE | NLM_CONNECTION_COST.NLM_CONNECTION_COST_ROAMING, 100, 500);
        Manager.SetSimulatedProfileInfo(ref profile);
        costManager.GetCost(out uint cost, ref destination);
        // 0x40004 is VARIABLE (0x4) combined with ROAMING (0x40000), the flags of the profile.
        Assert.Equal(0x40004u, cost);
        Manager.ClearSimulatedProfileInfo();
        costManager.GetCost(out cost, ref destination);
        // Clearing the profile brings the destination back to unrestricted, 0x1.
        Assert.Equal((uint)Unrestricted, cost);
    }

    [Fact]
    public void ReadsTheCostAndDataPlanOfADestinationAndOfAConnection()
    {
        var costManager = (INetworkCostManager)Manager;
        var connectionCost = (INetworkConnectionCost)Connection(Wired);
        NLM_SOCKADDR destination = Destination(1);
        costManager.GetDataPlanStatus(out NLM_DATAPLAN_STATUS unknown, ref destination);
        // Without a profile, usage and limit read 0xFFFFFFFF and the low word of the billing cycle
        // reads 0.
        Assert.Equal((0xFFFFFFFFu, 0xFFFFFFFFu, 0), (unknown.UsageData.UsageInMegabytes, unknown.DataLimitInMegabytes, unknown.NextBillingCycle.dwLowDateTime));
        NLM_SIMULATED_PROFILE_INFO profile = Profile(NLM_CONNECTION_COST.NLM_CONNECTION_COST_FIXED | NLM_CONNECTION_COST.NLM_CONNECTION_COST_OVERDATALIMIT, 600, 500);
        Manager.SetSimulatedProfileInfo(ref profile);
        costManager.GetDataPlanStatus(out NLM_DATAPLAN_STATUS plan, ref destination);
        // A usage of 600 over a limit of 500 comes back unchanged; inbound bandwidth, which the
        // profile does not set, reads 0xFFFFFFFF.
        Assert.Equal((600u, 500u, 0xFFFFFFFFu), (plan.UsageData.UsageInMegabytes, plan.DataLimitInMegabytes, plan.InboundBandwidthInKbps));
        connectionCost.GetCost(out uint cost);
        connectionCost.GetDataPlanStatus(out NLM_DATAPLAN_STATUS connectionPlan);
        // The connection sees the same profile: 0x10002 is FIXED (0x2) with OVERDATALIMIT
        // (0x10000), and its plan names the Wired adapter.
        Assert.Equal((0x10002u, Wired, 600u), (cost, connectionPlan.InterfaceGuid, connectionPlan.UsageData.UsageInMegabytes));
    }
}

/// <summary>
/// For each event interface: every callback arrives with its arguments, and removing one of two
/// handlers leaves only the other.
/// </summary>
public class EventInterfaceTests : StandInTest
{
    private readonly List<string> calls = new();

    [Fact]
    public void NetworkListManagerEvents()
    {
        var events = (INetworkListManagerEvents_Event)service;
        INetworkListManagerEvents_ConnectivityChangedEventHandler first = connectivity => calls.Add($"first {connectivity}");
        events.ConnectivityChanged += first;
        events.ConnectivityChanged += connectivity => calls.Add($"second {connectivity}");
        service.Update(Wireless, "Wireless", "Wi-Fi adapter", NLM_CONNECTIVITY_IPV4_SUBNET, NonDomain);
        events.ConnectivityChanged -= first;
        service.Remove(Wireless);
        NLM_CONNECTIVITY both = WiredConnectivity | NLM_CONNECTIVITY_IPV4_SUBNET;
        // Each event carries the manager's whole connectivity: Wired's flags plus IPv4 subnet
        // while Wireless has it, then Wired's alone once Wireless is removed, by which time the
        // first handler is gone.
        Assert.Equal(new[] { $"first {both}", $"second {both}", $"second {WiredConnectivity}" }, calls);
    }

    [Fact]
    public void NetworkEvents()
    {
        var events = (INetworkEvents_Event)service;
        INetworkEvents_NetworkAddedEventHandler first = id => calls.Add($"first added {id}");
        events.NetworkAdded += first;
        events.NetworkAdded += id => calls.Add($"added {id}");
        events.NetworkDeleted += id => calls.Add($"deleted {id}");
        events.NetworkConnectivityChanged += (id, connectivity) => calls.Add($"connectivity {id} {connectivity}");
        events.NetworkPropertyChanged += (id, flags) => calls.Add($"property {id} {flags}");
        Guid adapter = Guid.NewGuid();
        // Adding the tether disconnected raises NetworkAdded but no connectivity event; that comes
        // with the next update.
        service.Update(adapter, "Tether", "USB tether", NLM_CONNECTIVITY_DISCONNECTED, NonDomain);
        Guid id = Network(adapter).GetNetworkId();
        service.Update(adapter, "Tether", "USB tether", NLM_CONNECTIVITY_IPV4_LOCALNETWORK, NonDomain);
        // Each setter raises one property event, flagged with what it changed, in the order
        // called.
        Network(adapter).SetName("Phone");
        Network(adapter).SetDescription("Phone tether");
        Network(adapter).SetCategory(NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PRIVATE);
        service.Remove(adapter);
        events.NetworkAdded -= first;
        // The re-added adapter gets the same network id, and only the handler still attached runs.
        service.Update(adapter, "Tether", "USB tether", NLM_CONNECTIVITY_DISCONNECTED, NonDomain);
        Assert.Equal(new[]
        {
            $"first added {id}", $"added {id}", $"connectivity {id} {NLM_CONNECTIVITY_IPV4_LOCALNETWORK}",
            $"property {id} NLM_NETWORK_PROPERTY_CHANGE_NAME", $"property {id} NLM_NETWORK_PROPERTY_CHANGE_DESCRIPTION",
            $"property {id} NLM_NETWORK_PROPERTY_CHANGE_CATEGORY_VALUE", $"deleted {id}", $"added {id}",
        }, calls);
    }

    [Fact]
    public void NetworkConnectionEvents()
    {
        var events = (INetworkConnectionEvents_Event)service;
        INetworkConnectionEvents_NetworkConnectionConnectivityChangedEventHandler first = (id, connectivity) => calls.Add($"first {id} {connectivity}");
        events.NetworkConnectionConnectivityChanged += first;
        events.NetworkConnectionConnectivityChanged += (id, connectivity) => calls.Add($"second {id} {connectivity}");
        events.NetworkConnectionPropertyChanged += (id, flags) => calls.Add($"property {id} {flags}");
        Guid id = Connection(Wireless).GetConnectionId();
        // One update changes both connectivity and domain type: both connectivity handlers run
        // first, then one property event with the authentication flag.
        service.Update(Wireless, "Wireless", "Wi-Fi adapter", NLM_CONNECTIVITY_IPV6_SUBNET, NLM_DOMAIN_TYPE.NLM_DOMAIN_TYPE_DOMAIN_AUTHENTICATED);
        events.NetworkConnectionConnectivityChanged -= first;
        // Only connectivity changes here, so no property event follows, and only the second
        // handler is left to run.
        service.Update(Wireless, "Wireless", "Wi-Fi adapter", NLM_CONNECTIVITY_DISCONNECTED, NLM_DOMAIN_TYPE.NLM_DOMAIN_TYPE_DOMAIN_AUTHENTICATED);
        Assert.Equal(new[]
        {
            $"first {id} {NLM_CONNECTIVITY_IPV6_SUBNET}", $"second {id} {NLM_CONNECTIVITY_IPV6_SUBNET}",
            $"property {id} NLM_CONNECTION_PROPERTY_CHANGE_AUTHENTICATION", $"second {id} {NLM_CONNECTIVITY_DISCONNECTED}",
        }, calls);
    }

    [Fact]
    public void NetworkCostManagerEvents()
    {
        var events = (INetworkCostManagerEvents_Event)service;
        INetworkCostManagerEvents_CostChangedEventHandler first = (uint cost, ref NLM_SOCKADDR address) => calls.Add($"first 0x{cost:X} {address.data[7]}");
        events.CostChanged += first;
        events.CostChanged += (uint cost, ref NLM_SOCKADDR address) => calls.Add($"second 0x{cost:X} {address.data[7]}");
        events.DataPlanStatusChanged += (ref NLM_SOCKADDR address) => calls.Add($"plan {address.data[7]}");
        NLM_SOCKADDR destination = Destination(9);
        ((INetworkCostManager)service).SetDestinationAddresses(1, ref destination, false);
        NLM_SIMULATED_PROFILE_INFO profile = Profile(NLM_CONNECTION_COST.NLM_CONNECTION_COST_FIXED, 10, 20);
        Manager.SetSimulatedProfileInfo(ref profile);
        events.CostChanged -= first;
        Manager.ClearSimulatedProfileInfo();
        // The fixed profile raises cost events for an address with byte 7 of 0, then for
        // destination 9, each to both handlers in turn, and only then the data plan events; after
        // clearing, only the second handler sees 0x1.
        Assert.Equal(new[]
        {
            "first 0x2 0", "second 0x2 0", "first 0x2 9", "second 0x2 9", "plan 0", "plan 9",
            "second 0x1 0", "second 0x1 9", "plan 0", "plan 9",
        }, calls);
    }

    [Fact]
    public void NetworkConnectionCostEvents()
    {
        var events = (INetworkConnectionCostEvents_Event)service;
        INetworkConnectionCostEvents_ConnectionCostChangedEventHandler first = (id, cost) => calls.Add($"first {id} 0x{cost:X}");
        events.add_ConnectionCostChanged(first);
        events.add_ConnectionCostChanged((id, cost) => calls.Add($"second {id} 0x{cost:X}"));
        events.add_ConnectionDataPlanStatusChanged(id => calls.Add($"plan {id}"));
        // With Wireless removed, Wired holds the only connection, so each change raises one event
        // carrying its id.
        service.Remove(Wireless);
        Guid id = Connection(Wired).GetConnectionId();
        NLM_SIMULATED_PROFILE_INFO profile = Profile(NLM_CONNECTION_COST.NLM_CONNECTION_COST_VARIABLE, 10, 20);
        Manager.SetSimulatedProfileInfo(ref profile);
        events.remove_ConnectionCostChanged(first);
        Manager.ClearSimulatedProfileInfo();
        // 0x4 is VARIABLE; clearing brings unrestricted 0x1, and each profile change also raises
        // one data plan event.
        Assert.Equal(new[] { $"first {id} 0x4", $"second {id} 0x4", $"plan {id}", $"second {id} 0x1", $"plan {id}" }, calls);
    }
}
