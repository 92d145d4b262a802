// The rules of the event providers and sink helpers, in both of their styles: the providers of
// src/NETWORKLIST.cs through INetworkEvents_Event and INetworkCostManagerEvents_Event, and the one of
// src/NLMEventSinkHelpers.cs through INetworkConnectionCostEvents_Event.
using System;
using System.Collections.Generic;
using NETWORKLIST;
using Xunit;
using static NETWORKLIST.NLM_CONNECTIVITY;

namespace NETWORKLIST.Tests;

public class EventBridgeTests : StandInTest
{
    /// <summary>
    /// Every callback appends a fixed word here, so the tests compare only which handlers ran and
    /// in what order; xUnit builds a new instance for each test, so the list starts empty.
    /// </summary>
    private readonly List<string> calls = new();
    private readonly Guid tether = Guid.NewGuid();

    private void Added(Guid id) => calls.Add("added");

    private void Deleted(Guid id) => calls.Add("deleted");

    private void CostChanged(Guid id, uint cost) => calls.Add("cost");

    private void DataPlanChanged(Guid id) => calls.Add("plan");

    private INetworkEvents_Event NetworkEvents => (INetworkEvents_Event)service;

    private INetworkConnectionCostEvents_Event CostEvents => (INetworkConnectionCostEvents_Event)service;

    /// <summary>
    /// Adds and removes a network, then sets and clears a profile that changes cost and data plan
    /// for the one connection left, and returns the calls.
    /// </summary>
    private string[] Fire()
    {
        // Only the first call in a test removes Wireless; the expected lists show later calls add
        // no second "deleted" for it.
        service.Remove(Wireless);
        service.Update(tether, "Tether", "USB tether", NLM_CONNECTIVITY_DISCONNECTED, NonDomain);
        service.Remove(tether);
        // After both removals, Wired holds the only connection, so each connection cost or data
        // plan handler fires once per call.
        NLM_SIMULATED_PROFILE_INFO profile = Profile(NLM_CONNECTION_COST.NLM_CONNECTION_COST_FIXED, 1, 2);
        Manager.SetSimulatedProfileInfo(ref profile);
        // The calls are copied before the profile is cleared and the list is emptied afterwards,
        // so events raised by the clearing are never returned.
        string[] fired = calls.ToArray();
        Manager.ClearSimulatedProfileInfo();
        calls.Clear();
        return fired;
    }

    [Fact]
    public void EachAddAdvisesASinkOfItsOwn()
    {
        NetworkEvents.NetworkAdded += Added;
        NetworkEvents.NetworkAdded += Added;
        CostEvents.add_ConnectionCostChanged(CostChanged);
        CostEvents.add_ConnectionCostChanged(CostChanged);
        Assert.Equal(new[] { "added", "added", "cost", "cost" }, Fire());
        NetworkEvents.NetworkAdded -= Added;
        CostEvents.remove_ConnectionCostChanged(CostChanged);
        Assert.Equal(new[] { "added", "cost" }, Fire());
        // The test expects no calls afterwards on every platform, whether or not RemoveLast saw
        // the exception.
        RemoveLast(() => NetworkEvents.NetworkAdded -= Added);
        RemoveLast(() => CostEvents.remove_ConnectionCostChanged(CostChanged));
        Assert.Empty(Fire());
    }

