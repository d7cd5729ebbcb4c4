/*
 * Maps the loosely typed Parameters of access engine requests and responses onto typed objects.
 * The response-side GetObject reads a single 'Result' entry for primitives and strings. For other
 * types it creates an instance of T and fills each writable public property from the parameter of
 * the same name, compared without case, after passing the value through ConvertValue. ConvertValue
 * turns JSON tokens, strings and boxed numbers into a target type, trying
 * Globals.CustomJsonConverter before its built-in rules. The request-side GetObject assigns the
 * raw values without conversion.
 */
using LORRIVEX.Comms.AccessEngine.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace LORRIVEX.JsonAdapter.Helpers
{
    public static class TypeExtensions
    {
        public static T GetObject<T>(this AccessEngineResponse response)
        {
            T ret = default(T);
            var type = typeof(T);
            // Only CLR primitive types, such as int, bool and double, and string take this branch.
            if ((type.IsValueType && type.IsPrimitive) || type == typeof(string))
            {
                // ok, it is a primitive and maybe parsable
                if (response.Parameters != null)
                {
                    if (response.Parameters.Any(x => x.Key.Equals("Result", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The stored object is cast straight to T, so it must already be of
                        // exactly that type; with no Parameters or no Result entry, the default of
                        // T is returned.
                        ret = (T)response.Parameters.SingleOrDefault(x => x.Key.Equals("Result", StringComparison.InvariantCultureIgnoreCase)).Value;
                    }
                }
            }
            else if (type.IsClass || (type.IsValueType && !type.IsPrimitive))
            {
                // Classes need a public parameterless constructor; for structs the default value
                // is used.
                ret = Activator.CreateInstance<T>();
                // A struct is filled through one boxed copy, which becomes the result.
                object target = ret;
                if (response.Parameters != null)
                {
                    var properties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                    foreach (var property in properties)
                    {
                        if (property.CanWrite)
                        {
                            if (response.Parameters.Any(x => x.Key.Equals(property.Name, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                // Keys match property names ignoring case, e.g. a parameter
                                // 'deviceid' fills DeviceId; Single throws if two keys differ only
                                // in case.
                                var value = response.Parameters.Single(x => x.Key.Equals(property.Name, StringComparison.InvariantCultureIgnoreCase)).Value;
                                // Conversion runs outside the try, so a value ConvertValue cannot
                                // handle throws out of GetObject. A failure inside SetValue is
                                // swallowed and leaves that property at its default.
                                value = TypeExtensions.ConvertValue(value, property.PropertyType);
                                try
                                {
                                    property.SetValue(target, value, null);
                                }
                                catch { }
                            }
                        }
                    }
                }
                // Unboxes the filled copy; for classes this is the same instance.
                ret = (T)target;
            }

            return ret;
        }

        /// <summary>
        /// Tries, in order, a null value, an exact type match, LockerInfo subtype selection and
        /// JObject deserialisation. After those come the custom converter and then type-specific
        /// parsing; the first rule that applies gives the result.
        /// </summary>
        public static object ConvertValue(this object value, Type targetType)
        {
            object ret = null;
            // A new serializer is made on each call and carries the shared custom converter, so
            // ToObject also uses it for nested values.
            var converter = new Newtonsoft.Json.JsonSerializer();
            converter.Converters.Add(Globals.CustomJsonConverter);

            // see if nullable
            var nullableType = Nullable.GetUnderlyingType(targetType);
            // A Nullable target such as int? is reduced to int, so the string '5' converts to a
            // boxed int 5, and a null value returns null.
            if (nullableType != null)
            {
                targetType = nullableType;
            }
            // Numeric targets that are parsed through decimal below.
            var supportedTypes = new[] {
                typeof(byte),
                typeof(sbyte),
                typeof(int),
                typeof(uint),
                typeof(short),
                typeof(ushort),
                typeof(long),
                typeof(ulong),
                typeof(float),
                typeof(double),
                typeof(decimal),
            };
            if (value == null)
            {
                ret = null;
            }
            else if (value.GetType().Equals(targetType))
            {
                ret = value;
            }
            else if (targetType == typeof(LORRIVEX.Comms.Devices.DataCarriers.LockerInfo))
            {
                var valueObject = value as JObject;
                if (valueObject != null)
                {
                    var typeInfo = valueObject["TypeName"];
                    if (typeInfo != null)
                    {
                        if (String.Compare(typeInfo.ToString(), "MifareLockerInfo", ignoreCase: true) == 0)
                        {
                            targetType = typeof(LORRIVEX.Comms.Devices.DataCarriers.MifareLockerInfo);
                        }
                        else if (String.Compare(typeInfo.ToString(), "LegicLockerInfo", ignoreCase: true) == 0)
                        {
                            targetType = typeof(LORRIVEX.Comms.Devices.DataCarriers.LegicLockerInfo);
                        }
                        else if (String.Compare(typeInfo.ToString(), "LegicAdvantLockerInfo", ignoreCase: true) == 0)
                        {
                            targetType = typeof(LORRIVEX.Comms.Devices.DataCarriers.LegicAdvantLockerInfo);
                        }
                        else if (String.Compare(typeInfo.ToString(), "ISOLockerInfo", ignoreCase: true) == 0)
                        {
                            targetType = typeof(LORRIVEX.Comms.Devices.DataCarriers.ISOLockerInfo);
                        }
                        else
                        {
                            throw new Exception("TypeName field in LockerSegment contains invalid value '" + typeInfo.ToString() + "', possible values are: MifareLockerInfo, LegicLockerInfo, ISOLockerInfo");
                        }
                        // Deserialises into the concrete type chosen above rather than into
                        // LockerInfo itself.
                        ret = valueObject.ToObject(targetType, converter);
                    }
                    else
                    {
                        throw new Exception("LockerSegment does not contain TypeName field that is required to determine the type of the segment " +
                                            "(Mifare, Legic or Iso). Possible values are: MifareLockerInfo, LegicLockerInfo, ISOLockerInfo");
                    }
                }
                else
                {
                    throw new Exception("LockerSegment field does not contain an object.");
                }
            }
            else if (value is Newtonsoft.Json.Linq.JObject)
            {
                // Any other JSON object is deserialised straight into the target type.
                ret = (value as Newtonsoft.Json.Linq.JObject).ToObject(targetType, converter);
            }
            else
            {
                // see if there is a json converter for the current type
                if (Globals.CustomJsonConverter.CanConvert(targetType))
                {
                    // The custom converter may replace value with an already typed one, which the
                    // type test below then returns unchanged.
                    value = Globals.CustomJsonConverter.ConvertFromJsonValue(value, targetType);
                }

                if (targetType.Equals(value.GetType()))
                {
                    ret = value;
                }
                else if (targetType.IsEnum)
                {
                    // Enum names match ignoring case, and a numeric string such as '2' also
                    // parses, to that underlying value.
                    ret = Enum.Parse(targetType, value.ToString(), true);
                }
                else if (supportedTypes.Contains(targetType))
                {
                    // Parsed as decimal in the current culture and then converted. E.g. '42' gives
                    // 42 for an int target, '3.7' gives 4 because the decimal-to-int conversion
                    // rounds, and values outside the target range throw OverflowException.
                    ret = Convert.ChangeType(decimal.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture), targetType, System.Globalization.CultureInfo.CurrentCulture);
                }
                else if (targetType == typeof(bool))
                {
                    // Accepts 'true' or 'false' in any case, with surrounding whitespace allowed;
                    // anything else throws FormatException.
                    ret = bool.Parse(value.ToString());
                }
                else if (targetType == typeof(DateTime))
                {
                    // Uses the current culture's date format.
                    ret = DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture);
                }
                else if (targetType == typeof(string))
                {
                    ret = value.ToString();
                }
                else if (targetType == typeof(string[]))
                {
                    // A JSON array becomes the ToString of each element, a string array passes
                    // through, and any other value throws.
                    var jArray = value as Newtonsoft.Json.Linq.JArray;
                    var array = value as string[];
                    string[] items = null;
                    if (jArray != null)
                    {
                        items = new string[jArray.Count];
                        int i = 0;
                        foreach (var el in jArray)
                        {
                            items[i] = el.ToString();
                            i++;
                        }
                    }
                    else if (array != null)
                    {
                        items = array;
                    }
                    else
                    {
                        throw new Exception("Unknown array type");
                    }
                    ret = items;
                }

                else if (targetType == typeof(Guid))
                { ret = Guid.Parse(value.ToString()); }
                else if (targetType == typeof(object))
                {
                    // An object target takes the value as it is, so JSON tokens stay as JTokens.
                    ret = value;
                }
                else if (value.GetType().IsSubclassOf(targetType))
                {
                    // Only strict subclasses reach here, since an equal type was returned above.
                    ret = value;
                }
                else if (value is Newtonsoft.Json.Linq.JToken)
                {
                    // Remaining JSON tokens, such as arrays for list targets, are deserialised
                    // with the serializer.
                    ret = (value as Newtonsoft.Json.Linq.JToken).ToObject(targetType, converter);
                }
                else
                {
                    // Last resort for other IConvertible values; anything else makes ChangeType
                    // throw.
                    ret = Convert.ChangeType(value, targetType);
                }
            }
            return ret;
        }

        /// <summary>
        /// Creates T and fills writable public properties from Parameters using ContainsKey and the
        /// indexer, so matching follows the dictionary's own key comparison. Values are assigned
        /// raw, without ConvertValue. A value of the wrong type makes SetValue fail, and that
        /// property silently keeps its default.
        /// </summary>
        public static T GetObject<T>(this AccessEngineRequest request)
        {
            T ret = default(T);
            ret = Activator.CreateInstance<T>();
            // Boxed once, so struct targets are filled in place and that same copy is returned.
            object target = ret;
            if (request.Parameters != null)
            {
                var properties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                foreach (var property in properties)
                {
                    if (property.CanWrite)
                    {
                        if (request.Parameters.ContainsKey(property.Name))
                        {
                            try
                            {
                                property.SetValue(target, request.Parameters[property.Name], null);
                            }
                            catch { }
                        }
                    }
                }
            }

            return (T)target;
        }
    }
}
