/*
 * Holds the adapter's settings in static properties, loaded from JsonConfiguration.xml beside the
 * executing assembly when the class is first used. Each load resets every setting to its built-in
 * default, then overrides it from the children of the first configuration element in the file.
 * That element is also kept as XML with its password encrypted. GeneralConfigurationXml hands it
 * out with the password decrypted, and UpdateConfiguration takes edited XML back, encrypts the
 * password, rewrites the file and loads it again. Load errors are logged, not thrown, so values
 * set before an error stay in place.
 */
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using LORRIVEX.Framework;
using LORRIVEX.Logging;

namespace LORRIVEX.JsonAdapter
{
    public static class JsonConfiguration
    {
        /// <summary>
        /// Set on every load. UpdateConfiguration writes to it, and the static constructor makes
        /// sure a load has run first.
        /// </summary>
        private static string _configurationFilePath;
        /// <summary>
        /// Stored with the password encrypted: either the file's configuration element or a default
        /// holding only the password.
        /// </summary>
        private static string _generalConfigurationXml;
        public static int PortNumber { get; private set; }
        public static Encoding Encoding { get; private set; }
        public static byte EndOfFrame { get; private set; }
        public static byte StartOfFrame { get; private set; }
        public static int ResponseTimeout { get; private set; }
        /// <summary>
        /// Kept decrypted, while the file and _generalConfigurationXml hold the encrypted form.
        /// </summary>
        public static string Password { get; private set; }

        /// <summary>
        /// Parses and decrypts on every read, so callers get the password in plain text.
        /// </summary>
        public static string GeneralConfigurationXml
        {
            get
            {
                return DecryptPasswordInConfiguration(_generalConfigurationXml);
            }
        }

        public static bool MobileConnectServerEnabled { get; private set; }

        public static ushort MobileConnectServerPort { get; private set; }

        public static int MobileConnectSessionExpireTime { get; private set; }

        public static bool NotificationsToAllClients { get; private set; }

        /// <summary>
        /// Runs once, before the first use of any member, so the properties hold defaults or file
        /// values from the start.
        /// </summary>
        static JsonConfiguration()
        {
            InitializeConfiguration();
        }

        /// <summary>
        /// Expects XML whose root is configuration, with a plain-text password child. Returns true
        /// once the file is written. Failures are logged and return false. Input lacking
        /// /configuration/password fails before anything is written.
        /// </summary>
        public static bool UpdateConfiguration(string generalConfiguration)
        {
            bool result = false;

            try
            {
                generalConfiguration = EncryptPasswordInConfiguration(generalConfiguration);
                var updatedConfigurationFile = new StringBuilder();
                // The wrapper root keeps configuration out of root position in the file.
                // InitializeConfiguration still finds it because it searches with //configuration.
                updatedConfigurationFile.AppendLine("<jsonConfiguration ID=\"1\" TYPE=\"GROUP\" TEXT=\"Configuration\" HELPID=\"0\">");
                updatedConfigurationFile.Append(generalConfiguration);
                updatedConfigurationFile.AppendLine("</jsonConfiguration>");

                // Passing false overwrites the whole file instead of appending to it.
                using (TextWriter textWriter = new StreamWriter(_configurationFilePath, false))
                {
                    textWriter.Write(updatedConfigurationFile.ToString());
                    result = true;
                }

                if (result)
                {
                    // Reloads so the properties and the stored XML match what was just written,
                    // including the password read back and decrypted.
                    InitializeConfiguration();
                }
            }
            catch (System.Exception exception)
            {
                ApplicationLogger.LogError("Could not update general configuration", exception);
            }

            return result;
        }

        private static string EncryptPasswordInConfiguration(string xml)
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, external entities or DTD references in the input are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);

