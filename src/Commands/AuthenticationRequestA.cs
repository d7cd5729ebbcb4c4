/*
 * Four serializable authentication message types, two requests and two responses. Each passes its
 * own class name to its base constructor. Requests also pass Constants.Version, and responses also
 * pass the request they answer, so the base types always carry a name that matches the concrete
 * class.
 */
using System;

namespace LORRIVEX.JsonAdapter.Commands
{
    [Serializable]
    public class AuthenticationRequestA : AccessEngineRequest
    {
        /// <summary>
        /// typeof(...).Name is the class name without its namespace, here "AuthenticationRequestA".
        /// </summary>
        public AuthenticationRequestA() : base(typeof(AuthenticationRequestA).Name, Constants.Version)
        {
        }
    }

    [Serializable]
    public class AuthenticationRequestB : AccessEngineRequest
    {
        public String AuthenticationString { get; set; }
        public AuthenticationRequestB() : base(typeof(AuthenticationRequestB).Name, Constants.Version)
        {
        }
    }


    [Serializable]
    public class AuthenticationResponseA : AccessEngineResponse
    {
        public string AuthenticationString { get; set; }
        public bool LoggedIn { get; set; }
        /// <summary>
        /// A response can't be built without the request it answers; what the base takes from that
        /// request is decided in the base class.
        /// </summary>
        public AuthenticationResponseA(AccessEngineRequest request) : base(request, typeof(AuthenticationResponseA).Name)
        {
        }
    }

    [Serializable]
    public class AuthenticationResponseB : AccessEngineResponse
    {
        public bool LoggedIn { get; set; }
        public AuthenticationResponseB(AccessEngineRequest request) : base(request, typeof(AuthenticationResponseB).Name)
        {
        }
    }
}
