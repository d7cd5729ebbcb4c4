/*
 * Maps interface client Guids to display names, which are compared ignoring case, in a list of
 * pairs guarded by lock(this). A new id gets the lowest free "ClientN" name. AssignNameToClient
 * replaces that name with a chosen one, and it takes the chosen name from another id only if
 * JsonService no longer lists that id as connected. Lookups by id or by name return null when
 * nothing matches.
 */
using LORRIVEX.JsonAdapter.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORRIVEX.JsonAdapter.Managers
{
    public class ClientNameManager
    {
        System.Collections.Generic.LinkedList<Tuple<Guid, string>> _clientNames = new System.Collections.Generic.LinkedList<Tuple<Guid, string>>();

        /// <summary>
        /// Does nothing for an id that is already known. Counting starts at 1 and takes the first
        /// free name: if Client1 and Client3 are taken, the new id gets Client2; if Client1 and
        /// Client2 are taken, it gets Client3.
        /// </summary>
        public void AddClient(Guid clientId)
        {
            lock (this)
            {
                if(!this._clientNames.Any(x => x.Item1 == clientId))
                {
                    int counter = 1;
                    String clientName = String.Empty;
                    while (true)
                    {
                        clientName = "Client" + counter;
                        if (!this._clientNames.Any(x => x.Item2.Equals(clientName, StringComparison.OrdinalIgnoreCase)))
                        {
                            break;
                        }
                        counter++;
                    }
                    this._clientNames.AddLast(new Tuple<Guid, string>(clientId, clientName));
                }
                
            }
        }

        /// <summary>
        /// Does nothing for an unknown id.
        /// </summary>
        public void RemoveClient(Guid clientId)
        {
            lock(this)
            {
                Tuple<Guid, string> client = this._clientNames.SingleOrDefault(x => x.Item1 == clientId);
                if(client != null)
                {
                    this._clientNames.Remove(client);
                }
            }
        }

        /// <summary>
        /// Throws if a different, still-connected client holds the name. Otherwise it drops this
        /// id's old entry and appends the new pair. Renaming an id to its own current name finds no
        /// clash, because the Where clause leaves out this id.
        /// </summary>
        public void AssignNameToClient(Guid clientId, string clientName)
        {
            lock (this)
            {
                Boolean clienIsAlreadyConnected = false;

                //check there would not be two clients with same name
                Tuple<Guid, string> client = this._clientNames.Where(x => x.Item1 != clientId).SingleOrDefault(x => x.Item2.Equals(clientName, StringComparison.OrdinalIgnoreCase));
                // SingleOrDefault throws if more than one other entry already has this name.
                if (client != null)
                {
                    //is client with this ID still connected?
                    clienIsAlreadyConnected = JsonService.GetConnectedClients().Any(x => x.ClientId == client.Item1);

                    //if there is no connected client with this ID, we can delete him.
                    if (!clienIsAlreadyConnected)
                    {
                        this._clientNames.Remove(client);
                    }
                }

                if (!clienIsAlreadyConnected)
                {
                    //remove old name record
                    client = this._clientNames.SingleOrDefault(x => x.Item1 == clientId);
                    if (client != null)
                    {
                        this._clientNames.Remove(client);
                    }
                    this._clientNames.AddLast(new Tuple<Guid, string>(clientId, clientName));
                }
                else
                {
                    throw new Exception("Client with same name is already logged in");
                }
            }
        }

        /// <summary>
        /// True only when the id is known and its name matches, ignoring case.
        /// </summary>
        public bool Exists(Guid clientId, string clientName)
        {
            bool exists = false;
            lock (this)
            {
                Tuple<Guid, string> client = this._clientNames.SingleOrDefault(x => x.Item1 == clientId);
                if (client != null)
                {
                    exists = client.Item2.Equals(clientName, StringComparison.OrdinalIgnoreCase);
                }
            }

            return exists;
        }

        /// <summary>
        /// Matches the name ignoring case; null when no entry has it.
        /// </summary>
        public Guid? GetInterfaceClientId(string clientName)
        {
            Guid? id = null;
            lock (this)
            {
                Tuple<Guid, string> client = this._clientNames.SingleOrDefault(x => x.Item2.Equals(clientName, StringComparison.OrdinalIgnoreCase));
                if (client != null)
                {
                    id = client.Item1;
                }
            }

            return id;
        }

        public string GetClientName(Guid interfaceClientId)
        {
            string name = null;
            lock (this)
            {
                Tuple<Guid, string> client = this._clientNames.SingleOrDefault(x => x.Item1 == interfaceClientId);
                if (client != null)
                {
                    name = client.Item2;
                }
            }

            return name;
        }
    }
}
