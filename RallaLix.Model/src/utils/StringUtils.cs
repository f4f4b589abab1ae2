/*
 * Static string helpers for the model: emptiness and membership checks, ASCII and lowercase-hex
 * byte conversion, data-contract XML and JSON serialization with a surrogate, binary serialization
 * wrapped in Base64, regex-based trimming of user and network names, URL query parsing and path
 * shaping, and checks for IP addresses, e-mail addresses, user names and passwords. Each serialize
 * and deserialize pair builds a fresh serializer per call through a private factory, passing the
 * caller's known types and a new surrogate of type T2. The deserializers swallow every exception
 * and return default(T), so callers must treat a null or default result as failure. The regex
 * helpers likewise return an empty string or false instead of throwing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text.RegularExpressions;



namespace RallaLix.Model.utils
{

	public static class StringUtils
	{

		#region Static Fields
		/// <summary>
		/// One shared encoder; by default, characters outside 7-bit ASCII are encoded as '?'.
		/// </summary>
		private static ASCIIEncoding asciiEncoding = new ASCIIEncoding();
		/// <summary>
		/// Inclusive upper bound used by VerifyUserName: a 250-character id passes and a
		/// 251-character id fails.
		/// </summary>
		private const int MaxLengthName = 250;
		/// <summary>
		/// Maximum length of a password.
		/// </summary>
		private const int MaxLengthPass = 20;
		/// <summary>
		/// Minimum length of a password.
		/// </summary>
		private const int MinLengthPass = 6;
		#endregion

		#region Helper Methods

		/// <summary>
		/// Provides basic sanity checking for strings. Returns true if the string is null or its length is equal to 0.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static bool IsEmpty(String s)
		{
			return (s == null) || (s.Length == 0);
		}

		/// <summary>
		/// Converts an input string to an ascii byte array.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static byte[] ToASCIIByteArray(String s)
		{
			// Null input throws ArgumentNullException, and any non-ASCII character becomes '?'.
			return asciiEncoding.GetBytes(s);
		}

		/// <summary>
		/// Converts a byte array to an ascii string.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static String FromASCIIByteArray(byte[] bytes)
		{
			return asciiEncoding.GetString(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Find a string, needle, in an array of strings, haystack. Return true if found.
		/// </summary>
		/// <param name="haystack"></param>
		/// <param name="needle"></param>
		/// <returns></returns>
		public static bool Contains(String[] haystack, String needle)
		{
			// An empty needle is never found, even when the haystack holds an empty string.
			if ((haystack == null) || (haystack.Length < 1) || (IsEmpty(needle)))
				return false;

			// The comparison is ordinal and case-sensitive, and a null element in haystack throws
			// when it is reached.
			foreach (String value in haystack)
				if (value.Equals(needle)) return true;
			return false;
		}

		public static String Replace(String sourceString, String oldString, String newString)
		{
			// Replaces every occurrence; a null sourceString or an empty oldString throws.
			String output = sourceString.Replace(oldString, newString);
			return output;
		}

		/// <summary>
		/// The method provides to save data in the form of xml string to stream. In this case using wellknown types
		/// </summary>
		/// <typeparam name="T">class that is used for serialization</typeparam>
		/// <param name="fs">a stream to save the data</param>
		/// <param name="data">serialized class</param>
		public static void XmlSerialize<T,T2>(Stream fs, T data, Type[] wellknown) where T: new() where T2 : IDataContractSurrogate, new()
		{
			// Built for the runtime type of data rather than for T, so a derived instance is
			// written with its own contract; data must not be null.
			DataContractSerializer dcSerializer = CreateXmlSerializer<T2>(data.GetType(), wellknown);
			dcSerializer.WriteObject(fs, data);
		}
		/// <summary>
		/// The method provides to read out class data from the stream
		/// </summary>
		/// <typeparam name="T">class that is used for deserialization</typeparam>
		/// <param name="fs">stream with data</param>
		/// <returns>deserialized class</returns>
		public static T XmlDeserialize<T,T2>(Stream fs, Type[] wellknown) where T: new() where T2 : IDataContractSurrogate, new()
		{
			T obj = default(T);
			try
			{
				// Uses typeof(T), so the stream must hold T's contract or one of the wellknown
				// types.
				DataContractSerializer dcSerializer = CreateXmlSerializer<T2>(typeof(T), wellknown);
				obj = (T)dcSerializer.ReadObject(fs);
			}
			catch
			{}
			// Reached with default(T), null for reference types, whenever reading failed for any
			// reason, because the catch above discards the exception.
			return obj;
		}

		/// <summary>
		/// The method provides to save data in the form of json string to stream. In this case using wellknown types
		/// </summary>
		/// <typeparam name="T">class that is used for serialization</typeparam>
		/// <param name="fs">a stream to save the data</param>
		/// <param name="data">serialized class</param>
		public static void JsonSerialize<T, T2>(Stream fs, T data, Type[] wellknown) where T: new() where T2 : IDataContractSurrogate, new()
		{
			// Built for the runtime type of data, as in XmlSerialize; data must not be null.
			DataContractJsonSerializer dcSerializer = CreateJsonSerializer<T2>(data.GetType(), wellknown);
			dcSerializer.WriteObject(fs, data);
		}
		/// <summary>
		/// The method provides to read out class data from the stream
		/// </summary>
		/// <typeparam name="T">class that is used for deserialization</typeparam>
		/// <param name="fs">stream with data</param>
		/// <returns>deserialized class</returns>
		public static T JsonDeserialize<T, T2>(Stream fs, Type[] wellknown) where T: new() where T2 : IDataContractSurrogate, new()
		{
			T obj = default(T);
			try
			{
				DataContractJsonSerializer dcSerializer = CreateJsonSerializer<T2>(typeof(T), wellknown);
				obj = (T)dcSerializer.ReadObject(fs);
			}
			catch
			{}
			// Any failure, including malformed JSON, is swallowed and default(T) is returned.
			return obj;
		}

		/// <summary>
		/// The method serializes an instance to base64 string.
		/// </summary>
		/// <typeparam name="T">class that is used for serialization</typeparam>
		/// <param name="data">instance of serializable class</param>
		/// <returns>Base64 string, else string.Empty for a null instance</returns>
		public static string ToBase64String<T>(this T data) where T: new()
		{
			// Null data gives an empty byte array, which encodes to an empty string.
			return Convert.ToBase64String(SerializeObject(data));
		}

		/// <summary>
		/// The method deserializes a Base64 string to an instance
		/// </summary>
		/// <typeparam name="T">class that is used for deserialization</typeparam>
		/// <param name="sourceString">Base64 string</param>
		/// <returns>Return an instance, else for empty data a default instance </returns>
		public static T FromBase64String<T>(this string sourceString) where T: new()
		{
			// An empty string decodes to zero bytes, so DeserializeObject returns a fresh T; text
			// that is not valid Base64 throws FormatException.
			return DeserializeObject<T>(Convert.FromBase64String(sourceString));
		}

		public static string FromByteArrayToX2(byte[] data)
		{
			StringBuilder byteArrayStr = new StringBuilder();
			foreach (Byte b in data)
			{
				// Each byte becomes two lowercase hex digits, e.g. {0x0A, 0xFF} gives "0aff".
				byteArrayStr.Append(b.ToString("X2").ToLower());
			}// for
			return byteArrayStr.ToString();
		}


		public static byte[] ToByteArrayFromX2(string data)
		{
			// Reads two characters per byte, the inverse of FromByteArrayToX2, e.g. "0aff" gives
			// {0x0A, 0xFF}. An odd length makes the last Substring throw
			// ArgumentOutOfRangeException, and non-hex characters throw FormatException.
			byte[] byteArray = new byte[data.Length / 2];
			int i = 0;
			for (int c = 0; c < data.Length; c += 2)
			{
				byteArray[i] = Convert.ToByte(data.Substring(c, 2), 16);
				i++;
			}
			return byteArray;
		}


		/// <summary>
		/// Removes all control characters '/0' from end of string
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string RemoveEndOfStr(string data)
		{
			int count = 0;
			// Counts trailing '\0' characters from the end and stops at the first other character,
			// e.g. "ab\0\0" gives count 2 and returns "ab". The loop stops before index 0, so
			// "\0\0" becomes "\0".
			for (int i = data.Length - 1; i > 0; i--)
			{
				if (data[i] == '\0')
				{
					count++;
				}
				else
				{
					break;
				}
			}//for

			if (count > 0)
			{
				return data.Remove(data.Length - count, count);
			}
			return data;
		}


		// <summary>
		// Leave only main part of hostnme 
		// </summary>
		// <returns></returns>
		public static string TruncateUserID(this string userId)
		{
			// Find last sequence of digits with length not less then 12 and ntName contain the only sequence.
			string pttr = @"\.*(_+([0-9a-zA-Z]{12,}))$";
			// Matches underscores followed by 12 or more letters or digits at the end of the
			// trimmed id, plus any dots just before them, e.g. "host_0123456789AB" yields
			// "_0123456789AB".
			string prsUser = ParsHostName(userId.Trim(), pttr);
			if (IsEmpty(prsUser)) return userId;
			// Removes every occurrence of the matched suffix from the untrimmed id, so
			// "host_0123456789AB" becomes "host".
			return userId.Replace(prsUser, "");
		}

		/// <summary>
		/// Parse network name
		/// If  ntName contains more than one sequence we need to remove the last sequence 
		/// because ntName025743845269 may be exchanged ntName0438452695. 
		/// So, we remove the last sequence and repeat out operation.
		/// </summary>
		/// <param name="ntName"></param>
		/// <returns></returns>
		public static string TruncateNetworkName(string ntName)
		{
			// Find last sequence of digits with length not less then 12.
			string pttr = @"\.*(_+[0-9a-zA-Z]{12,}).*?";
			// The pattern has no end anchor, so it finds the first underscore run followed by 12
			// or more letters or digits anywhere; the lazy trailing .*? adds nothing to the match.
			string prsNt = ParsHostName(ntName.Trim(), pttr);
			if (IsEmpty(prsNt)) return ntName;
			// If network name contains more than one sequence we need to remove the last sequence 
			// because ntName025743845269 may be exchanged ntName0438452695.
			// So, we remove the last sequence and repeat our operation.
			ntName = ntName.Replace(prsNt, "");
			// Recurses until no such run remains, e.g. "net_0123456789AB_ABCDEFGHIJKL" loses one
			// suffix per call and ends as "net".
			return TruncateNetworkName(ntName.Trim());
		}


		/// <summary>
		/// Parses an url string and returns a list url parameters
		/// </summary>
		/// <paramref name="url"/>
		public static Dictionary<string, string> ParseURL(string url)
		{
			// Splits on '?' and parses every piece, including the text before the first '?', as
			// '&'-separated pairs; a later duplicate key overwrites an earlier one. E.g.
			// "page?a=1&b=2" gives {"page": "", "a": "1", "b": "2"}.
			Dictionary<string, string> prms = new Dictionary<string, string>();
			string[] subURLs = url.Split(new char[] { '?' });
			if (subURLs.Length >= 1)
			{
				foreach (string sub in subURLs)
				{
					ParseSubURL(prms, sub);
				}
			}
			return prms;
		}
		private static void ParseSubURL(Dictionary<string, string> prms, string source)
		{
			// An empty source splits into one empty item, which stores the empty key with an empty
			// value.
			string[] subValues = source.Split(new char[] { '&' });
			if (subValues.Length > 1)
			{
				string[] pair;
				foreach (string sub in subValues)
				{
					pair = SplitURLParams(sub);
					prms[pair[0]] = pair[1];
				}
			}
			else if (subValues.Length == 1)
			{
				string[] pair = SplitURLParams(subValues[0]);
				prms[pair[0]] = pair[1];
			}
		}
		/// <summary>
		/// Returns key/value pair
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		private static string[] SplitURLParams(string param)
		{
			string[] pair = new string[2];
			// Only the text between the first and second '=' is kept as the value, so "a=b=c"
			// gives "b"; with no '=', the value is empty.
			string[] kv = param.Split(new char[] { '=' });
			if (kv.Length > 1)
			{
				pair[0] = kv[0]; pair[1] = kv[1];
			}
			else
			{
				pair[0] = kv[0]; pair[1] = string.Empty;
			}
			return pair;
		}


		public static string PrepareURL(this string url)
		{
			if (!IsEmpty(url))
			{
				Configuration.ToConsole("Incoming URL '{0}'", url);
				url = url.Replace("RallaLix.Model:", "").Replace("leaf:", "").Replace("/", "\\");
				url = string.Format(@"\{0}", url.Replace(@"\\", @"\"));
				if (url.IndexOf(@"\\") == -1)
				{
					url = string.Format(@"\{0}", url);
				}
				// Searching from the last index only tests the final character, so at most one
				// trailing backslash is dropped.
				if (url.IndexOf(@"\", url.Length - 1) != -1)
				{
					url = url.Remove(url.Length - 1, 1);
				}
				Configuration.ToConsole("Processed URL '{0}'", url);
			}
			return url;
		}


		/// <summary>
		/// Searches by pattern in hostname 
		/// </summary>
		/// <param name="hostname">Host name</param>
		/// <param name="pattern">Regular expression pattern</param>
		/// <returns>in case of match returns parsed string, else - empty string </returns>
		private static string ParsHostName(string hostname, string pattern)
		{
			try
			{
				// A new compiled regex is built on every call, and any exception from building or
				// matching is swallowed so that the empty string is returned.
				Regex re = new Regex(pattern, RegexOptions.Compiled |
					RegexOptions.CultureInvariant |
					RegexOptions.IgnoreCase |
					RegexOptions.Multiline);
				if (re != null)
				{
					// Only the first match is returned.
					Match mt = re.Match(hostname, 0);
					if (mt.Success)
					{
						return mt.Value;
					}
				}
			}
			catch (Exception)
			{ }
			return string.Empty;
		}

		public static string IPPattern
		{
			get
			{
				// Each octet group accepts 0 to 255 between word boundaries; the pattern is not
				// anchored, so it also matches an address inside longer text.
				return @"\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b";
			}
		}

		public static bool VerifyIP(string ip)
		{
			return Regex.Match(ip, IPPattern).Success;
		}

		public static string GetIP(string source)
		{
			try
			{
				// Returns the first address found in source, or the empty string when there is
				// none or matching throws.
				Regex re = new Regex(IPPattern, RegexOptions.Compiled |
					RegexOptions.CultureInvariant |
					RegexOptions.IgnoreCase |
					RegexOptions.Multiline);
				if (re != null)
				{
					Match mt = re.Match(source, 0);
					if (mt.Success)
					{
						return mt.Value;
					}
				}
			}
			catch (Exception)
			{ }
			return string.Empty;
		}


		public static bool IsFileShare(string url)
		{
			try
			{
				string pttr = @"(\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b).(\S)+";
				Regex reIP = new Regex(pttr, RegexOptions.Compiled |
					RegexOptions.CultureInvariant |
					RegexOptions.IgnoreCase |
					RegexOptions.Multiline);
				if (reIP != null)
				{
					Match mt = reIP.Match(url, 0);
					return mt.Success;
				}
			}
			catch (Exception e)
			{
				Configuration.ToConsole("StringUtils.IsFileShare, Exception: {0}", e.Message);
			}
			return false;
		}

		public static string EmailPattern
		{
			get
			{
				return @"^(?<name>[_a-zA-Z0-9-]+(\.[_a-zA-Z0-9-]+)*)@(?<domain>[a-zA-Z0-9-]+(\.[a-zA-Z0-9-]+)*(\.[a-zA-Z]{2,4}))$";

			}
		}

		public static bool VerifyEmail(string email)
		{
			return Regex.Match(email, EmailPattern).Success;
		}

		public static string InvalidUserIdSymbols
		{
			get
			{
				// In this verbatim string "" is one double-quote character, and the final space
				// means ids with spaces are rejected.
				return @"\/|,=*+[];:""<>?%()!^~`#& ";
			}
		}

		public static bool VerifyUserName(string userId)
		{
			char[] invalidchars = StringUtils.InvalidUserIdSymbols.ToCharArray();
			// Rejects any listed symbol or a length over MaxLengthName; an empty id passes.
			if (userId.IndexOfAny(invalidchars) != -1)
				return false;
			if (userId.Length > MaxLengthName)
				return false;
			return true;
		}

		public static string InvalidPasswordSymbols
		{
			get
			{
				return @"\/|,=[];:""<>()";
			}
		}

		public static bool VerifyPassword(string password)
		{
			char[] invalidchars = StringUtils.InvalidPasswordSymbols.ToCharArray();
			if (password.IndexOfAny(invalidchars) != -1)
				return false;
			// Lengths from MinLengthPass to MaxLengthPass inclusive pass, so 6 and 20 characters
			// pass and 5 and 21 fail.
			if ((password.Length < MinLengthPass) || (password.Length > MaxLengthPass))
				return false;
			return true;
		}

		public static string GetRemotePassword(string template)
		{
			// The result is template between a fixed prefix and a fixed suffix.
			return string.Format("!+fb{0}_!",template);
		}


		private static byte[] SerializeObject<T>(T data)  where T: new()
		{
			if (data == null)
			{
				// A null instance serializes to an empty array, which DeserializeObject maps back
				// to a new T.
				return new byte[] { };
			}
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream();
			// The runtime type must be marked serializable, or BinaryFormatter throws.
			bf.Serialize(ms, data);
			return ms.ToArray();
		}

		private static T DeserializeObject<T>(byte[] data)  where T: new()
		{
			if (data == null || data.Length == 0)
			{
				// For empty input, reference types get a fresh new T() instead of null, and value
				// types get their default value.
				return default(T) == null ? new T() : default(T);
			}
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream(data);
			return (T)bf.Deserialize(ms);
		}


		private static DataContractSerializer CreateXmlSerializer<T>(Type dtType, Type[] wellknown) where T : IDataContractSurrogate, new()
		{
			// Reference-type surrogates are created with new T(); value-type surrogates use their
			// default value.
			T surrogate = default(T) == null ? new T() : default(T);
			// The root element is always named Options with an empty namespace, whatever the type.
			// Object references are preserved, so shared and cyclic references round-trip;
			// extension data is ignored; and the object-graph limit is effectively removed.
			DataContractSerializer dcSerializer = new DataContractSerializer(dtType, "Options", "", wellknown, int.MaxValue, true, true, surrogate);
			return dcSerializer;
		}

		private static DataContractJsonSerializer CreateJsonSerializer<T>(Type dtType, Type[] wellknown) where T : IDataContractSurrogate, new()
		{
			T surrogate = default(T) == null ? new T() : default(T);
			// Unlike the XML serializer, this one keeps extension data and does not force type
			// information into the output.
			DataContractJsonSerializer dcSerializer = new DataContractJsonSerializer(dtType, wellknown, int.MaxValue, false, surrogate, false);
			return dcSerializer;
		}
		#endregion
	}



}
