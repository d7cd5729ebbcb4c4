// Stand-in for the engine host's framework libraries (results, command bases, logging, encryption,
// API metadata attributes), so that the adapter can run here. Only what the adapter names.
using System;
using System.Security.Cryptography;
using System.Text;
using LORRIVEX.Framework;
using LORRIVEX.Framework.CommunicationInterfaces;
using LORRIVEX.Utils.Enums;

namespace LORRIVEX.Framework
{
    public class ResultInformation
    {
        public ResultInformation(bool successful, string resultText)
        {
            this.Successful = successful;
            this.ResultText = resultText;
        }

        public bool Successful { get; set; }
        public string ResultText { get; set; }
        public object ResultObject { get; set; }
    }

    /// <summary>
    /// Deterministic, reversible AES encryption of a text to Base64, as the engine stores passwords.
    /// </summary>
    public static class StringEncryptionExtensions
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("LORRIVEX access engine stand-in"));
        private static readonly byte[] InitializationVector = MD5.HashData(Key);

        public static string LORRIVEXEncrypt(this string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), InitializationVector));
            }
        }

        public static string LORRIVEXDecrypt(this string text)
        {
            if (text.Length == 0)
            {
                return text;
            }
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), InitializationVector));
            }
        }
    }
}

namespace LORRIVEX.Framework.CommunicationInterfaces
{
    public interface IInterfaceCommand
    {
    }

    public abstract class InterfaceCommandBase : IInterfaceCommand
    {
    }
}

namespace LORRIVEX.Direct.Connect.Commands
{
    public abstract class RequestCommandBase : InterfaceCommandBase
    {
        protected RequestCommandBase()
        {
            this.Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
    }

    public abstract class ResponseCommandBase : InterfaceCommandBase
    {
        public Guid RequestId { get; set; }
        public bool IsResponse { get; set; }
        public ResultInformation Result { get; set; }
    }

    public abstract class NotificationCommandBase : InterfaceCommandBase
    {
    }
}

namespace LORRIVEX.Logging
{
    /// <summary>
    /// Writes one line per call to standard error.
    /// </summary>
    public static class ApplicationLogger
    {
        public static void LogCritical(string message) { Write("CRITICAL", message); }
        public static void LogError(string message) { Write("ERROR", message); }
        public static void LogError(string message, Exception exception) { Write("ERROR", message + " " + exception.GetType().Name + ": " + exception.Message); }
        public static void LogWarning(string message) { Write("WARNING", message); }
        public static void LogDebug(string message) { Write("DEBUG", message); }
        public static void LogDebug(string category, string message) { Write("DEBUG " + category, message); }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + level + ": " + message.Replace(Environment.NewLine, " "));
        }
    }
}

namespace LORRIVEX.Utils.Enums
{
    public enum LORRIVEXApiOperationType
    {
        Action,
        Function,
        BackgroundAction,
        BackgroundFunction,
        ActionResponse,
        FunctionResponse,
        Event,
        Post,
        Configuration,
        NoOpType,
        System,
        Wizard,
    }

    public enum LORRIVEXApiType
    {
        Implementation,
        Request,
    }

    public enum LORRIVEXApiRestLocation
    {
        Any,
        BodyParameter,
        JsonBodyObject,
        AdditionalParameters,
    }
}

namespace LORRIVEX.Utils.Attributes
{
    /// <summary>
    /// Marks a member as a command of the API; the adapter builds its command list from it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property)]
    public class LORRIVEXApiAttribute : Attribute
    {
        public LORRIVEXApiAttribute(LORRIVEXApiOperationType operationType, string description, string category, LORRIVEXApiType apiType, string commandName, string[] compatibility = null)
        {
            this.OperationType = operationType;
            this.CommandName = commandName;
            this.Compatibility = compatibility;
        }

        public LORRIVEXApiOperationType OperationType { get; private set; }
        public string CommandName { get; private set; }
        public string[] Compatibility { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class LORRIVEXApiMethodAttribute : LORRIVEXApiAttribute
    {
        public LORRIVEXApiMethodAttribute(LORRIVEXApiOperationType operationType, string description, string category, LORRIVEXApiType apiType, string commandName, string[] compatibility = null, string responseCommandName = null, bool returnsData = false)
            : base(operationType, description, category, apiType, commandName, compatibility)
        {
            this.ResponseCommandName = responseCommandName;
        }

        public LORRIVEXApiMethodAttribute(LORRIVEXApiOperationType operationType, string description, string category, LORRIVEXApiType apiType, string commandName, string[] compatibility, string responseCommandName, Type[] additionalTypes)
            : this(operationType, description, category, apiType, commandName, compatibility, responseCommandName)
        {
        }

        public string ResponseCommandName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class LORRIVEXApiParameterAttribute : Attribute
    {
        public LORRIVEXApiParameterAttribute(LORRIVEXApiRestLocation location, string description, string minValue = "", string maxValue = "", string defaultValue = "", bool isOptional = false, string selector = "", bool isRequiredParameter = false, bool isPasswordType = false)
        {
        }
    }
}

namespace Globals.F
{
    public class BoundsF { }
    public class BorderF { }
    public class PageMarginsF { }
    public class SizeF { }
}
