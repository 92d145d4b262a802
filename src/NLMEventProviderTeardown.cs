/*
 * The teardown of the five event providers, which each provider's Dispose runs through Finalize.
 * A provider's Finalize is a plain method, because C# lets Dispose call no destructor.
 */
namespace NETWORKLIST
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal static class NLMEventProviderTeardown
    {
        /// <summary>
        /// Unadvises every sink still listed, each with its own cookie, releases the connection
        /// point and clears both fields, under the provider's lock. Like a finalizer it lets no
        /// exception out, and the fields are cleared even when a call fails.
        /// </summary>
        internal static void Run(object provider, ref IConnectionPoint connectionPoint, ref ArrayList sinkHelpers, Func<object, int> cookieOf)
        {
            lock (provider)
            {
                try
                {
                    if (connectionPoint != null)
                    {
                        foreach (object sinkHelper in sinkHelpers)
                        {
                            connectionPoint.Unadvise(cookieOf(sinkHelper));
                        }
                        Marshal.ReleaseComObject(connectionPoint);
                    }
                }
                catch (Exception)
                {
                }
                connectionPoint = null;
                sinkHelpers = null;
            }
        }
    }

    internal sealed partial class INetworkListManagerEvents_EventProvider
    {
        public void Finalize()
        {
            NLMEventProviderTeardown.Run(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((INetworkListManagerEvents_SinkHelper)sinkHelper).m_dwCookie);
        }
    }

    internal sealed partial class INetworkCostManagerEvents_EventProvider
    {
        public void Finalize()
        {
            NLMEventProviderTeardown.Run(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((INetworkCostManagerEvents_SinkHelper)sinkHelper).m_dwCookie);
        }
    }

    internal sealed partial class INetworkEvents_EventProvider
    {
        public void Finalize()
        {
            NLMEventProviderTeardown.Run(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((INetworkEvents_SinkHelper)sinkHelper).m_dwCookie);
        }
    }

    internal sealed partial class INetworkConnectionEvents_EventProvider
    {
        public void Finalize()
        {
            NLMEventProviderTeardown.Run(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((INetworkConnectionEvents_SinkHelper)sinkHelper).m_dwCookie);
        }
    }

    internal sealed partial class INetworkConnectionCostEvents_EventProvider
    {
        public void Finalize()
        {
            NLMEventProviderTeardown.Run(this, ref m_ConnectionPoint, ref m_aEventSinkHelpers, sinkHelper => ((INetworkConnectionCostEvents_SinkHelper)sinkHelper).m_dwCookie);
        }
    }
}
