/*
 * The structures that cross the COM boundary by value, laid out field by field as the service
 * passes them. In a data plan, a value that is not supplied reads 0xFFFFFFFF and a time that is
 * not supplied reads 0.
 */
namespace NETWORKLIST
{
    using System;
    using System.Runtime.InteropServices;
    using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    public struct NLM_SIMULATED_PROFILE_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
        public string ProfileName;
        public NLM_CONNECTION_COST cost;
        public uint UsageInMegabytes;
        public uint DataLimitInMegabytes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NLM_USAGE_DATA
    {
        public uint UsageInMegabytes;
        public FILETIME LastSyncTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NLM_DATAPLAN_STATUS
    {
        public Guid InterfaceGuid;
        public NLM_USAGE_DATA UsageData;
        public uint DataLimitInMegabytes;
        public uint InboundBandwidthInKbps;
        public uint OutboundBandwidthInKbps;
        public FILETIME NextBillingCycle;
        public uint MaxTransferSizeInMegabytes;
        public uint Reserved;
    }

    /// <summary>
    /// The destination's socket address, IPv4 or IPv6, in 128 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NLM_SOCKADDR
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=128)]
        public byte[] data;
    }
}
