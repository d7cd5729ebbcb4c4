/*
 * Checks what the host engine relies on through the statically loaded adapter: listening, and
 * accepting interface version 3.0 but not 2.9. The configuration must show the password in clear
 * text while the file on disk does not. Updates must take effect or be refused whole, and a device
 * must report Offline until it is started. Tests that change the shared configuration put it back
 * in finally blocks, which holds only because tests here run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LORRIVEX.Comms.AccessEngine.Data.Enums;
using Xunit;

namespace LORRIVEX.JsonAdapter.Tests
{
    /// <summary>
    /// What the engine calls on the adapter: loading, configuration and device states.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// Path of the configuration file beside the adapter assembly, read directly to check what
        /// reached the disk.
        /// </summary>
        private static readonly string ConfigurationFile = Path.Combine(Path.GetDirectoryName(typeof(JsonAdapter).Assembly.Location), "JsonConfiguration.xml");

        [Fact]
        public void LoadedAdapterListensAndRefusesInterfaceVersionsBefore3()
        {
            Assert.True(Engine.Loaded);
            using (var client = new TestClient(login: false))
            {
                Assert.NotNull(client.Request("AuthenticationRequestA"));
            }
            Assert.True(Engine.Adapter.SupportsInterfaceVersion(new Version(3, 0, 0, 0)));
            Assert.False(Engine.Adapter.SupportsInterfaceVersion(new Version(2, 9, 0, 0)));
        }

        [Fact]
        public void ConfigurationShowsPlainPasswordAndAnUpdateTakesEffect()
        {
            string original = Engine.Adapter.GeneralConfiguration;
            Assert.Contains("<password>LORRIVEX</password>", original);
            // The file must not carry the default password between tags, while
            // GeneralConfiguration shows it plainly.
            Assert.DoesNotContain(">LORRIVEX<", File.ReadAllText(ConfigurationFile));

            var updated = original.Replace("<password>LORRIVEX</password>", "<password>Secret1Secret1Secret1</password>")
                .Replace("<responseTimeout>30000</responseTimeout>", "<responseTimeout>1234</responseTimeout>");
            try
            {
                Assert.True(Engine.Adapter.UpdateGeneralConfiguration(updated).Success);
                Assert.Equal(1234, JsonConfiguration.ResponseTimeout);
                // The new password is absent from the file in clear text yet readable through
                // GeneralConfiguration, and a fresh client can log in with it.
                Assert.DoesNotContain("Secret1Secret1Secret1", File.ReadAllText(ConfigurationFile));
                Assert.Contains("<password>Secret1Secret1Secret1</password>", Engine.Adapter.GeneralConfiguration);
                using (var client = new TestClient(login: false))
                {
                    Assert.True(client.Login("Secret1Secret1Secret1").Value<bool>("LoggedIn"));
                }
            }
            finally
            {
                Engine.Adapter.UpdateGeneralConfiguration(original);
            }
            Assert.Equal(30000, JsonConfiguration.ResponseTimeout);

            // Without the file the defaults are shown, and can be saved.
            var reload = typeof(JsonConfiguration).GetMethod("InitializeConfiguration", BindingFlags.NonPublic | BindingFlags.Static);
            // With the file moved away, the private InitializeConfiguration is invoked to reload;
            // the configuration then holds only a password element, and saving that default is
            // accepted.
            File.Move(ConfigurationFile, ConfigurationFile + ".moved");
            try
            {
                reload.Invoke(null, null);
                Assert.Equal("<configuration><password>LORRIVEX</password></configuration>", Engine.Adapter.GeneralConfiguration);
                Assert.True(Engine.Adapter.UpdateGeneralConfiguration(Engine.Adapter.GeneralConfiguration).Success);
            }
            finally
            {
                // Overwrite replaces any file the save just left at that path, and the second
                // reload brings back the original text checked below.
                File.Move(ConfigurationFile + ".moved", ConfigurationFile, true);
                reload.Invoke(null, null);
            }
            Assert.Equal(original, Engine.Adapter.GeneralConfiguration);
        }

        [Fact]
        public void UpdateWithoutPasswordIsRefusedAndLeavesTheFile()
        {
            string before = File.ReadAllText(ConfigurationFile);
            // The update lacks a password element, so it fails as a whole: neither the file nor
            // the 5 ms timeout is applied.
            var result = Engine.Adapter.UpdateGeneralConfiguration("<configuration><responseTimeout>5</responseTimeout></configuration>");
            Assert.False(result.Success);
            Assert.Equal("Could not update configuration", result.ResultDescription);
            Assert.Equal(before, File.ReadAllText(ConfigurationFile));
            Assert.Equal(30000, JsonConfiguration.ResponseTimeout);
        }

        [Fact]
        public void DeviceStatesAreOfflineUntilStarted()
        {
            using (var client = new TestClient())
            {
                // A logged-in client adds a device with a loopback address; Single also checks
                // that its id appears once in GetDeviceStates.
                client.Request("DC_AddFunlineDeviceRequest", "h3door", new { deviceType = "LORRIVEXAccess", remoteLocation = "127.0.0.1" });
                Assert.Equal(DeviceState.Offline, Engine.Adapter.GetDeviceStates().Single(x => x.DeviceUniqueId == "h3door").State);
                // Only after FL_StartRequest succeeds does the state turn Online.
                Assert.True(client.Request("FL_StartRequest", "h3door")["Result"].Value<bool>("Successful"));
                Assert.Equal(DeviceState.Online, Engine.Adapter.GetDeviceStates().Single(x => x.DeviceUniqueId == "h3door").State);
            }
        }
    }
}
