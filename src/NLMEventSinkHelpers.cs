/*
 * Bridges .NET event handlers to the COM connection-point protocol for connection-cost
 * notifications. The provider wraps the service object's connection point container. Adding a
 * handler finds the connection point on first use, creates a sink helper holding the delegate,
 * registers it with Advise and keeps it with its cookie in a list. Removing a handler finds the
 * matching helper and calls Unadvise with its cookie; once the list empties, it releases the
 * connection point so the next add starts over. All of this shared state changes under a lock on
 * the provider.
 */
namespace NETWORKLIST
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// The handler types mirror the event-interface methods one to one. newCost is a raw uint to
    /// test against NLM_CONNECTION_COST bits; for example, newCost &amp; 0x40000 is nonzero when
    /// roaming.
    /// </summary>
    [ComVisible(false)]
    public delegate void INetworkConnectionCostEvents_ConnectionCostChangedEventHandler([In] Guid connectionId, [In] uint newCost);

    [ComVisible(false)]
    public delegate void INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler([In] Guid connectionId);

    [ComVisible(false)]
    public delegate void INetworkConnectionEvents_NetworkConnectionConnectivityChangedEventHandler([In] Guid connectionId, [In] NLM_CONNECTIVITY newConnectivity);

    [ComVisible(false)]
    public delegate void INetworkConnectionEvents_NetworkConnectionPropertyChangedEventHandler([In] Guid connectionId, [In] NLM_CONNECTION_PROPERTY_CHANGE Flags);

    [ComVisible(false)]
    public delegate void INetworkCostManagerEvents_CostChangedEventHandler([In] uint newCost, [In] ref NLM_SOCKADDR pDestAddr);

    [ComVisible(false)]
    public delegate void INetworkCostManagerEvents_DataPlanStatusChangedEventHandler([In] ref NLM_SOCKADDR pDestAddr);

    [ComVisible(false)]
    public delegate void INetworkEvents_NetworkAddedEventHandler([In] Guid networkId);

    [ComVisible(false)]
    public delegate void INetworkEvents_NetworkConnectivityChangedEventHandler([In] Guid networkId, [In] NLM_CONNECTIVITY newConnectivity);

    [ComVisible(false)]
    public delegate void INetworkEvents_NetworkDeletedEventHandler([In] Guid networkId);

    [ComVisible(false)]
    public delegate void INetworkEvents_NetworkPropertyChangedEventHandler([In] Guid networkId, [In] NLM_NETWORK_PROPERTY_CHANGE Flags);

    [ComVisible(false)]
    public delegate void INetworkListManagerEvents_ConnectivityChangedEventHandler([In] NLM_CONNECTIVITY newConnectivity);

    internal sealed partial class INetworkConnectionCostEvents_EventProvider : INetworkConnectionCostEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one helper per added handler, each with its own Advise cookie. It is null before
        /// the first add and after the last remove, just like m_ConnectionPoint.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point by the same GUID declared on INetworkConnectionCostEvents
        /// and starts an empty helper list. If the lookup throws, m_ConnectionPoint stays null and
        /// the next add tries again.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint;
            Guid guid = new Guid("DCB0000B-570F-4A9B-8D69-199FDBA5723B");
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out connectionPoint);
            this.m_ConnectionPoint = connectionPoint;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Each call registers a new sink, even for a delegate already added. Adding the same
        /// handler twice therefore needs two removes.
        /// </summary>
        public void add_ConnectionCostChanged(INetworkConnectionCostEvents_ConnectionCostChangedEventHandler handler)
        {
            // lock (this) serializes adds and removes, so the list, the connection point and the
            // cookies change together.
            lock (this)
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                INetworkConnectionCostEvents_SinkHelper helper = new INetworkConnectionCostEvents_SinkHelper();
                // Advise hands back the cookie that Unadvise later needs. If Advise throws,
                // nothing is added to the list.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ConnectionCostChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Follows the same steps as add_ConnectionCostChanged, but the helper carries only the
        /// data-plan delegate, so each helper serves one event while both events share the list and
        /// the connection point.
        /// </summary>
        public void add_ConnectionDataPlanStatusChanged(INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler handler)
        {
            lock (this)
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                INetworkConnectionCostEvents_SinkHelper helper = new INetworkConnectionCostEvents_SinkHelper();
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ConnectionDataPlanStatusChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// The cast queries the COM object for IConnectionPointContainer and throws
        /// InvalidCastException if it is missing. No connection point is looked up until the first
        /// add.
        /// </summary>
        public INetworkConnectionCostEvents_EventProvider(object RCWForINetworkConnectionCostEvents)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) RCWForINetworkConnectionCostEvents;
        }

        /// <summary>
        /// Runs the cleanup directly, and SuppressFinalize then keeps the garbage collector from
        /// finalizing this object again.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes only the first helper whose cost delegate equals handler. A handler never added,
        /// or a call made after everything was removed, changes nothing.
        /// </summary>
        public void remove_ConnectionCostChanged(INetworkConnectionCostEvents_ConnectionCostChangedEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        INetworkConnectionCostEvents_SinkHelper helper = (INetworkConnectionCostEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Delegate equality compares target and method, so a freshly built
                        // delegate for the same method still matches.
                        if ((helper.m_ConnectionCostChangedDelegate != null) && helper.m_ConnectionCostChangedDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // count was read before RemoveAt, so count <= 1 means the list is now
                            // empty. With one helper left, it is removed, the connection point is
                            // released, and both fields go null so the next add calls Init again.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // The break is required: RemoveAt shifted the list, so continuing up
                            // to the old count would index past its end.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors remove_ConnectionCostChanged for data-plan handlers; helpers holding a cost
        /// delegate are skipped because their data-plan field is null.
        /// </summary>
        public void remove_ConnectionDataPlanStatusChanged(INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        INetworkConnectionCostEvents_SinkHelper helper = (INetworkConnectionCostEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_ConnectionDataPlanStatusChangedDelegate != null) && helper.m_ConnectionDataPlanStatusChangedDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
}
