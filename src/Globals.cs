/*
 * Gives the JSON layer one shared converter that writes encodings, enums, byte arrays and IP
 * addresses as strings and reads those strings back. Encodings go out as "UTF-16", "UTF-32",
 * "UTF-8", "UTF-7" or a numeric code page, enums as their names, byte arrays as 0x-prefixed hex
 * and addresses in IPAddress text form. ReadJson reverses each of these through
 * ConvertFromJsonValue.
 */
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System;

namespace LORRIVEX.JsonAdapter
{
    public static class Globals
    {
        public static JsonParameterConverter CustomJsonConverter { get; private set; }

        static Globals()
        {
            CustomJsonConverter = new JsonParameterConverter();
        }
    }
    public class JsonParameterConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Encoding) || objectType.IsSubclassOf(typeof(Encoding)) || objectType.IsEnum || objectType == typeof(byte[]) || objectType == typeof(IPAddress);
        }

        /// <summary>
        /// Only Encoding and IPAddress map to string; enums and byte arrays keep their own type
        /// here, even though WriteJson writes them as strings.
        /// </summary>
        public void ConvertParameterTypeToJsonType(Type objectType, out Type jsonType)
        {
            jsonType = objectType;
            if (objectType == typeof(Encoding) || objectType.IsSubclassOf(typeof(Encoding)))
            {
                jsonType = typeof(string);
            }
            else if (objectType == typeof(IPAddress))
			{
				jsonType = typeof(string);
			}
        }

        public object ConvertFromJsonValue(object value, Type objectType)
        {
            object ret = value;
			if (objectType == typeof(Encoding) || objectType.IsSubclassOf(typeof(Encoding)))
			{
				if(value is Encoding)
				{
					ret = value;
				}
				else
				{
					// Names are matched exactly and case-sensitively, so "utf-8" falls through to
					// the code-page parse and, not being a number, throws "Invalid encoding
					// specified".
					string codePage = value.ToString();
					if(codePage.Equals("UTF-16"))
					{
						ret = Encoding.Unicode;
					}
					else if(codePage.Equals("UTF-32"))
					{
						ret = Encoding.UTF32;
					}
					else if(codePage.Equals("UTF-8"))
					{
						ret = Encoding.UTF8;
					}
					else if(codePage.Equals("UTF-7"))
					{
						ret = Encoding.UTF7;
					}
					else
					{
						int p;
						bool canConvert = Int32.TryParse(codePage, out p);
						if(canConvert)
						{
							ret = Encoding.GetEncoding(p);
							if(ret == null)
							{
								throw new Exception("Invalid code page specified");
							}
						}
						else
						{
							throw new Exception("Invalid encoding specified");
						}
					}
				}
			}
			else if (objectType.IsEnum)
			{
				// The third argument makes the match ignore case, so "open" parses to a member
				// named Open.
				ret = Enum.Parse(objectType, value.ToString(), true);
			}
			else if(objectType == typeof(byte[]))
			{
				// The JSON value must be a string here; a null value yields a null array.
				ret = GetByteArrayFromHexString((string)value);
			}
			else if(objectType == typeof(IPAddress))
			{
                ret = IPAddress.Parse(value.ToString());
			}
            return ret;
        }

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return ConvertFromJsonValue(reader.Value, objectType); 
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Encoding encoding = value as Encoding;
			if(encoding != null)
			{
				// Encoding has no == overload, so these are reference comparisons against the
				// shared static instances; any other instance, including a separately created
				// UTF-8 encoding, is written by its code page instead.
				if(encoding == Encoding.Unicode)
				{
					writer.WriteValue("UTF-16");
				}
				else if(encoding == Encoding.UTF32)
				{
					writer.WriteValue("UTF-32");
				}
				else if(encoding == Encoding.UTF8)
				{
					writer.WriteValue("UTF-8");
				}
				else if(encoding == Encoding.UTF7)
				{
					writer.WriteValue("UTF-7");
				}
				else if(encoding == Encoding.ASCII)
				{
					// ASCII is written by its own code page, which reads back through the
					// numeric code page branch.
					writer.WriteValue(encoding.CodePage.ToString());
				}
				else
				{
					// For example, an encoding whose CodePage is 1252 is written as "1252", which
					// ConvertFromJsonValue parses and hands to Encoding.GetEncoding.
					writer.WriteValue(encoding.CodePage.ToString());
				}
			}
			else if(value.GetType().IsEnum)
			{
				writer.WriteValue(value.ToString());
			}
			else if(value.GetType() == typeof(byte[]))
			{
				writer.WriteValue(GetHexStringFromByteArray((byte[])value));
			}
			else if(value.GetType() == typeof(IPAddress))
			{
				writer.WriteValue((value as IPAddress).ToString());
			}
		}

		/// <summary>
		/// Null or empty input returns null; otherwise the text must begin with 0x in either letter
		/// case. "0x" alone gives an empty array, and an odd digit count gets a leading zero, so
		/// "0xABC" becomes "0ABC" and yields { 0x0A, 0xBC }. Non-hex characters make Convert.ToByte
		/// throw a FormatException.
		/// </summary>
		private byte[] GetByteArrayFromHexString (string hexString)
		{
			byte[] ret = null;
			if (hexString != null && hexString.Length > 0) 
			{
				if(!hexString.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				{
					throw new Exception("Hex string must start with '0x'");
				}
				hexString = hexString.Substring (2);
				
				if (hexString != null) 
				{
					if (hexString.Length > 0) 
					{
						try 
						{
							if(hexString.Length % 2 != 0)
							{
								hexString = "0" + hexString;
							}
							ret = new byte[hexString.Length/2];
							int count = 0;
							int retCounter = 0;
							while(count < hexString.Length)
							{
								if(count+1 < hexString.Length)
								{
									ret[retCounter] = Convert.ToByte(hexString.Substring(count, 1)+hexString.Substring(count + 1, 1), 16);
										count++;
								}
								else
								{
									ret[retCounter] = Convert.ToByte(hexString.Substring(count, 1), 16);
								}
								count++;
								retCounter++;
							}							
						} 
						catch (Exception ex)
						{
							throw ex;
						}
					}
					else
					{
						ret = new byte[0];
					}
				}
			}
			return ret;
		}

		private string GetHexStringFromByteArray (byte[] data)
		{
			string ret = "";
			// BitConverter gives dash-separated pairs such as "0A-BC"; removing the dashes and
			// prefixing 0x yields "0x0ABC", and an empty array gives "0x", which reads back as an
			// empty array.
			ret = BitConverter.ToString(data);
			ret = "0x"+ret.Replace("-", string.Empty);
			return ret;
		}
	}
}