            // The path is absolute: the root must be named configuration with a direct password
            // child. Otherwise the node is null and the next line throws.
            var passwordNode = xmlDoc.SelectSingleNode("/configuration/password");
            passwordNode.InnerText = passwordNode.InnerText.LORRIVEXEncrypt();
            return xmlDoc.InnerXml;
        }

        private static string DecryptPasswordInConfiguration(string xml)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);

            var passwordNode = xmlDoc.SelectSingleNode("/configuration/password");
            passwordNode.InnerText = passwordNode.InnerText.LORRIVEXDecrypt();
            return xmlDoc.InnerXml;
        }

        /// <summary>
        /// Called from the static constructor and after each update. Defaults are assigned first,
        /// so a setting missing from the file reverts to its default instead of keeping the value
        /// from an earlier load.
        /// </summary>
        private static void InitializeConfiguration()
        {
            try
            {
                PortNumber = 8238;
                ResponseTimeout = 30000;
                Password = "LORRIVEX";
                Encoding = Encoding.UTF8;
                StartOfFrame = 2;
                EndOfFrame = 3;
                MobileConnectServerEnabled = false;
                MobileConnectServerPort = 8280;
                MobileConnectSessionExpireTime = 1800;
                NotificationsToAllClients = true;
                // Without a configuration node in the file, the defaults are what is shown.
                _generalConfigurationXml = "<configuration><password>" + Password.LORRIVEXEncrypt() + "</password></configuration>";

                // Uses the folder of the adapter assembly, not the host's working directory.
                var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                _configurationFilePath = Path.Combine(assemblyPath, "JsonConfiguration.xml");
                if (File.Exists(_configurationFilePath))
                {
                    var xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(_configurationFilePath);
                    // // matches a configuration element at any depth, and the first one in
                    // document order is used.
                    var generalConfigurationNode = xmlDocument.SelectSingleNode("//configuration");
                    if (generalConfigurationNode != null)
                    {
                        _generalConfigurationXml = generalConfigurationNode.OuterXml;
                        // The XML is stored before parsing, so a value that throws in
                        // ReadGeneralConfiguration still leaves the file's XML as the stored
                        // configuration.
                        ReadGeneralConfiguration(generalConfigurationNode.ChildNodes);
                    }
                }
                else
                {
                    ApplicationLogger.LogError("Could not find configuration file: " + _configurationFilePath);
                }
            }
            catch (System.Exception exception)
            {
                // Catching here keeps the exception out of the static constructor. An exception
                // escaping a static constructor makes every later use of the class throw
                // TypeInitializationException.
                ApplicationLogger.LogError("", exception);
            }
        }

        /// <summary>
        /// Element names are matched case-insensitively and unknown ones are ignored. A later
        /// duplicate element overrides an earlier one. portnumber and responsetimeout keep their
        /// current value on bad text, so "abc" leaves 8238. The other fields use Parse, whose
        /// exception stops the loop, so later elements are not applied.
        /// </summary>
        private static void ReadGeneralConfiguration(XmlNodeList generalNodes)
        {
            if (generalNodes != null)
            {
                foreach (XmlNode node in generalNodes)
                {
                    switch (node.Name.ToLower())
                    {
                        case "portnumber":
                            int number;
                            if (int.TryParse(node.InnerText, out number))
                            {
                                PortNumber = number;
                            }
                            break;
                        case "responsetimeout":
                            int timeout;
                            if (int.TryParse(node.InnerText, out timeout))
                            {
                                ResponseTimeout = timeout;
                            }
                            break;
                        case "password":
                            string pass = node.InnerText;
                            // Empty text is kept as an empty password instead of being decrypted.
                            Password = string.IsNullOrEmpty(pass) ? pass : pass.LORRIVEXDecrypt();
                            break;
                        case "encoding":
                            Encoding = GetEncodingFromName(node.InnerText);
                            break;
                        case "startofframe":
                            // Non-numeric text or a value outside 0 to 255 throws here and ends
                            // the read.
                            StartOfFrame = byte.Parse(node.InnerText);
                            break;
                        case "endofframe":
                            EndOfFrame = byte.Parse(node.InnerText);
                            break;
                        case "mobileconnectserverenabled":
                            MobileConnectServerEnabled = bool.Parse(node.InnerText);
                            break;
                        case "mobileconnectserverport":
                            // Accepts 0 to 65535 only; anything else throws and ends the read.
                            MobileConnectServerPort = ushort.Parse(node.InnerText);
                            break;
                        case "mobileconnectsessionexpiretime":
                            MobileConnectSessionExpireTime = int.Parse(node.InnerText);
                            break;
                        case "notificationstoallclients":
                            NotificationsToAllClients = bool.Parse(node.InnerText);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Matching is trimmed and case-insensitive, so " ASCII " gives ASCII. Any name not listed,
        /// such as utf-16 or latin1, falls back to UTF8.
        /// </summary>
        private static Encoding GetEncodingFromName(string encodingName)
        {
            Encoding result;
            switch (encodingName.Trim().ToLower())
            {
                case "ascii":
                    result = Encoding.ASCII;
                    break;
                case "bigendianunicode":
                    result = Encoding.BigEndianUnicode;
                    break;
                case "unicode":
                    result = Encoding.Unicode;
                    break;
                case "utf32":
                    result = Encoding.UTF32;
                    break;
                case "utf7":
                    result = Encoding.UTF7;
                    break;
                default:
                    result = Encoding.UTF8;
                    break;
            }
            return result;
        }
    }
}
