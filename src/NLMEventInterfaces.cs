/*
 * The .NET event interfaces over the COM event interfaces. A program casts the service object to
 * one of them, and the runtime builds the provider that ComEventInterface names over that object,
 * so that adding and removing handlers becomes Advise and Unadvise on its connection point.
 */
namespace NETWORKLIST
{
    using System;
    using System.Runtime.InteropServices;

    [ComEventInterface(typeof(INetworkListManagerEvents), typeof(INetworkListManagerEvents_EventProvider)), ComVisible(false)]
    public interface INetworkListManagerEvents_Event
    {
        event INetworkListManagerEvents_ConnectivityChangedEventHandler ConnectivityChanged;
    }

    [ComEventInterface(typeof(INetworkEvents), typeof(INetworkEvents_EventProvider)), ComVisible(false)]
    public interface INetworkEvents_Event
    {
        event INetworkEvents_NetworkAddedEventHandler NetworkAdded;
        event INetworkEvents_NetworkDeletedEventHandler NetworkDeleted;
        event INetworkEvents_NetworkConnectivityChangedEventHandler NetworkConnectivityChanged;
        event INetworkEvents_NetworkPropertyChangedEventHandler NetworkPropertyChanged;
    }

    [ComEventInterface(typeof(INetworkConnectionEvents), typeof(INetworkConnectionEvents_EventProvider)), ComVisible(false)]
    public interface INetworkConnectionEvents_Event
    {
        event INetworkConnectionEvents_NetworkConnectionConnectivityChangedEventHandler NetworkConnectionConnectivityChanged;
        event INetworkConnectionEvents_NetworkConnectionPropertyChangedEventHandler NetworkConnectionPropertyChanged;
    }

    [ComEventInterface(typeof(INetworkCostManagerEvents), typeof(INetworkCostManagerEvents_EventProvider)), ComVisible(false)]
    public interface INetworkCostManagerEvents_Event
    {
        event INetworkCostManagerEvents_CostChangedEventHandler CostChanged;
        event INetworkCostManagerEvents_DataPlanStatusChangedEventHandler DataPlanStatusChanged;
    }

    /// <summary>
    /// Its provider writes the accessors as plain methods, so they are called by name.
    /// </summary>
    [ComEventInterface(typeof(INetworkConnectionCostEvents), typeof(INetworkConnectionCostEvents_EventProvider)), ComVisible(false)]
    public interface INetworkConnectionCostEvents_Event
    {
        void add_ConnectionCostChanged(INetworkConnectionCostEvents_ConnectionCostChangedEventHandler handler);
        void remove_ConnectionCostChanged(INetworkConnectionCostEvents_ConnectionCostChangedEventHandler handler);
        void add_ConnectionDataPlanStatusChanged(INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler handler);
        void remove_ConnectionDataPlanStatusChanged(INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler handler);
    }
}
