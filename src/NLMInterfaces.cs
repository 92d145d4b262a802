/*
 * Declares the COM interfaces for single networks and connections, their enumerators and cost
 * queries, the event interfaces the service calls back on, and two property-bag interfaces. The
 * dual interfaces carry DispIds for late binding, while the IUnknown-only ones are reached through
 * the vtable alone, in declaration order. A program gets INetwork and INetworkConnection objects
 * from the manager's enumerators or lookups, and moves between them with GetNetwork and
 * GetNetworkConnections. Changes arrive through event interfaces registered by a connection-point
 * provider. No method keeps its native signature, so a failing HRESULT becomes an exception.
 */
namespace NETWORKLIST
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using stdole;

    /// <summary>
    /// Can be walked with foreach through GetEnumerator, or stepped with Next; each element is an
    /// INetworkConnection.
    /// </summary>
    [Guid("DCB00006-570F-4A9B-8D69-199FDBA5723B"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface IEnumNetworkConnections : IEnumerable
    {
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// rgelt takes one connection, so celt is 1 per call. pceltFetched is 0 when nothing is
        /// left.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out INetworkConnection rgelt, [In, Out] ref uint pceltFetched);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        void Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        void Reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworkConnections Clone();
    }

    /// <summary>
    /// IPropertyBag.RemoteRead takes one of these as pErrorLog. AddError names the failing property
    /// and passes the exception details by reference.
    /// </summary>
    [Guid("3127CA40-446E-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IErrorLog
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddError([In, MarshalAs(UnmanagedType.LPWStr)] string pszPropName, [In] ref stdole.EXCEPINFO pExcepInfo);
    }

    /// <summary>
    /// Represents one network. The same kind of object comes from the manager's lookups and from
    /// INetworkConnection.GetNetwork.
    /// </summary>
    [Guid("DCB00002-570F-4A9B-8D69-199FDBA5723B"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface INetwork
    {
        /// <summary>
        /// Strings cross as BSTRs in both directions, and the returned BSTR is converted to a .NET
        /// string by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        void SetName([In, MarshalAs(UnmanagedType.BStr)] string szNetworkNewName);
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string GetDescription();
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDescription([In, MarshalAs(UnmanagedType.BStr)] string szDescription);
        /// <summary>
        /// This id is the Guid that INetworkListManager.GetNetwork and the network event handlers
        /// take.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Guid GetNetworkId();
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        NLM_DOMAIN_TYPE GetDomainType();
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworkConnections GetNetworkConnections();
        /// <summary>
        /// Each low/high pair follows the FILETIME layout. Rebuild it as ((long)high &lt;&lt; 32) |
        /// low for DateTime.FromFileTime; for example, high 1 and low 5 give 4294967301.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetTimeCreatedAndConnected(out uint pdwLowDateTimeCreated, out uint pdwHighDateTimeCreated, out uint pdwLowDateTimeConnected, out uint pdwHighDateTimeConnected);
        /// <summary>
        /// The properties here are getter-only, and the DispId sits on both property and getter so
        /// late binding finds the same number.
        /// </summary>
        [DispId(9)]
        bool IsConnectedToInternet { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)] get; }
        [DispId(10)]
        bool IsConnected { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)] get; }
        /// <summary>
        /// Returns the detailed connectivity value, alongside the two boolean properties above.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        NLM_CONNECTIVITY GetConnectivity();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        NLM_NETWORK_CATEGORY GetCategory();
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCategory([In] NLM_NETWORK_CATEGORY NewCategory);
    }

    /// <summary>
    /// Represents one connection. GetNetwork returns its network, and GetConnectionId gives the id
    /// used by connection events and by INetworkListManager.GetNetworkConnection.
    /// </summary>
    [Guid("DCB00005-570F-4A9B-8D69-199FDBA5723B"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport]
    public interface INetworkConnection
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetwork GetNetwork();
        [DispId(2)]
        bool IsConnectedToInternet { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] get; }
        [DispId(3)]
        bool IsConnected { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        NLM_CONNECTIVITY GetConnectivity();
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Guid GetConnectionId();
        /// <summary>
        /// The adapter id is a separate Guid from the connection id; the two are not
        /// interchangeable in lookups.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        Guid GetAdapterId();
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        NLM_DOMAIN_TYPE GetDomainType();
    }

    /// <summary>
    /// IUnknown-only, so there is no late binding. A program reaches it by casting a COM object,
    /// which makes the runtime query for it and throw InvalidCastException if it is absent.
    /// </summary>
    [Guid("DCB0000A-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface INetworkConnectionCost
    {
        /// <summary>
        /// pCost holds NLM_CONNECTION_COST bits; for example, 0x10002 is a fixed cost over the data
        /// limit.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetCost(out uint pCost);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetDataPlanStatus(out NLM_DATAPLAN_STATUS pDataPlanStatus);
    }

    /// <summary>
    /// The service calls these methods on a sink the program registers.
    /// INetworkConnectionCostEvents_EventProvider.Init finds the connection point for it by this
    /// same GUID.
    /// </summary>
    [Guid("DCB0000B-570F-4A9B-8D69-199FDBA5723B"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetworkConnectionCostEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ConnectionCostChanged([In] Guid connectionId, [In] uint newCost);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ConnectionDataPlanStatusChanged([In] Guid connectionId);
    }

    /// <summary>
    /// FHidden hides it from type-library browsers. The service passes the connection id with
    /// either the new connectivity or the changed-property flags.
    /// </summary>
    [Guid("DCB00007-570F-4A9B-8D69-199FDBA5723B"), TypeLibType(TypeLibTypeFlags.FHidden), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetworkConnectionEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NetworkConnectionConnectivityChanged([In] Guid connectionId, [In] NLM_CONNECTIVITY newConnectivity);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NetworkConnectionPropertyChanged([In] Guid connectionId, [In] NLM_CONNECTION_PROPERTY_CHANGE Flags);
    }

    /// <summary>
    /// Gives cost per destination address rather than per connection, so the address passed in
    /// picks which cost comes back.
    /// </summary>
    [Guid("DCB00008-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface INetworkCostManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetCost(out uint pCost, [In] ref NLM_SOCKADDR pDestIPAddr);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetDataPlanStatus(out NLM_DATAPLAN_STATUS pDataPlanStatus, [In] ref NLM_SOCKADDR pDestIPAddr);
        /// <summary>
        /// length tells the service how many NLM_SOCKADDR entries start at pDestIPAddrList; with
        /// length 1, a single structure passed by ref fits exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDestinationAddresses([In] uint length, [In] ref NLM_SOCKADDR pDestIPAddrList, [In] bool bAppend);
    }

    /// <summary>
    /// Callback counterpart of INetworkCostManager; each call carries the destination address the
    /// change applies to.
    /// </summary>
    [Guid("DCB00009-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface INetworkCostManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CostChanged([In] uint newCost, [In] ref NLM_SOCKADDR pDestAddr);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DataPlanStatusChanged([In] ref NLM_SOCKADDR pDestAddr);
    }

    /// <summary>
    /// Callbacks for networks appearing, disappearing, or changing connectivity or properties; each
    /// passes the id that INetwork.GetNetworkId returns.
    /// </summary>
    [Guid("DCB00004-570F-4A9B-8D69-199FDBA5723B"), TypeLibType(TypeLibTypeFlags.FHidden), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetworkEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NetworkAdded([In] Guid networkId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NetworkDeleted([In] Guid networkId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NetworkConnectivityChanged([In] Guid networkId, [In] NLM_CONNECTIVITY newConnectivity);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NetworkPropertyChanged([In] Guid networkId, [In] NLM_NETWORK_PROPERTY_CHANGE Flags);
    }

    /// <summary>
    /// A single callback carrying the same kind of value that INetworkListManager.GetConnectivity
    /// returns.
    /// </summary>
    [Guid("DCB00001-570F-4A9B-8D69-199FDBA5723B"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface INetworkListManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ConnectivityChanged([In] NLM_CONNECTIVITY newConnectivity);
    }

    /// <summary>
    /// A standard property bag. RemoteRead fills pVar as a VARIANT of the type asked for in
    /// varType, and reports per-property errors to pErrorLog.
    /// </summary>
    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyBag
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoteRead([In, MarshalAs(UnmanagedType.LPWStr)] string pszPropName, [MarshalAs(UnmanagedType.Struct)] out object pVar, [In, MarshalAs(UnmanagedType.Interface)] IErrorLog pErrorLog, [In] uint varType, [MarshalAs(UnmanagedType.IUnknown), In] object pUnkObj);
        /// <summary>
        /// pVar is passed by ref as a VARIANT, so the value is wrapped in a variant for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Write([In, MarshalAs(UnmanagedType.LPWStr)] string pszPropName, [In, MarshalAs(UnmanagedType.Struct)] ref object pVar);
    }
}
