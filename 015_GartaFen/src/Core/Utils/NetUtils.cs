using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.IO;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Collections;
using System.Net;

using System.Web;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// Static helpers that flatten script state into name=value strings, decode UTF-8 buffers, find
	/// a local IPv4 address and drain a socket.
	/// </summary>
	public class NetUtils
	{
		/// <summary>
		/// Convert a Easel Object (like a SripCollection, or a StateGroup) into a Query String (the part of a URL after the ?)
		/// All the values in the object are checked for their children (and the childrens children)
		/// </summary>
		/// <param name="Object">the Object to convert</param>
		/// <returns> the QueryString</returns>
		public static string StateVariablesToQueryString(BaseScriptCollection Object)
		{
			StringBuilder queryString = new StringBuilder();

			if (Object != null)
			{
				// Groups come back in this flat list alongside their children, so nested variables
				// are reached without recursing here.
				IScriptObject[] objects = ScriptUtils.ScriptObjectUtils.GetChildObjectsRecursive(Object);
				
				//go through each IScriptObject being converted
				foreach (IScriptObject scriptObject in objects)
				{
					// Groups are skipped because their members already appear in the flattened
					// list; appending them would add an empty "&" pair.
					if (!(scriptObject is GartaFen.State.StateGroup))			//if its not a group itself
					{
						if (scriptObject is GartaFen.State.BaseVariable)		//if its a state variable add it to the query string
						{
							GartaFen.State.BaseVariable variable = (GartaFen.State.BaseVariable)scriptObject;
							queryString.Append(variable.Name);
							queryString.Append("=");
							// The value goes in through its own ToString, with no escaping, so an
							// "&" or "=" inside a value splits the pair when read back.
							queryString.Append(variable.ValueObject);
						}

						if (scriptObject is GartaFen.Library.GenericNamedList)	 
						{
							// This is a GenericNamedList - so append the name and value pairs as
							// per a normal name value pair.
							GartaFen.Library.GenericNamedList namedList = (GartaFen.Library.GenericNamedList)scriptObject;
							int i = 0;
							for (; i<namedList.Length; i++)
							{
								queryString.Append(namedList.GetNameInOrder(i).ToString());
								queryString.Append("=");
								queryString.Append(namedList.GetEntryInOrder(i).ToString());
								queryString.Append("&");
							}
							// Only trim when a pair was written; an empty list leaves no "&" of
							// its own, and the outer "&" added below is the one that gets trimmed.
							if (i > 0)
							{
								queryString.Remove(queryString.Length-1, 1);	// remove the last &
							}
						}
						// Every non-group object adds a separator, including objects that are
						// neither variables nor lists, which leaves "&&" runs in the output.
						queryString.Append("&");		//multiple variables are separated by &
					}
				}
			}
			if (queryString.Length > 0)
			{
				// Drops the trailing separator; for a and b this turns "a=1&b=2&" into "a=1&b=2".
				queryString.Remove(queryString.Length-1, 1);	// remove the last &
			}
			// Only spaces are escaped, so "my name=x y" becomes "my+name=x+y"; every other
			// character passes through unchanged.
			return UrlEncodeSpacesForPost(queryString.ToString());
		}


		/// <summary>
		/// decided it was easier just to do a find and replace rather than handle all the utf etc
		///</summary>
		internal static string UrlEncodeSpacesForPost(string str)
		{
			// replace the token space with the escaped + (for posting)
			if (str != null  &&  str.IndexOf(' ') >= 0)
			{
				// Plus is the form-encoding for a space, so the receiving side must decode "+"
				// back to a space.
				str = str.Replace(" ", "+");
			}
			return str;
		}


		/// <summary>
		/// Convert a Easel Object (like a SripCollection, or a StateGroup) into a Form Post (where the name value pairs are separated by &amp; and spaces are left as they are)
		/// All the values in the object are checked for their children (and the childrens children)
		/// </summary>
		/// <param name="Object">the Object to convert</param>
		/// <returns> the QueryString</returns>
		public static string StateVariablesToFormPost(BaseScriptCollection Object)
		{
			// Same walk as StateVariablesToQueryString; the two differ only in the final space
			// encoding, so changes to one should be mirrored in the other.
			StringBuilder queryString = new StringBuilder();

			if (Object != null)
			{
				IScriptObject[] objects = ScriptUtils.ScriptObjectUtils.GetChildObjectsRecursive(Object);
				//go through each IScriptObject being converted
				foreach (IScriptObject scriptObject in objects)
				{
					if (!(scriptObject is GartaFen.State.StateGroup))			//if its not a group itself
					{
						if (scriptObject is GartaFen.State.BaseVariable)		//if its a state variable add it to the query string
						{
							GartaFen.State.BaseVariable variable = (GartaFen.State.BaseVariable)scriptObject;
							queryString.Append(variable.Name);
							queryString.Append("=");
							queryString.Append(variable.ValueObject);
						}

						if (scriptObject is GartaFen.Library.GenericNamedList)	 
						{
							// This is a GenericNamedList - so append the name and value pairs as
							// per a normal name value pair.
							GartaFen.Library.GenericNamedList namedList = (GartaFen.Library.GenericNamedList)scriptObject;
							int i = 0;
							for (; i<namedList.Length; i++)
							{
								queryString.Append(namedList.GetNameInOrder(i).ToString());
								queryString.Append("=");
								queryString.Append(namedList.GetEntryInOrder(i).ToString());
								queryString.Append("&");
							}
							if (i > 0)
							{
								queryString.Remove(queryString.Length-1, 1);	// remove the last &
							}
						}
						queryString.Append("&");		//multiple variables are separated by &
					}
				}
			}
			if (queryString.Length > 0)
			{
				queryString.Remove(queryString.Length-1, 1);	// remove the last &
			}
			// Spaces are left as they are, unlike the query string form.
			return queryString.ToString();
		}

		/// <summary>
		/// Decodes at most length bytes, clamped to the buffer size; when dropTheBom is set, a
		/// leading EF BB BF is skipped and not counted as text.
		/// </summary>
		public static string UTF8ByteArrayToString(byte[] characters, bool dropTheBom, int length)			
		{		
			// If the Utf-8 Encoding is created has  BOM handling set to TRUE then its possible that GetString may 
			// return a string containing a byte sequence 0xEF BB BF - the Byte Order Mark.  For subsequent manipulation 
			// of the string, it's preferable to detect and eliminate it.


			// To force the UTF8Encoding not to handle the BOM convert to UTF8 as follows
			UTF8Encoding utf8Encoding = new UTF8Encoding(!dropTheBom);						
			string result = "";
			
			// If the number of bytes to interpret from the buffer is greater than the available number of bytes
			// then use the max available.
			if (length > characters.Length)
			{
				// Clamping stops GetString throwing when the caller passes a length larger than
				// the buffer.
				length = characters.Length;
			}
			// If there are at least three bytes, attempt to detect the BOM byte sequence
			if (characters.Length >= 3)
			{
				
				// If the BOM exists In the UTF8 encoding then utf8Encoding.GetString will return the string 
				// without the BOM characters.
				if (dropTheBom && characters[0] == 0xef && characters[1] == 0xbb && characters[2] == 0xbf)						
				{
					// Get the string
					result = utf8Encoding.GetString(characters,	3, length-3);	
				}
			}
			// If the string is still black, then let's get it
			if (result == "")
				result = utf8Encoding.GetString(characters,	0, length);			

			// A buffer whose BOM is followed by nothing decodes to "" first and is then decoded
			// again from offset 0, so the result includes the BOM.
			return result;						
		}  // UTF8ByteArrayToString



		/// <summary>
		/// convert the Query String to a NamedCollection object
		/// </summary>
		/// <param name="result">the result</param>
		/// <returns>a hashtable of the query string</returns>
		public static System.Collections.Hashtable queryStringToHashtable(string result)
		{
			System.Collections.Hashtable resultTable = new System.Collections.Hashtable();

			// Split on a null string throws, so callers must pass a non-null string.
			string[] variables = result.Split('&');		//get the variables

			foreach (string s in variables)
			{
				string[] nameValue = s.Split('=');		//each variable is split into its name value pairs
				// Pairs with no "=" or with more than one are dropped silently, so a value
				// containing "=" is lost.
				if (nameValue.Length == 2)
				{
					// Hashtable.Add throws on a repeated name, so a string like "a=1&a=2" fails
					// rather than keeping either value. Name and value are decoded only now that
					// they are split off, so an encoded '&' or '=' stays in them and '+' is a space.
					resultTable.Add(System.Net.WebUtility.UrlDecode(nameValue[0]), System.Net.WebUtility.UrlDecode(nameValue[1]));
				}
			}
			return resultTable;
		}


		/// <summary>
		///  Gets the first IP Address obtained by this DNS
		///  i.e    10.0.0.1 (where the c## device is a mobile telephone)
		///         169.254.94.83 (where the c## device has an ethernet adaptor)
		/// </summary>
		public static string FirstIPAddress
		{
			get
			{
				// Returned when every address is loopback, link-local or IPv6.
				string result = "0.0.0.0";
				string hostName = System.Net.Dns.GetHostName();
				// GetHostEntry can throw a SocketException when the host name does not resolve;
				// nothing here catches it.
				System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(hostName);

				// Ignore loopbacks, and IPv6 addresses (for now).
				string ipAddress;

				foreach (IPAddress ip in hostEntry.AddressList)
				{
					ipAddress = ip.ToString();

					// Note that this does not guarantee to select the
					// adaptor, or IP Address assigned to an adaptor
					// we explicitly wish to use in this device... but the
					// chances are pretty good that it will.
					if (!ipAddress.StartsWith("127.0.0") &&
						!ipAddress.StartsWith("0.") &&
						!ipAddress.StartsWith("169.") &&  
						ipAddress.IndexOf(':') == -1)
					{
						result = ipAddress;
						break;
					}
                }
                return result;
            }
        
        }

        /// <summary>
        /// Reads until the peer closes, no data arrives within the Select timeout, or a socket or
        /// IO error occurs, and returns exactly the bytes read.
        /// </summary>
        public static byte[] ReadFully(Socket s, int initialLength)
        {
            // If we've been passed an unhelpful initial length, just
            // use 32K.
            initialLength -= 2;
            // For example, an initialLength of 2 or less gives 32768 bytes.
            if (initialLength < 1)
            {
                initialLength = 32768;
            }

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;

            try
            {
                chunk = 0;
                List<Socket> socketList = new List<Socket>(1);
                socketList.Add(s);
                while (true)
                {
                    // The timeout is in microseconds, so this waits 100 ms; Select removes the
                    // socket from the list when it is not readable, which ends the read.
                    Socket.Select(socketList, null, null, 100000);
                    if (socketList.Count != 1)
                        break;
                    chunk = s.Receive(buffer, read, buffer.Length - read, SocketFlags.Partial);
                    if (chunk == 0)
                        break;
                    read += chunk;

                    // If we've reached the end of our buffer, check to see if there's
                    // any more information
                    if (read == buffer.Length)
                    {
                        byte[] oneByte = new byte[1];
                        // This probe blocks until a byte arrives or the peer closes, unlike the
                        // Select-guarded reads above.
                        if (s.Receive(oneByte, 0, 1, SocketFlags.None) == 0)
                        {
                            // We're at the end of the socket - return it!
                            return buffer;
                        }
                        byte b = oneByte[0];

                        // Nope. Resize the buffer, put in the byte we've just
                        // read, and continue
                        byte[] newBuffer = new byte[buffer.Length * 2];
                        Array.Copy(buffer, 0, newBuffer, 0, buffer.Length);
                        newBuffer[read] = b;
                        buffer = newBuffer;
                        read++;
                    }
                }
            }
            catch (SocketException e)
            {
                // Errors end the read; the bytes already received are still returned.
                Core.Tracer.Information("Caught Socket exception (should do binary chunked)" + e);
            }
            catch (IOException e)
            {
                Core.Tracer.Information("Caught IO exception (should do binary chunked)" + e);
            }

            // The buffer is on the heap, so it's easiest to just make a new one
            // of the appropriate size to return.
            byte[] ret = new byte[read];
            Array.Copy(buffer, 0, ret, 0, read);
            return ret;
        }
	}
}
