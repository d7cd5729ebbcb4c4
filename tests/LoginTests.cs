/*
 * Checks the login handshake from a client's side. Requests sent before login get their normal
 * response caption with Successful false. AuthenticationRequestB needs an earlier A and the right
 * decrypted string, and a failed attempt leaves the client unauthenticated. An empty configured
 * password logs in at A alone.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// Login, keep-alive and version, through a TCP client of the loaded adapter.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void LoggedInClientGetsKeepAliveAndAdapterVersion()
        {
            using (var client = new TestClient())
            {
                Assert.True(client.Request("DC_KeepAliveRequest")["Result"].Value<bool>("Successful"));
                var version = client.Request("DC_GetAdapterVersionRequest");
                // The version text sits under Parameters.Result and must match Constants.Version.
                Assert.Equal(Constants.Version, (string)version["Parameters"]["Result"]);
            }
        }

        [Fact]
        public void LoginRefusesWrongStringMissingRequestAAndRequestsBeforeLogin()
        {
            using (var client = new TestClient(login: false))
            {
                var refused = client.Request("DC_KeepAliveRequest");
                Assert.False(refused["Result"].Value<bool>("Successful"));
                Assert.StartsWith("Client is not authenticated", (string)refused["Result"]["ResultText"]);
                Assert.Equal("DC_KeepAliveResponse", (string)refused["Caption"]);

                // B sent before any A on this connection is refused with its own text.
                var withoutA = client.Request(new JObject { ["Caption"] = "AuthenticationRequestB", ["AuthenticationString"] = "x" });
                Assert.Equal("Could not locate matching AuthenticationRequestA request", (string)withoutA["Result"]["ResultText"]);

                Assert.NotNull((string)client.Request("AuthenticationRequestA")["AuthenticationString"]);
                var wrong = client.Request(new JObject { ["Caption"] = "AuthenticationRequestB", ["AuthenticationString"] = "wrong" });
                Assert.False(wrong["Result"].Value<bool>("Successful"));
                Assert.Equal("Incorrect authentication string", (string)wrong["Result"]["ResultText"]);
                // A wrong string leaves the client unauthenticated, yet Login on the same
                // connection still succeeds with a fresh A.
                Assert.False(client.Request("DC_KeepAliveRequest")["Result"].Value<bool>("Successful"));

                Assert.True(client.Login("LORRIVEX").Value<bool>("LoggedIn"));
                Assert.True(client.Request("DC_KeepAliveRequest")["Result"].Value<bool>("Successful"));
            }
        }

        [Fact]
        public void EmptyPasswordLogsInAtRequestA()
        {
            // WithConfiguration blanks the password only for this action and restores it
            // afterwards.
            Engine.WithConfiguration("password", string.Empty, () =>
            {
                using (var client = new TestClient(login: false))
                {
                    var answer = client.Request("AuthenticationRequestA");
                    // With no challenge to answer, the A reply itself says LoggedIn, and the
                    // client is authenticated at once.
                    Assert.True(answer.Value<bool>("LoggedIn"));
                    Assert.Null(answer["AuthenticationString"]);
                    Assert.True(client.Request("DC_KeepAliveRequest")["Result"].Value<bool>("Successful"));
                }
            });
        }
    }
}