    [Fact]
    public void RemoveTakesOnlyTheFirstEqualDelegateOfItsOwnEvent()
    {
        // Removing a handler that was never added must not throw.
        NetworkEvents.NetworkAdded -= Added;
        CostEvents.remove_ConnectionCostChanged(CostChanged);
        NetworkEvents.NetworkDeleted += Deleted;
        NetworkEvents.NetworkAdded += Added;
        NetworkEvents.NetworkAdded += Added;
        CostEvents.add_ConnectionDataPlanStatusChanged(DataPlanChanged);
        CostEvents.add_ConnectionCostChanged(CostChanged);
        CostEvents.add_ConnectionCostChanged(CostChanged);
        // A new lambda is a different delegate from Added even with the same body, so these two
        // removals take nothing away.
        NetworkEvents.NetworkAdded -= id => calls.Add("added");
        CostEvents.remove_ConnectionCostChanged((id, cost) => calls.Add("cost"));
        Assert.Equal(new[] { "deleted", "added", "added", "deleted", "cost", "cost", "plan" }, Fire());
        // A delegate built from the same method on the same instance equals the one added, so one
        // Added and one cost handler go, while Deleted and the data plan handler stay.
        NetworkEvents.NetworkAdded -= new INetworkEvents_NetworkAddedEventHandler(Added);
        CostEvents.remove_ConnectionCostChanged(new INetworkConnectionCostEvents_ConnectionCostChangedEventHandler(CostChanged));
        Assert.Equal(new[] { "added", "deleted", "cost", "plan" }, Fire());
    }

    [Fact]
    public void TheConnectionPointStaysWhileAnySinkRemainsAndComesBackOnTheNextAdd()
    {
        NetworkEvents.NetworkAdded += Added;
        NetworkEvents.NetworkDeleted += Deleted;
        NetworkEvents.NetworkAdded -= Added;
        // There are two "deleted" calls, for Wireless and the tether, so removing Added left
        // Deleted's sink on the shared network events working.
        Assert.Equal(new[] { "deleted", "deleted" }, Fire());
        RemoveLast(() => NetworkEvents.NetworkDeleted -= Deleted);
        Assert.Empty(Fire());
        NetworkEvents.NetworkAdded += Added;
        Assert.Equal(new[] { "added" }, Fire());
    }

    [Fact]
    public void ASinkForwardsOnlyTheCallbackWhoseDelegateItHolds()
    {
        NetworkEvents.NetworkDeleted += Deleted;
        // This handler shares the connection cost events with the unsubscribed cost callback, yet
        // only "plan" arrives from them.
        CostEvents.add_ConnectionDataPlanStatusChanged(DataPlanChanged);
        var costManagerEvents = (INetworkCostManagerEvents_Event)service;
        costManagerEvents.CostChanged += (uint cost, ref NLM_SOCKADDR address) => calls.Add($"cost 0x{cost:X} {address.data[0]} {address.data[7]}");
        NLM_SOCKADDR destination = Destination(7);
        ((INetworkCostManager)service).SetDestinationAddresses(1, ref destination, true);
        // The cost manager handler fires twice for the fixed cost 0x2: once for an address whose
        // bytes 0 and 7 are 0, and once for the destination, with family 2 and last octet 7.
        Assert.Equal(new[] { "deleted", "deleted", "cost 0x2 0 0", "cost 0x2 2 7", "plan" }, Fire());
    }

    [Fact]
    public void DisposingTheServiceUnadvisesEverySinkOfEveryEvent()
    {
        ((INetworkListManagerEvents_Event)service).ConnectivityChanged += connectivity => calls.Add("connectivity");
        NetworkEvents.NetworkAdded += Added;
        NetworkEvents.NetworkDeleted += Deleted;
        NetworkEvents.NetworkConnectivityChanged += (id, connectivity) => calls.Add("network connectivity");
        ((INetworkConnectionEvents_Event)service).NetworkConnectionConnectivityChanged += (id, connectivity) => calls.Add("connection connectivity");
        ((INetworkCostManagerEvents_Event)service).DataPlanStatusChanged += (ref NLM_SOCKADDR address) => calls.Add("machine plan");
        CostEvents.add_ConnectionCostChanged(CostChanged);
        CostEvents.add_ConnectionDataPlanStatusChanged(DataPlanChanged);
        // After Dispose, neither this update nor anything Fire does reaches any handler.
        service.Dispose();
        service.Update(Wired, "Wired", "Ethernet adapter", NLM_CONNECTIVITY_DISCONNECTED, NonDomain);
        Assert.Empty(Fire());
    }
}
