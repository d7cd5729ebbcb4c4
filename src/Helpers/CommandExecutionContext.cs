/*
 * Carries the Guid of the client that sent a command, fixed by the constructor and read-only
 * afterwards.
 */
using LORRIVEX.Utils;
using System;

namespace LORRIVEX.JsonAdapter.Helpers
{
    public class CommandExecutionContext
    {
        public Guid SendingCommandClientId { get; private set; }

        public CommandExecutionContext(Guid sendingCommandClientId)
        {
            this.SendingCommandClientId = sendingCommandClientId;
        }
    }
}
