/*
 * Two small holders: one pairs an access-engine response with the local time it was wrapped, and
 * the other bundles an incoming interface command with the Guid of the client that sent it and a
 * device id string.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Framework.CommunicationInterfaces;
using LORRIVEX.JsonAdapter.Interface;
using System;
using System.Timers;

namespace LORRIVEX.JsonAdapter
{
    internal class ClientResponseInfo
    {
        public AccessEngineResponse Response { get; private set; }
        public DateTime Timestamp { get; private set; }

        public ClientResponseInfo(AccessEngineResponse response)
        {
            this.Response = response;
            this.Timestamp = DateTime.Now;
        }
    }

    internal class IncommingCommandQueueItem
    {
        public IInterfaceCommand Command;
        public Guid ClientId;
        internal String UniqueDeviceId;
    }
}
