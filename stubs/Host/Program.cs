// The example host program: it does the engine host's part, so that the adapter can run here. It
// loads the adapter into the engine stand-in, then reads lines from standard input; each line is a
// member of the adapter, or of one of its section properties, followed by its arguments as JSON
// values, e.g.  FunlineEventSection.LORRIVEXAccessCardIdentificationRequest "door1" {}
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LORRIVEX.Comms.AccessEngine;
using LORRIVEX.Comms.AccessEngine.Data;
using LORRIVEX.JsonAdapter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LORRIVEX.JsonAdapter.Host
{
    public static class Program
    {
        public static int Main()
        {
            var adapter = new JsonAdapter();
            if (!AccessEngine.Instance.LoadAdapter(adapter))
            {
                Console.WriteLine("The engine refused the adapter.");
                return 1;
            }
            Console.WriteLine("JsonAdapter listens on port " + JsonConfiguration.PortNumber);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(Execute(adapter, line.Trim()));
                }
            }
            // The adapter keeps serving its clients until the host is stopped.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Calls the member that the line names and gives its result as JSON, "done" for a method
        /// without result, or the error's message.
        /// </summary>
        public static string Execute(object adapter, string line)
        {
            try
            {
                int space = line.IndexOf(' ');
                string[] path = (space < 0 ? line : line.Substring(0, space)).Split('.');
                var arguments = ReadArguments(space < 0 ? string.Empty : line.Substring(space + 1));

                object target = adapter;
                foreach (var name in path.Take(path.Length - 1))
                {
                    target = GetProperty(target, name).GetValue(target);
                }
                string memberName = path.Last();
                var method = target.GetType().GetMethods().FirstOrDefault(x => x.Name == memberName && x.GetParameters().Length == arguments.Count);
                if (method == null)
                {
                    if (arguments.Count > 0)
                    {
                        throw new MissingMethodException("No member " + memberName + " with " + arguments.Count + " argument(s)");
                    }
                    return JsonConvert.SerializeObject(GetProperty(target, memberName).GetValue(target));
                }

                var parameters = method.GetParameters();
                var values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = parameters[i].ParameterType == typeof(IDeviceInformation)
                        ? AccessEngine.Instance.GetDeviceInformationByUniqueId((string)arguments[i])
                        : arguments[i].ToObject(parameters[i].ParameterType);
                }
                object result = method.Invoke(target, values);
                return method.ReturnType == typeof(void) ? "done" : JsonConvert.SerializeObject(result);
            }
            catch (TargetInvocationException ex)
            {
                return ex.InnerException.Message;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private static PropertyInfo GetProperty(object target, string name)
        {
            var property = target.GetType().GetProperty(name);
            if (property == null)
            {
                throw new MissingMemberException("No member " + name + " on " + target.GetType().Name);
            }
            return property;
        }

        private static List<JToken> ReadArguments(string text)
        {
            var arguments = new List<JToken>();
            using (var reader = new JsonTextReader(new StringReader(text)) { SupportMultipleContent = true })
            {
                while (reader.Read())
                {
                    arguments.Add(JToken.ReadFrom(reader));
                }
            }
            return arguments;
        }
    }
}
