/*
 * A stand-in for a connection point of the Network List Manager service of Windows, one for each
 * event interface; no part of the NETWORKLIST library. It keeps the sinks advised to it by cookie
 * and calls each of them when the service fires an event.
 */
namespace NlmStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed class StandInConnectionPoint : IConnectionPoint
    {
        internal const int NoConnection = unchecked((int)0x80040200);
        private const int CannotConnect = unchecked((int)0x80040202);
        private readonly IConnectionPointContainer container;
        private readonly Type eventInterface;
        private readonly SortedDictionary<int, object> sinks = new();
        private int lastCookie;

        internal StandInConnectionPoint(IConnectionPointContainer container, Type eventInterface)
        {
            this.container = container;
            this.eventInterface = eventInterface;
        }

        public void GetConnectionInterface(out Guid pIID) => pIID = eventInterface.GUID;

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => ppCPC = container;

        /// <summary>
        /// Takes only a sink that implements the event interface, and hands out a new cookie.
        /// </summary>
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            if (!eventInterface.IsInstanceOfType(pUnkSink))
            {
                throw new COMException("The sink does not implement the event interface.", CannotConnect);
            }
            lock (sinks)
            {
                pdwCookie = ++lastCookie;
                sinks.Add(pdwCookie, pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
            {
                if (!sinks.Remove(dwCookie))
                {
                    throw new COMException("No sink is advised with this cookie.", NoConnection);
                }
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum) => throw new NotImplementedException();

        /// <summary>
        /// Calls the sinks advised when it starts, in the order they were advised.
        /// </summary>
        internal void Fire<T>(Action<T> call)
        {
            object[] advised;
            lock (sinks)
            {
                advised = sinks.Values.ToArray();
            }
            foreach (T sink in advised)
            {
                call(sink);
            }
        }
    }
}
