/*
 * Builds command descriptors by reading LORRIVEXApiAttribute from classes and members through
 * reflection. It also derives, from a request descriptor, the matching response descriptor.
 * CreateFromClass and CreateFromMethod return null when the attribute is absent, and both turn the
 * attribute's Compatibility strings into device types through GetSupportedDevices. CreateResponse
 * builds the reply name and operation type from a request and links the two through the request's
 * ResponseCommand. GetGroup maps a command-name prefix and operation type to a section interface
 * name, and only CreateFromMethod uses it.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.Utils.Attributes;
using LORRIVEX.Utils.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LORRIVEX.JsonAdapter.Helpers
{
    public class CommandEntity
    {
        /// <summary>
        /// Either the attribute's CommandName or, when that is blank, the CLR type or member name;
        /// for responses it holds the derived reply name.
        /// </summary>
        public string Name { get; set; }

        public LORRIVEXApiOperationType OperationType { get; set; }

        /// <summary>
        /// Set by CreateResponse, which stores the reply it builds here on the request it was
        /// given.
        /// </summary>
        public CommandEntity ResponseCommand { get; set; }

        public CommandEntity NotificationCommand { get; set; }

        /// <summary>
        /// Section interface name from GetGroup for member-based commands, copied onto their
        /// responses; it stays null for class-based commands.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Explicit reply name; when blank, CreateResponse derives one from Name. Class-based
        /// commands get an empty string, and member-based ones stay null unless the attribute is a
        /// LORRIVEXApiMethodAttribute.
        /// </summary>
        public string ResponseName { get; set; }

        /// <summary>
        /// Null for class-based commands; for member-based ones it is the reflected member, which
        /// the response shares.
        /// </summary>
        public MemberInfo MemberInfo { get; set; }

        /// <summary>
        /// Filled by GetSupportedDevices, which yields every device type when the attribute lists
        /// none.
        /// </summary>
        public List<LORRIVEXDeviceType> SupportedDevices { get; set; }

        /// <summary>
        /// True for every member-based command and for class-based ones of the four request
        /// operation types; false on replies built by CreateResponse.
        /// </summary>
        public bool IsRequest { get; set; }

        public static CommandEntity CreateFromClass(Type type)
        {
            CommandEntity commandInfo = null;
            try
            {
                // Inherited attributes count too; when several are present only the first one
                // returned is used.
                var attributes = type.GetCustomAttributes(typeof(LORRIVEXApiAttribute), true);
                if (attributes.Any())
                {
                    var attribute = attributes.First() as LORRIVEXApiAttribute;
                    // Group is not assigned here, so class-based commands keep a null group.
                    commandInfo = new CommandEntity {
                        Name = string.IsNullOrWhiteSpace(attribute.CommandName) ? type.Name : attribute.CommandName,
                        SupportedDevices = GetSupportedDevices(attribute),
                        MemberInfo = null,
                        OperationType = attribute.OperationType,
                        ResponseName = "",
                    };

                    // Responses, events and any other operation type leave IsRequest at false.
                    if (
                       commandInfo.OperationType == LORRIVEXApiOperationType.Action
                       || commandInfo.OperationType == LORRIVEXApiOperationType.Function
                       || commandInfo.OperationType == LORRIVEXApiOperationType.BackgroundAction
                       || commandInfo.OperationType == LORRIVEXApiOperationType.BackgroundFunction)
                    {
                        commandInfo.IsRequest = true;
                    }
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // GetSupportedDevices passes the unparsable compatibility string as the parameter
                // name, so ParamName is that string; e.g. an entry 'Foo' shows in the message as
                // the compatibility 'Foo'.
                throw new Exception("Could not create the command for type '" + type.Name + "' as the compatibility '" + ex.ParamName + "' is not a valid supported device.");
            }

            return commandInfo;
        }

        /// <summary>
        /// Member-based counterpart of CreateFromClass; unlike it, this one records the member,
        /// normalises the operation type and sets Group.
        /// </summary>
        public static CommandEntity CreateFromMethod(MemberInfo member)
        {
            CommandEntity commandInfo = null;

            try
            {
                var attributes = member.GetCustomAttributes(typeof(LORRIVEXApiAttribute), true);
                if (attributes.Any())
                {
                    var attribute = attributes.First() as LORRIVEXApiAttribute;
                    commandInfo = new CommandEntity {
                        Name = string.IsNullOrWhiteSpace(attribute.CommandName) ? member.Name : attribute.CommandName,
                        SupportedDevices = GetSupportedDevices(attribute),
                        MemberInfo = member,
                        OperationType = attribute.OperationType,
                    };

                    // Plain and background actions both become Action, while plain and background
                    // functions both become BackgroundFunction; other types pass through
                    // unchanged. CreateResponse later maps Action to ActionResponse and
                    // BackgroundFunction to FunctionResponse.
                    switch (attribute.OperationType)
                    {
                        case LORRIVEXApiOperationType.BackgroundAction:
                        case LORRIVEXApiOperationType.Action:
                            commandInfo.OperationType = LORRIVEXApiOperationType.Action;
                            break;
                        case LORRIVEXApiOperationType.Function:
                        case LORRIVEXApiOperationType.BackgroundFunction:
                            commandInfo.OperationType = LORRIVEXApiOperationType.BackgroundFunction;
                            break;
                        default:
                            commandInfo.OperationType = attribute.OperationType;
                            break;
                    }

                    // Computed from the attribute's own CommandName and raw OperationType, so a
                    // member whose name falls back to member.Name gets an empty group.
                    commandInfo.Group = GetGroup(attribute);                    
                    if (attribute is LORRIVEXApiMethodAttribute)
                    {
                        commandInfo.ResponseName = String.IsNullOrWhiteSpace((attribute as LORRIVEXApiMethodAttribute).ResponseCommandName)
                                    ? ""
                                    : (attribute as LORRIVEXApiMethodAttribute).ResponseCommandName;
                    }
                    // Set for every attributed member, even when its operation type is a response
                    // or event.
                    commandInfo.IsRequest = true;
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new Exception("Could not create the command for type '" + member.Name + "' as the compatibility '" + ex.ParamName + "' is not a valid supported device.");
            }

            return commandInfo;
        }

        /// <summary>
        /// Returns null for a null request or for one whose operation type is not one of the four
        /// request kinds. Otherwise the new reply is also stored in request.ResponseCommand, so the
        /// request object is changed.
        /// </summary>
        public static CommandEntity CreateResponse(CommandEntity request)
        {
            CommandEntity commandInfo = null;
            if (request != null)
            {
                switch (request.OperationType)
                {
                    case LORRIVEXApiOperationType.Action:
                    case LORRIVEXApiOperationType.Function:
                    case LORRIVEXApiOperationType.BackgroundFunction:
                    case LORRIVEXApiOperationType.BackgroundAction:

                        commandInfo = new CommandEntity {
                            //ResponseName
                            //카드ID_읽기_요청 => 카드ID_읽기_응답
                            //공지사항_확인_응답 => 공지사항_확인_응답_응답
                            //유저정보_저장 => 유저정보_저장_응답
                        };
                        
                        if (!String.IsNullOrWhiteSpace(request.ResponseName))
                        {
                            //->응답명을 정확히 지정해준 경우
                            commandInfo.Name = request.ResponseName;
                        }
                        else
                        {
                            // The suffix test ignores case and the replacement is always
                            // 'Response'. E.g. 'ReadCardRequest' and 'ReadCardREQUEST' both give
                            // 'ReadCardResponse'. When exactly one character follows the suffix it
                            // is kept, so 'ReadCardRequest2' gives 'ReadCardResponse2'.
                            if (request.Name.EndsWith("Request", StringComparison.OrdinalIgnoreCase))
                            {
                                //마지막단어가 '요청'으로 되여있는 경우->'요청'을'응답'으로 바꾼다.
                                commandInfo.Name = request.Name.Substring(0, request.Name.Length - "Request".Length) + "Response";
                            }
                            else if (request.Name.Substring(0, request.Name.Length - 1).EndsWith("Request", StringComparison.OrdinalIgnoreCase))
                            {
                                //final symbol is appended to request name - change to _response<Final symbol> 
                                commandInfo.Name = request.Name.Substring(0, request.Name.Length - "Request".Length - 1) + "Response" + request.Name[request.Name.Length - 1];
                            }
                            else
                            {
                                // Neither suffix form matched, e.g. 'SaveUser' becomes
                                // 'SaveUserResponse'.
                                commandInfo.Name = request.Name + "Response";
                            }
                        }
                        
                        // The device list and MemberInfo are shared by reference with the request,
                        // not copied.
                        commandInfo.SupportedDevices = request.SupportedDevices;
                        commandInfo.MemberInfo = request.MemberInfo;
                        // Only a plain Action yields ActionResponse; Function, BackgroundFunction
                        // and BackgroundAction all yield FunctionResponse.
                        if (request.OperationType == LORRIVEXApiOperationType.Action)
                        {
                            commandInfo.OperationType = LORRIVEXApiOperationType.ActionResponse;
                        }
                        else
                        {
                            commandInfo.OperationType = LORRIVEXApiOperationType.FunctionResponse;
                        }
                        commandInfo.Group = request.Group;
                        commandInfo.IsRequest = false;
                        request.ResponseCommand = commandInfo;
                        break;
                }
            }

            return commandInfo;
        }

        /// <summary>
        /// A null or empty Compatibility means every LORRIVEXDeviceType value. Otherwise each
        /// string is parsed with Enum.TryParse, which is case-sensitive. The first failure throws
        /// ArgumentOutOfRangeException with that string as ParamName, and both factory methods
        /// rewrap it.
        /// </summary>
        private static List<LORRIVEXDeviceType> GetSupportedDevices(LORRIVEXApiAttribute attribute)
        {
            var ret = new List<LORRIVEXDeviceType>();
            if (attribute.Compatibility == null || attribute.Compatibility.Length == 0)
            {
                ret = Enum.GetValues(typeof(LORRIVEXDeviceType)).Cast<LORRIVEXDeviceType>().ToList();
            }
            else
            {
                foreach (var compatibility in attribute.Compatibility)
                {
                    LORRIVEXDeviceType deviceType;
                    if (Enum.TryParse(compatibility, out deviceType))
                    {
                        ret.Add(deviceType);
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(compatibility);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The group comes from the first three characters of the command name, compared without
        /// case, e.g. "cr_ReadCard" gives the card reader section. Names shorter than three
        /// characters, an unset name, unknown prefixes or other operation types yield an empty
        /// string.
        /// </summary>
        private static string GetGroup(LORRIVEXApiAttribute attribute)
        {
            string group = String.Empty;
            string prefix = null;
            if (attribute.CommandName != null && attribute.CommandName.Length >= 3)
            {
                prefix = attribute.CommandName.Substring(0, 3);
            }
            if (prefix != null)
            {
                // Action kinds map to the CommandsSection interfaces, while function,
                // function-response and event kinds map to the EventsSection ones. 'dc_' gives the
                // same type name on both sides, and 'io_' is recognised only on the function/event
                // side.
                switch (attribute.OperationType)
                {
                    case LORRIVEXApiOperationType.Action:
                    case LORRIVEXApiOperationType.BackgroundAction:
                    case LORRIVEXApiOperationType.ActionResponse:
                        // ToLowerInvariant makes 'CR_' and 'cr_' equal; the value returned is the
                        // interface's simple Name, not its full name.
                        switch (prefix.ToLowerInvariant())
                        {
                            case "ac_":
                                group = typeof(IAccessCommandsSection).Name; break;
                            case "cr_":
                                group = typeof(ICardReaderCommandsSection).Name; break;
                            case "dc_":
                                group = typeof(DirectConnectExtendedCommands).Name; break;
                            case "fl_":
                                group = typeof(IFunlineCommandsSection).Name; break;
                            case "nw_":
                                group = typeof(INetWriterCommandsSection).Name; break;
                            case "md_":
                                group = typeof(IMobileCommandsSection).Name; break;
                        }
                        break;

                    case LORRIVEXApiOperationType.Function:
                    case LORRIVEXApiOperationType.BackgroundFunction:
                    case LORRIVEXApiOperationType.FunctionResponse:
                    case LORRIVEXApiOperationType.Event:
                        switch (prefix.ToLowerInvariant())
                        {
                            case "ac_":
                                group = typeof(IAccessEventsSection).Name; break;
                            case "cr_":
                                group = typeof(ICardReaderEventsSection).Name; break;
                            case "dc_":
                                group = typeof(DirectConnectExtendedCommands).Name; break;
                            case "fl_":
                                group = typeof(IFunlineEventsSection).Name; break;
                            case "nw_":
                                group = typeof(INetWriterEventsSection).Name; break;
                            case "md_":
                                group = typeof(IMobileEventsSection).Name; break;
                            case "io_":
                                group = typeof(IGATIO055EventsSection).Name; break;
                        }
                        break;
                }
            }

            return group;
        }
    }
}
