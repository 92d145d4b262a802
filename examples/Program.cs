// Lists this machine's networks and connections through the NETWORKLIST library, over the
// stand-in service of stubs/, then prints every event it is told of for the number of seconds
// given as its argument.
using System;
using System.Threading;
using NETWORKLIST;
using NlmStandIn;

// ThisMachine has already scanned the interfaces once, so the listing below sees them, and it
// keeps rescanning on address and link changes until Dispose.
NetworkListService service = NetworkListService.ThisMachine();
INetworkListManager manager = service;
Console.WriteLine($"Connectivity: {manager.GetConnectivity()}");
foreach (INetwork network in manager.GetNetworks(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_ALL))
{
    // Each time is a FILETIME split into 32-bit halves; a network that never connected gives 0 for
    // both, which Time prints as 1601-01-01 00:00:00Z.
    network.GetTimeCreatedAndConnected(out uint createdLow, out uint createdHigh, out uint connectedLow, out uint connectedHigh);
    Console.WriteLine($"Network {network.GetName()} {network.GetNetworkId()}: {network.GetCategory()}, {network.GetDomainType()}, {network.GetConnectivity()}, "
        + $"connected {network.IsConnected}, Internet {network.IsConnectedToInternet}, created {Time(createdHigh, createdLow)}, connected {Time(connectedHigh, connectedLow)}");
    foreach (INetworkConnection connection in network.GetNetworkConnections())
    {
        // The cast asks the connection object for its cost interface and throws
        // InvalidCastException if the object lacks it.
        var cost = (INetworkConnectionCost)connection;
        cost.GetCost(out uint costBits);
        cost.GetDataPlanStatus(out NLM_DATAPLAN_STATUS plan);
        // Values are printed in hex, so a data-plan value that is not supplied shows as FFFFFFFF.
        Console.WriteLine($"  Connection {connection.GetConnectionId()} on adapter {connection.GetAdapterId()}: {connection.GetConnectivity()}, cost 0x{costBits:X}, "
            + $"usage 0x{plan.UsageData.UsageInMegabytes:X} MB of 0x{plan.DataLimitInMegabytes:X} MB");
    }
}

((INetworkListManagerEvents_Event)service).ConnectivityChanged += connectivity => Console.WriteLine($"ConnectivityChanged {connectivity}");
// Handlers are attached only after the listing, so changes made while it ran are not printed.
var networkEvents = (INetworkEvents_Event)service;
networkEvents.NetworkAdded += id => Console.WriteLine($"NetworkAdded {id}");
networkEvents.NetworkDeleted += id => Console.WriteLine($"NetworkDeleted {id}");
networkEvents.NetworkConnectivityChanged += (id, connectivity) => Console.WriteLine($"NetworkConnectivityChanged {id} {connectivity}");
networkEvents.NetworkPropertyChanged += (id, flags) => Console.WriteLine($"NetworkPropertyChanged {id} {flags}");
var connectionEvents = (INetworkConnectionEvents_Event)service;
connectionEvents.NetworkConnectionConnectivityChanged += (id, connectivity) => Console.WriteLine($"NetworkConnectionConnectivityChanged {id} {connectivity}");
connectionEvents.NetworkConnectionPropertyChanged += (id, flags) => Console.WriteLine($"NetworkConnectionPropertyChanged {id} {flags}");
var costEvents = (INetworkCostManagerEvents_Event)service;
// Only the first 8 of the address's 128 bytes are printed.
costEvents.CostChanged += (uint newCost, ref NLM_SOCKADDR destination) => Console.WriteLine($"CostChanged 0x{newCost:X} {Convert.ToHexString(destination.data, 0, 8)}");
costEvents.DataPlanStatusChanged += (ref NLM_SOCKADDR destination) => Console.WriteLine($"DataPlanStatusChanged {Convert.ToHexString(destination.data, 0, 8)}");
var connectionCostEvents = (INetworkConnectionCostEvents_Event)service;
connectionCostEvents.add_ConnectionCostChanged((id, newCost) => Console.WriteLine($"ConnectionCostChanged {id} 0x{newCost:X}"));
connectionCostEvents.add_ConnectionDataPlanStatusChanged(id => Console.WriteLine($"ConnectionDataPlanStatusChanged {id}"));

// With no argument the wait is zero seconds, so the service is disposed right after subscribing;
// an argument that is not an integer makes int.Parse throw FormatException.
Thread.Sleep(TimeSpan.FromSeconds(args.Length > 0 ? int.Parse(args[0]) : 0));
service.Dispose();

// Joins the halves into one 64-bit count of 100-nanosecond ticks since 1601; for example high 1
// and low 0 give 4294967296 ticks, about 429.5 seconds, printed as 1601-01-01 00:07:09Z.
static string Time(uint high, uint low) => DateTime.FromFileTimeUtc(((long)high << 32) | low).ToString("u");
