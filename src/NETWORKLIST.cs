/*
 * Turns COM connection-point callbacks into .NET events. Each event provider wraps an
 * IConnectionPointContainer. The first handler added looks up the connection point for the
 * provider's event interface. Every add then creates a new sink helper, advises it, and stores its
 * cookie and delegate in one list shared by all of that provider's events. When COM calls a sink
 * method, the sink passes the arguments to its stored delegate if one is set. Removing a handler
 * unadvises the first sink holding an equal delegate; when the list's last sink goes, the
 * connection point is released and the list dropped, so the next add starts over.
 */
using System;
using System.Runtime.InteropServices;

namespace NETWORKLIST
{
	/// <summary>
	/// ClassInterfaceType.None exposes no generated class interface, so COM reaches this sink only
	/// through the event interface it implements; FHidden keeps the type out of type-library
	/// browsers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class INetworkListManagerEvents_SinkHelper : INetworkListManagerEvents
	{
		/// <summary>
		/// Handler that ConnectivityChanged forwards to; it stays null from the sink's construction
		/// until the provider's add accessor assigns it after Advise.
		/// </summary>
		public INetworkListManagerEvents_ConnectivityChangedEventHandler m_ConnectivityChangedDelegate;

		/// <summary>
		/// Cookie returned by IConnectionPoint.Advise for this sink; the provider hands it back to
		/// Unadvise, so it must not change once set.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Called by COM through the connection point; a notification that arrives while the
		/// delegate is still null is dropped instead of throwing.
		/// </summary>
		public void ConnectivityChanged(NLM_CONNECTIVITY newConnectivity)
		{
			if (m_ConnectivityChangedDelegate != null)
			{
				m_ConnectivityChangedDelegate(newConnectivity);
			}
		}

		/// <summary>
		/// Internal, so only providers in this assembly create sinks; they fill in the cookie and
		/// delegate themselves.
		/// </summary>
		internal INetworkListManagerEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_ConnectivityChangedDelegate = null;
		}
	}
	internal sealed partial class INetworkListManagerEvents_EventProvider : INetworkListManagerEvents_Event, IDisposable
	{
		/// <summary>
		/// Source object given to the constructor and kept for the provider's lifetime, so Init can
		/// look the connection point up again after a full release.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// One entry per successful add, in add order, shared by every event the provider exposes;
		/// null before the first add and again after the last sink is removed.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null means nothing is subscribed: add calls Init when it sees null, and remove sets it
		/// back to null after releasing the COM object.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Runs from the first add, and again after a full release, rather than from the
		/// constructor, so creating a provider makes no COM call.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP = null;
			// Interface id of the outgoing event interface, built from a fixed 16-byte array.
			Guid guid = new Guid(new byte[] { 1, 0, 176, 220, 15, 87, 155, 74, 141, 105, 25, 159, 219, 165, 114, 59 });
			// Asks the source for the connection point of that interface; the result replaces any
			// earlier one.
			m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
			m_ConnectionPoint = ppCP;
			// A new list on every Init, so sinks from before a full release never mix with later
			// ones.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public event INetworkListManagerEvents_ConnectivityChangedEventHandler ConnectivityChanged
		{
			add
			{
				// Locking on the provider serializes add and remove, so Init, Advise and the list
				// update act as one step with respect to other threads.
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					// Each add gets its own sink and cookie, even for a delegate already added:
					// adding one handler twice gives two sinks and two callbacks per notification.
					INetworkListManagerEvents_SinkHelper iNetworkListManagerEvents_SinkHelper = new INetworkListManagerEvents_SinkHelper();
					int pdwCookie = 0;
					// If Advise throws, the sink has not yet been put in the list, so the list
					// stays as it was.
					m_ConnectionPoint.Advise(iNetworkListManagerEvents_SinkHelper, out pdwCookie);
					iNetworkListManagerEvents_SinkHelper.m_dwCookie = pdwCookie;
					// Set after Advise, so a callback arriving in between finds a null delegate
					// and is ignored by the sink's null check.
					iNetworkListManagerEvents_SinkHelper.m_ConnectivityChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkListManagerEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					// Nothing has been added yet, or the last sink was already removed; removing
					// then does nothing.
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					// Read before the loop: it counts sinks for all of this provider's events, and
					// the release check below relies on this value from before RemoveAt.
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkListManagerEvents_SinkHelper iNetworkListManagerEvents_SinkHelper = (INetworkListManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Delegate.Equals matches the same target and method, so only a handler
						// equal to the one passed to add is found; the first match in add order is
						// removed, one per call, and sinks whose field here is null are skipped.
						if (iNetworkListManagerEvents_SinkHelper.m_ConnectivityChangedDelegate != null && iNetworkListManagerEvents_SinkHelper.m_ConnectivityChangedDelegate.Equals(value))
						{
							// Dropped from the list before Unadvise, so the local record is gone
							// even if Unadvise throws.
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkListManagerEvents_SinkHelper.m_dwCookie);
							// count is the size before RemoveAt, so count <= 1 means the list is
							// now empty: with one sink count is 1 and the connection point is
							// released; with two it is 2 and stays.
							if (count <= 1)
							{
								// Decrements the runtime wrapper's reference count on the
								// connection point instead of waiting for garbage collection.
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								// With both fields null, the next add runs Init and starts a new
								// list.
								m_aEventSinkHelpers = null;
							}
							// Stops after one match; the bound was read before RemoveAt, so going
							// on would walk over shifted indexes.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// pCPC must implement IConnectionPointContainer; otherwise the cast throws
		/// InvalidCastException here, at construction, not at the first add.
		/// </summary>
		public INetworkListManagerEvents_EventProvider(object pCPC)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pCPC;
		}

		/// <summary>
		/// Runs the type's Finalize cleanup at once, then tells the GC not to run it again from the
		/// finalizer.
		/// </summary>
		public void Dispose()
		{
			Finalize();
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Same shape as the connectivity sink, but one instance can carry a delegate for either of two
	/// callbacks; the provider sets only the one for the event being added.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class INetworkCostManagerEvents_SinkHelper : INetworkCostManagerEvents
	{
		public INetworkCostManagerEvents_CostChangedEventHandler m_CostChangedDelegate;

		public INetworkCostManagerEvents_DataPlanStatusChangedEventHandler m_DataPlanStatusChangedDelegate;

		public int m_dwCookie;

		/// <summary>
		/// destAddr arrives by ref and goes straight on to the handler by ref.
		/// </summary>
		public void CostChanged([In] uint newCost, [In][MarshalAs(UnmanagedType.Struct)] ref NLM_SOCKADDR destAddr)
		{
			if (m_CostChangedDelegate != null)
			{
				m_CostChangedDelegate(newCost, ref destAddr);
			}
		}

		/// <summary>
		/// Forwards only the address; the handler receives no cost value here.
		/// </summary>
		public void DataPlanStatusChanged([In][MarshalAs(UnmanagedType.Struct)] ref NLM_SOCKADDR destAddr)
		{
			if (m_DataPlanStatusChangedDelegate != null)
			{
				m_DataPlanStatusChangedDelegate(ref destAddr);
			}
		}

		internal INetworkCostManagerEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_CostChangedDelegate = null;
			m_DataPlanStatusChangedDelegate = null;
		}
	}
	internal sealed partial class INetworkCostManagerEvents_EventProvider : INetworkCostManagerEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Holds sinks for both CostChanged and DataPlanStatusChanged; each sink has exactly one of
		/// its two delegate fields set, according to the event that added it.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP = null;
			// Interface id for this provider's event interface, passed to FindConnectionPoint
			// below.
			Guid guid = new Guid(new byte[] { 9, 0, 176, 220, 15, 87, 155, 74, 141, 105, 25, 159, 219, 165, 114, 59 });
			m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
			m_ConnectionPoint = ppCP;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Either event's add may be the first and run Init; both then share the one connection
		/// point and list.
		/// </summary>
		public event INetworkCostManagerEvents_CostChangedEventHandler CostChanged
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkCostManagerEvents_SinkHelper iNetworkCostManagerEvents_SinkHelper = new INetworkCostManagerEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkCostManagerEvents_SinkHelper, out pdwCookie);
					iNetworkCostManagerEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkCostManagerEvents_SinkHelper.m_CostChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkCostManagerEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkCostManagerEvents_SinkHelper iNetworkCostManagerEvents_SinkHelper = (INetworkCostManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Sinks added through DataPlanStatusChanged have a null field here and are
						// skipped, so this only unsubscribes CostChanged handlers.
						if (iNetworkCostManagerEvents_SinkHelper.m_CostChangedDelegate != null && iNetworkCostManagerEvents_SinkHelper.m_CostChangedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkCostManagerEvents_SinkHelper.m_dwCookie);
							// count covers sinks of both events: with one CostChanged and one
							// DataPlanStatusChanged sink, removing the CostChanged handler sees
							// count 2 and keeps the connection point; removing the other
							// afterwards sees 1 and releases it.
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		public event INetworkCostManagerEvents_DataPlanStatusChangedEventHandler DataPlanStatusChanged
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkCostManagerEvents_SinkHelper iNetworkCostManagerEvents_SinkHelper = new INetworkCostManagerEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkCostManagerEvents_SinkHelper, out pdwCookie);
					iNetworkCostManagerEvents_SinkHelper.m_dwCookie = pdwCookie;
					// Only this field is set, so this sink reacts to DataPlanStatusChanged
					// callbacks and ignores CostChanged ones through the null check.
					iNetworkCostManagerEvents_SinkHelper.m_DataPlanStatusChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkCostManagerEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkCostManagerEvents_SinkHelper iNetworkCostManagerEvents_SinkHelper = (INetworkCostManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Sinks added through CostChanged have a null field here and are skipped,
						// so this removes only DataPlanStatusChanged subscribers.
						if (iNetworkCostManagerEvents_SinkHelper.m_DataPlanStatusChangedDelegate != null && iNetworkCostManagerEvents_SinkHelper.m_DataPlanStatusChangedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkCostManagerEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		public INetworkCostManagerEvents_EventProvider(object pCPC)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pCPC;
		}

		public void Dispose()
		{
			Finalize();
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Sink for four callbacks; each instance normally carries one delegate, set by whichever of
	/// the provider's four add accessors created it.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class INetworkEvents_SinkHelper : INetworkEvents
	{
		public INetworkEvents_NetworkAddedEventHandler m_NetworkAddedDelegate;

		public INetworkEvents_NetworkDeletedEventHandler m_NetworkDeletedDelegate;

		public INetworkEvents_NetworkConnectivityChangedEventHandler m_NetworkConnectivityChangedDelegate;

		public INetworkEvents_NetworkPropertyChangedEventHandler m_NetworkPropertyChangedDelegate;

		/// <summary>
		/// Cookie from Advise, handed back to Unadvise when the matching handler is removed.
		/// </summary>
		public int m_dwCookie;

		public void NetworkAdded([In] Guid networkId)
		{
			if (m_NetworkAddedDelegate != null)
			{
				m_NetworkAddedDelegate(networkId);
			}
		}

		public void NetworkDeleted([In] Guid networkId)
		{
			if (m_NetworkDeletedDelegate != null)
			{
				m_NetworkDeletedDelegate(networkId);
			}
		}

		/// <summary>
		/// Passes both the network id and the new connectivity value on unchanged.
		/// </summary>
		public void NetworkConnectivityChanged([In] Guid networkId, [In] NLM_CONNECTIVITY newConnectivity)
		{
			if (m_NetworkConnectivityChangedDelegate != null)
			{
				m_NetworkConnectivityChangedDelegate(networkId, newConnectivity);
			}
		}

		public void NetworkPropertyChanged([In] Guid networkId, [In] NLM_NETWORK_PROPERTY_CHANGE flags)
		{
			if (m_NetworkPropertyChangedDelegate != null)
			{
				m_NetworkPropertyChangedDelegate(networkId, flags);
			}
		}

		internal INetworkEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_NetworkAddedDelegate = null;
			m_NetworkDeletedDelegate = null;
			m_NetworkConnectivityChangedDelegate = null;
			m_NetworkPropertyChangedDelegate = null;
		}
	}
	internal sealed partial class INetworkEvents_EventProvider : INetworkEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Shared by all four events, so the connection point stays alive until the last sink of
		/// any of the four is removed.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP = null;
			// Interface id looked up on the container in the next call.
			Guid guid = new Guid(new byte[] { 4, 0, 176, 220, 15, 87, 155, 74, 141, 105, 25, 159, 219, 165, 114, 59 });
			m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
			m_ConnectionPoint = ppCP;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public event INetworkEvents_NetworkAddedEventHandler NetworkAdded
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					// A sink per add, even if the same handler was added before; each receives
					// every callback COM sends to this connection point.
					INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = new INetworkEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkEvents_SinkHelper, out pdwCookie);
					iNetworkEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkEvents_SinkHelper.m_NetworkAddedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = (INetworkEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (iNetworkEvents_SinkHelper.m_NetworkAddedDelegate != null && iNetworkEvents_SinkHelper.m_NetworkAddedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkEvents_SinkHelper.m_dwCookie);
							// Example: after adding one NetworkAdded and one NetworkDeleted
							// handler, removing NetworkAdded sees count 2 and keeps the connection
							// point; removing NetworkDeleted next sees 1 and releases it.
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		public event INetworkEvents_NetworkDeletedEventHandler NetworkDeleted
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = new INetworkEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkEvents_SinkHelper, out pdwCookie);
					iNetworkEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkEvents_SinkHelper.m_NetworkDeletedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = (INetworkEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Matches only sinks whose NetworkDeleted field is set and equal to value;
						// sinks for the other three events are passed over.
						if (iNetworkEvents_SinkHelper.m_NetworkDeletedDelegate != null && iNetworkEvents_SinkHelper.m_NetworkDeletedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		public event INetworkEvents_NetworkConnectivityChangedEventHandler NetworkConnectivityChanged
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = new INetworkEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkEvents_SinkHelper, out pdwCookie);
					iNetworkEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkEvents_SinkHelper.m_NetworkConnectivityChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = (INetworkEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Equal delegates from separate adds live in separate sinks; one remove
						// drops only the first, leaving the rest subscribed.
						if (iNetworkEvents_SinkHelper.m_NetworkConnectivityChangedDelegate != null && iNetworkEvents_SinkHelper.m_NetworkConnectivityChangedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		public event INetworkEvents_NetworkPropertyChangedEventHandler NetworkPropertyChanged
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = new INetworkEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkEvents_SinkHelper, out pdwCookie);
					iNetworkEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkEvents_SinkHelper.m_NetworkPropertyChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkEvents_SinkHelper iNetworkEvents_SinkHelper = (INetworkEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Same matching rule as the other three remove accessors, checked against
						// the NetworkPropertyChanged field only.
						if (iNetworkEvents_SinkHelper.m_NetworkPropertyChangedDelegate != null && iNetworkEvents_SinkHelper.m_NetworkPropertyChangedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The cast checks the source type once, here; later adds rely on the stored container.
		/// </summary>
		public INetworkEvents_EventProvider(object pCPC)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pCPC;
		}

		/// <summary>
		/// Same disposal path as the other providers: Finalize's cleanup, then finalization is
		/// suppressed.
		/// </summary>
		public void Dispose()
		{
			Finalize();
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Sink for the two per-connection callbacks; COM reaches it only through its event interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class INetworkConnectionEvents_SinkHelper : INetworkConnectionEvents
	{
		public INetworkConnectionEvents_NetworkConnectionConnectivityChangedEventHandler m_NetworkConnectionConnectivityChangedDelegate;

		public INetworkConnectionEvents_NetworkConnectionPropertyChangedEventHandler m_NetworkConnectionPropertyChangedDelegate;

		public int m_dwCookie;

		/// <summary>
		/// The identifier passed along is a connection id, handed through unchanged with the new
		/// connectivity.
		/// </summary>
		public void NetworkConnectionConnectivityChanged([In] Guid connectionId, [In] NLM_CONNECTIVITY newConnectivity)
		{
			if (m_NetworkConnectionConnectivityChangedDelegate != null)
			{
				m_NetworkConnectionConnectivityChangedDelegate(connectionId, newConnectivity);
			}
		}

		/// <summary>
		/// flags is passed as received; this sink does not inspect it.
		/// </summary>
		public void NetworkConnectionPropertyChanged([In] Guid connectionId, [In] NLM_CONNECTION_PROPERTY_CHANGE flags)
		{
			if (m_NetworkConnectionPropertyChangedDelegate != null)
			{
				m_NetworkConnectionPropertyChangedDelegate(connectionId, flags);
			}
		}

		internal INetworkConnectionEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_NetworkConnectionConnectivityChangedDelegate = null;
			m_NetworkConnectionPropertyChangedDelegate = null;
		}
	}
	internal sealed partial class INetworkConnectionEvents_EventProvider : INetworkConnectionEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Shared by both connection events; released only when it empties.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP = null;
			// Interface id looked up on the container in the next call.
			Guid guid = new Guid(new byte[] { 7, 0, 176, 220, 15, 87, 155, 74, 141, 105, 25, 159, 219, 165, 114, 59 });
			m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
			m_ConnectionPoint = ppCP;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Same subscribe path as the other providers: lazy Init, Advise a new sink, then record
		/// cookie and delegate.
		/// </summary>
		public event INetworkConnectionEvents_NetworkConnectionConnectivityChangedEventHandler NetworkConnectionConnectivityChanged
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkConnectionEvents_SinkHelper iNetworkConnectionEvents_SinkHelper = new INetworkConnectionEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkConnectionEvents_SinkHelper, out pdwCookie);
					iNetworkConnectionEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkConnectionEvents_SinkHelper.m_NetworkConnectionConnectivityChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkConnectionEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkConnectionEvents_SinkHelper iNetworkConnectionEvents_SinkHelper = (INetworkConnectionEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Only sinks added through NetworkConnectionConnectivityChanged have this
						// field set, so property-change subscribers are never matched here.
						if (iNetworkConnectionEvents_SinkHelper.m_NetworkConnectionConnectivityChangedDelegate != null && iNetworkConnectionEvents_SinkHelper.m_NetworkConnectionConnectivityChangedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkConnectionEvents_SinkHelper.m_dwCookie);
							// count covers sinks of both connection events, so the connection
							// point is released only when this was the last sink of either kind.
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Shares the list and connection point with NetworkConnectionConnectivityChanged.
		/// </summary>
		public event INetworkConnectionEvents_NetworkConnectionPropertyChangedEventHandler NetworkConnectionPropertyChanged
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					INetworkConnectionEvents_SinkHelper iNetworkConnectionEvents_SinkHelper = new INetworkConnectionEvents_SinkHelper();
					int pdwCookie = 0;
					m_ConnectionPoint.Advise(iNetworkConnectionEvents_SinkHelper, out pdwCookie);
					iNetworkConnectionEvents_SinkHelper.m_dwCookie = pdwCookie;
					iNetworkConnectionEvents_SinkHelper.m_NetworkConnectionPropertyChangedDelegate = value;
					m_aEventSinkHelpers.Add(iNetworkConnectionEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						INetworkConnectionEvents_SinkHelper iNetworkConnectionEvents_SinkHelper = (INetworkConnectionEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Matches on the property-change field only; sinks added for connectivity
						// have it null and are skipped.
						if (iNetworkConnectionEvents_SinkHelper.m_NetworkConnectionPropertyChangedDelegate != null && iNetworkConnectionEvents_SinkHelper.m_NetworkConnectionPropertyChangedDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(iNetworkConnectionEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the source for the lazy Init; no COM call is made until the first add.
		/// </summary>
		public INetworkConnectionEvents_EventProvider(object pCPC)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pCPC;
		}

		/// <summary>
		/// Cleanup runs through Finalize, and SuppressFinalize keeps the GC from running it a
		/// second time.
		/// </summary>
		public void Dispose()
		{
			Finalize();
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Sink for per-connection cost callbacks; each instance forwards to whichever of its two
	/// delegates is set.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class INetworkConnectionCostEvents_SinkHelper : INetworkConnectionCostEvents
	{
		/// <summary>
		/// Receives the connection id and the new cost value.
		/// </summary>
		public INetworkConnectionCostEvents_ConnectionCostChangedEventHandler m_ConnectionCostChangedDelegate;

		public INetworkConnectionCostEvents_ConnectionDataPlanStatusChangedEventHandler m_ConnectionDataPlanStatusChangedDelegate;

		/// <summary>
		/// Cookie from Advise, kept for the matching Unadvise.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// newCost goes to the handler as received; this sink does not interpret it.
		/// </summary>
		public void ConnectionCostChanged([In] Guid connectionId, [In] uint newCost)
		{
			if (m_ConnectionCostChangedDelegate != null)
			{
				m_ConnectionCostChangedDelegate(connectionId, newCost);
			}
		}

		/// <summary>
		/// Only the connection id is forwarded; the handler gets no cost value.
		/// </summary>
		public void ConnectionDataPlanStatusChanged([In] Guid connectionId)
		{
			if (m_ConnectionDataPlanStatusChangedDelegate != null)
			{
				m_ConnectionDataPlanStatusChangedDelegate(connectionId);
			}
		}

		/// <summary>
		/// Starts with no cookie and no delegates; until a delegate is assigned, both callbacks are
		/// ignored.
		/// </summary>
		internal INetworkConnectionCostEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_ConnectionCostChangedDelegate = null;
			m_ConnectionDataPlanStatusChangedDelegate = null;
		}
	}
}
