/*
 * Declares the COM enumerator over networks. A caller can walk it with foreach, or step through it
 * with Next, Skip, Reset and Clone as on a standard COM enumeration.
 */
namespace NETWORKLIST
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("DCB00003-570F-4A9B-8D69-199FDBA5723B"), ComImport]
    public interface IEnumNetworks : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator slot, and the custom marshaler wraps the
        /// returned COM enumeration as an IEnumerator so foreach works.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// rgelt holds a single network, so each call asks for one with celt 1. pceltFetched comes
        /// back 0 once the enumeration is exhausted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out INetwork rgelt, [In, Out] ref uint pceltFetched);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        void Skip([In] uint celt);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworks Clone();
    }
}
