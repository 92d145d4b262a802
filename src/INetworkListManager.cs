/*
 * Declares the top-level COM interface of the network list service, through which a program lists
 * networks and connections, finds one by its Guid, reads overall connectivity, and sets or clears
 * a simulated profile. Calls run through COM interop, which turns a failing HRESULT into a .NET
 * exception.
 */
namespace NETWORKLIST
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Runtime.Versioning;
    using System.Security;
    using System.Security.Permissions;

    /// <summary>
    /// Dual interface: late-bound callers use the DispId numbers, but early-bound calls use vtable
    /// slots in declaration order, so the members must keep this order.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), ComImport]
    public interface INetworkListManager
    {
        /// <summary>
        /// Flags picks which networks are listed, and the returned enumerator works with foreach.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IEnumNetworks GetNetworks([In] NLM_ENUM_NETWORK Flags);
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        INetwork GetNetwork([In] Guid gdNetworkId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3)]
        IEnumNetworkConnections GetNetworkConnections();
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetworkConnection GetNetworkConnection([In] Guid gdNetworkConnectionId);
        [DispId(5)]
        bool IsConnectedToInternet { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] get; }
        [DispId(6)]
        bool IsConnected { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        NLM_CONNECTIVITY GetConnectivity();
        /// <summary>
        /// The profile goes in by reference as input only; ClearSimulatedProfileInfo removes it
        /// again.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetSimulatedProfileInfo([In] ref NLM_SIMULATED_PROFILE_INFO pSimulatedInfo);
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearSimulatedProfileInfo();
    }
}
