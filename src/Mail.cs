namespace WebPage
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Mail;
	using System.Collections;
	using System.Linq;
	using Library;

	/// <summary>
	///  Class to look up and mail resource messages typically for HTML WebPages.
	/// 
	///  Send messages/mail using strings in the assembly located run-time
	///  resource file WebPageMail.NETRes.
    ///
    /// Assembly   :  WebPageMail
	/// </summary>
	public class Mail
	{
		/// <summary>
		/// This is the directory of the resource, taken from AssemblyInfo at construction.
		/// </summary>
		private string RPath;
		private string RFile;
		/// <summary>
		/// This is the full resource path. It is used both as a file to test for and as the prefix
		/// of every resource key.
		/// </summary>
		private string RName;

		/// <summary>
		///  Construct mail.
		///
		///  <para> 
		///   Creates mailer to send messages/mail from strings in the assembly
		///   located run-time resource file WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Example resource creation from string files, see Library resource
		///   for more details.
		/// 
		///   Bind MyApp.StringBegin.txt $(RProgram),WebPageMail.NETRes
		///   Bind MyApp.StringBegin_Subject.txt $(RProgram),WebPageMail.NETRes
		///   Bind SmtpClient.Init $(RProgram),WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.SendMessage("John Doe &lt;john.doe@example.com&gt;"
		///                &#160;,new string[] {"Jane Doe &lt;jane.doe@example.org&gt;"
		///                &#160;&#160;,"Paul Doe &lt;paul.doe@example.net&gt;"}
		///                &#160;,"StringBegin"
		///                &#160;,packet
		///                &#160;,new ArrayList()
		///                &#160;);
		///  </para>
		///
		///  <para>
		///   See SmtpClient.Init example configuration section in the example.
		///  </para>
		/// 
		/// </summary>
		public Mail() : base()
		{
			AssemblyInfo info = new AssemblyInfo();
			RPath = info.RPath;
			RFile = "WebPageMail.NETRes";
			// RName is a plain concatenation of RPath and RFile, so RPath must already end with a
			// directory separator for File.Exists to find the file.
			RName = RPath + RFile;
		}

		/// <summary>
		///  Send mail for message.
		/// 
		///  <para>
		///   Obtain subject and body message from resource using a message
		///   name and data values.  No CC addresses.
		///  </para>
		/// 
		///  <para>
		///   Send message/mail using strings in the assembly located run-time
		///   resource file RPath WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Example resource creation for strings from string files, see
		///   Library resource for more details.
		/// 
		///   Bind MyApp.StringBegin.txt $(RProgram),WebPageMail.NETRes
		///   Bind MyApp.StringBegin_Subject.txt $(RProgram),WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.SendMessage("John Doe &lt;john.doe@example.com&gt;"
		///                &#160;,new string[] {"Jane Doe &lt;jane.doe@example.org&gt;"
		///                &#160;&#160;,"Paul Doe &lt;paul.doe@example.net&gt;"}
		///                &#160;,"StringBegin"
		///                &#160;,packet
		///                &#160;,new ArrayList()
		///                &#160;);
		///  </para>
		///
		///  <para>
		///   In the example above, using default constructor, the resource
		///   file WebPageMail.NETRes contains "StringBegin_Subject" &amp; 
		///   "StringBegin_Body" which provide the subject and body of
		///   message/mail being sent to three recipients.
		///  </para>
		/// </summary>
		/// <param name="address_from">From this e-mail address</param>
		/// <param name="address_to">Mail address array</param>
		/// <param name="message_name">Name of message</param>
		/// <param name="the_data">Run-time data values substituted into text</param>
		/// <param name="attachments">Array of files as attachments</param>
		public void SendMessage(
			 string address_from
			,string[] address_to
			,string message_name
			,Packet the_data
			,ArrayList attachments
			)
		{
			// Empty CC and BCC arrays keep the full overload's loops valid with nothing to add.
			SendMessage
				(address_from
				,address_to
				// No CC list.
				,new string[0]
				// No BCC list.
				,new string[0]
				,message_name
				,the_data
				,attachments
				);
		}

		/// <summary>
		///  Send mail for message.
		/// 
		///  <para>
		///   Obtain subject and body message from resource using a message
		///   name and data values.  With CC addresses.
		///  </para>
		/// 
		///  <para>
		///   Send message/mail using strings in the assembly located run-time
		///   resource file RPath WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Example resource creation for strings from string files, see
		///   Library resource for more details.
		/// 
		///   Bind MyApp.StringBegin.txt $(RProgram),WebPageMail.NETRes
		///   Bind MyApp.StringBegin_Subject.txt $(RProgram),WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.SendMessage("John Doe &lt;john.doe@example.com&gt;"
		///                &#160;,new string[] {"Jane Doe &lt;jane.doe@example.org&gt;"}
		///                &#160;,new string[] {"Paul Doe &lt;paul.doe@example.net&gt;"}
		///                &#160;,new string[] {"Peter Doe &lt;peter.doe@example.org&gt;"}
		///                &#160;,"StringBegin"
		///                &#160;,packet
		///                &#160;,new ArrayList()
		///                &#160;);
		///  </para>
		///
		///  <para>
		///   In the example above, using default constructor, the resource
		///   file WebPageMail.NETRes contains "StringBegin_Subject" &amp; 
		///   "StringBegin_Body" which provide the subject and body of
		///   message/mail being sent to three recipients.
		///  </para>
		/// </summary>
		/// <param name="address_from">From this e-mail address</param>
		/// <param name="address_to">Mail address array</param>
		/// <param name="address_CC">Mail CC address array</param> 
		/// <param name="address_BCC">Mail BCC address array</param> 
		/// <param name="message_name">Name of message</param>
		/// <param name="the_data">Run-time data values substituted into text</param>
		/// <param name="attachments">Array of files as attachments</param>
		public void SendMessage
			 (string address_from
			 ,string[] address_to
			 ,string[] address_CC
			 ,string[] address_BCC
			 ,string message_name
			 ,Packet the_data
			 ,ArrayList attachments
			 )
		{
			// Both values start empty so that a missing or failing template still yields strings
			// for Substitute and Send.
			string subject = string.Empty;
			string body = string.Empty;

			// With no resource file, or a failed load, subject and body stay empty strings, and
			// the mail is still sent with an empty subject and body.
			if (File.Exists(RName))
			{
				ResLoad rload = new ResLoad();

				try
				{
					// The resource key is the file path, "|", then the message name with
					// "_Subject.txt". For example, "StringBegin" reads
					// "<RName>|StringBegin_Subject.txt".
					subject = rload.LoadString(RName + "|" + message_name
						+ "_Subject.txt");
				}
				catch
				{
				}

				try
				{
					// The body key follows the same pattern with "_Body.txt".
					body    = rload.LoadString(RName + "|" + message_name
						+ "_Body.txt");
				}
				catch
				{
				}
			}

			// Substitution runs on empty text too, which simply returns empty.
			subject = Substitute(subject,the_data);
			body    = Substitute(body,the_data);

			Send(address_from, address_to, address_CC, address_BCC,
				subject, body, attachments);
		}

		/// <summary>
		///  Send mail with supplied subject and body.
		/// 
		///  <para>
		///   Send message/mail using strings in the assembly located run-time
		///   resource file RPath WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Configure using strings in the assembly located run-time resource
		/// file RPath WebPageMail.NETRes
		///  </para>
		/// 
		///  <para>
		///   Example resource creation, see Library Resource for more details.
		/// 
		///   Bind SmtpClient.Init $(RProgram),WebPageMail.NETRes
		/// 
		///   SMTPServer   example.com
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.Send("Dodo &lt;dodo@example.com&gt;"
		///            &#160;,new string[] { "Pluto &lt;pluto@example.com&gt;"}
		///            &#160;,"Hello from the C# Application Library"
		///            &#160;,String.Concat(Utility.Lines( "&lt;html&gt;&lt;body&gt;"
		///            &#160; ,&#160;&#160;"&lt;p&gt;Hello from the C# Application Library&lt;/p&gt;"
		///            &#160; ,&#160;&#160;"&lt;/body&gt;&lt;/html&gt;"
		///            &#160; ))
		///            &#160;,new ArrayList()
		///            &#160;);
		///  </para>
		/// 
		///  <para>
		///   Example using Init:
		///
		///   InitFile init = new InitFile();
		///   init.Add("Host","smtp.example.com");
		///   init.Add("Port","25");
		///   init.Add("EnableSSL","true");
		///
		///   mail.Send("Dodo &lt;dodo@example.com&gt;"
		///            &#160;,new string[] {"Pluto &lt;pluto@example.com&gt;"}
		///            &#160;,"Hello from the C# Application Library"
		///            &#160;,String.Concat(Utility.Lines( "&lt;html&gt;&lt;body&gt;"
		///            &#160; ,&#160;&#160;"&lt;p&gt;Hello from the C# Application Library&lt;/p&gt;"
		///            &#160; ,&#160;&#160;"&lt;/body&gt;&lt;/html&gt;"
		///            &#160; ))
		///            &#160;,new ArrayList()
		///            &#160;,init
		///            &#160;);
		///  </para>
		/// </summary>
		/// <param name="address_from">From this e-mail address</param>
		/// <param name="address_to">Mail address array</param>
		/// <param name="the_subject">Subject for mail message</param>
		/// <param name="the_body">Body for mail message</param>
		/// <param name="attachments">Array of files as attachments</param>
		public void Send
			(string address_from
			,string[] address_to
			,string the_subject
			,string the_body
			,ArrayList attachments
			)
		{
			// Empty CC and BCC arrays are passed so the full overload can iterate them without
			// null checks.
			Send
				(address_from
				,address_to
				// No CC list.
				,new string[0]
				// No BCC list.
				,new string[0]
				,the_subject
				,the_body
				,attachments);
		}

		/// <summary>
		///  Send mail with supplied subject and body.
		/// 
		///  <para>
		///   Send message/mail using strings in the assembly located run-time
		///   resource file RPath WebPageMail.NETRes
		///  </para>
		///
		///  <para>
		///   Configure using strings in the assembly located run-time resource
		/// file RPath WebPageMail.NETRes
		///  </para>
		/// 
		///  <para>
		///   Example resource creation, see Library Resource for more details.
		/// 
		///   Bind SmtpClient.Init $(RProgram),WebPageMail.NETRes
		/// 
		///   SMTPServer   example.com
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.Send("Dodo &lt;dodo@example.com&gt;"
		///            &#160;,new string[] { "Pluto &lt;pluto@example.com&gt;"}
		///            &#160;,new string[0]
		///            &#160;,new string[0]
		///            &#160;,"Hello from the C# Library"
		///            &#160;,String.Concat(Utility.Lines( "&lt;html&gt;&lt;body&gt;"
		///            &#160; ,&#160;&#160;"&lt;p&gt;Hello from the C# Library&lt;/p&gt;"
		///            &#160; ,&#160;&#160;"&lt;/body&gt;&lt;/html&gt;"
		///            &#160; ))
		///            &#160;,new ArrayList()
		///            &#160;);
		///  </para>
		/// </summary>
		/// <param name="address_from">From this e-mail address</param>
		/// <param name="address_to">Mail address array</param>
		/// <param name="address_CC">Mail CC address array</param>
		/// <param name="address_BCC">Mail BCC address array</param>
		/// <param name="the_subject">Subject for mail message</param>
		/// <param name="the_body">Body for mail message</param>
		/// <param name="attachments">Array of files as attachments</param>
		public void Send
			 (string address_from
			 ,string[] address_to
			 ,string[] address_CC
			 ,string[] address_BCC
			 ,string the_subject
			 ,string the_body
			 ,ArrayList attachments
			 )
		{
			// A fresh, empty InitFile means that only what loads from the resource can change the
			// client settings.
			InitFile init_file = new InitFile();

			// Without the resource file, or if SmtpClient.Init cannot be loaded, init_file stays
			// empty and the send goes to localhost.
			if (File.Exists(RName))
			{
				ResLoad rload = new ResLoad();

				try
				{
					// The loaded resource text is parsed as init lines of a name and a value, such
					// as "Host smtp.example.com".
					init_file.FileText(rload.LoadString(RName + "|SmtpClient.Init"));
				}
				catch
				{
				}
			}

			// Configuration is read from the resource on every call, so changes to the resource
			// file take effect on the next send.
			Send(address_from, address_to, address_CC, address_BCC,
				 the_subject, the_body, attachments, init_file);
		}

		/// <summary>
		///  Send mail with supplied subject and body.
		/// 
		///  <para>
		///   Configure using supplied init file.
		///  </para>
		/// 
		///  <para>
		///   Init file example, no resource for these:
		/// 
		///   Host         smtp.example.com
		///   Port         25
		///   EnableSSL    true
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.Send("Dodo &lt;dodo@example.com&gt;"
		///            &#160;,new string[] { "Pluto &lt;pluto@example.com&gt;"}
		///            &#160;,"Hello from the C# Application Library"
		///            &#160;,String.Concat(Utility.Lines( "&lt;html&gt;&lt;body&gt;"
		///            &#160; ,&#160;&#160;"&lt;p&gt;Hello from the C# Application Library&lt;/p&gt;"
		///            &#160; ,&#160;&#160;"&lt;/body&gt;&lt;/html&gt;"
		///            &#160; ))
		///            &#160;,new ArrayList()
		///            &#160;,init
		///            &#160;);
		///  </para>
		/// </summary>
		/// <param name="address_from">From this e-mail address</param>
		/// <param name="address_to">Mail address array</param>
		/// <param name="the_subject">Subject for mail message</param>
		/// <param name="the_body">Body for mail message</param>
		/// <param name="attachments">Array of files as attachments</param>
		/// <param name="init_file">Mail configuration init parameters
		///  override defaults.</param>
		public void Send
			(string address_from
			,string[] address_to
			,string the_subject
			,string the_body
			,ArrayList attachments
			,InitFile init_file
			)
		{
			// Empty CC and BCC arrays are passed so the full overload can iterate them without
			// null checks.
			Send
				(address_from
				,address_to
				// No CC list.
				,new string[0]
				// No BCC list.
				,new string[0]
				,the_subject
				,the_body
				,attachments
				,init_file
				);
		}

		/// <summary>
		///  Send mail with supplied subject and body.
		/// 
		///  <para>
		///   Configure using supplied init file.
		///  </para>
		/// 
		///  <para>
		///   Init file example:
		/// 
		///   SMTPServer   example.com
		///  </para>
		///
		///  <para>
		///   Example:
		///
		///   mail.Send("Dodo &lt;dodo@example.com&gt;"
		///            &#160;,new string[] { "Pluto &lt;pluto@example.com&gt;"}
		///            &#160;,new string[0]
		///            &#160;,new string[0]
		///            &#160;,"Hello from the C# Application Library"
		///            &#160;,String.Concat(Utility.Lines( "&lt;html&gt;&lt;body&gt;"
		///            &#160; ,&#160;&#160;"&lt;p&gt;Hello from the C# Application Library&lt;/p&gt;"
		///            &#160; ,&#160;&#160;"&lt;/body&gt;&lt;/html&gt;"
		///            &#160; ))
		///            &#160;,new ArrayList()
		///            &#160;,init
		///            &#160;);
		///  </para>
		/// </summary>
		/// <param name="address_from">From this e-mail address</param>
		/// <param name="address_to">Mail address array</param>
		/// <param name="address_CC">Mail CC address array</param>
		/// <param name="address_BCC">Mail BCC address array</param>
		/// <param name="the_subject">Subject for mail message</param>
		/// <param name="the_body">Body for mail message</param>
		/// <param name="attachments">Array of files as attachments</param>
		/// <param name="init_file">Mail configuration init parameters
		///  override defaults.</param>
		public void Send
			 (string address_from
			 ,string[] address_to
			 ,string[] address_CC
			 ,string[] address_BCC
			 ,string the_subject
			 ,string the_body
			 ,ArrayList attachments
			 ,InitFile init_file
			 )
		{
			// The client falls back to "localhost" on the default port when the init file has
			// neither SMTPServer nor Host. If SMTPServer is present it always wins, and Host,
			// Port, EnableSSL, UserName and Password are then ignored.
			SmtpClient client = new SmtpClient("localhost");

			// The SMTPServer value is used as the host name on the default port, with no SSL or
			// credentials.
			if (init_file.Exists("SMTPServer"))
			{
				client = new SmtpClient(init_file.GetString("SMTPServer"));
			}
			else
			if (init_file.Exists("Host"))
			{
				// This branch starts from SmtpClient's own defaults, so only the entries present
				// in the init file override them.
				client = new SmtpClient();

				client.Host = init_file.GetString("Host");

				if (init_file.Exists("Port"))
				{
					// A Port entry that GetInt32 cannot read as a number fails here, before any
					// message is built.
					client.Port = init_file.GetInt32("Port");
				}

				// EnableSSL is applied only when present. Otherwise SmtpClient's default is kept.
				if (init_file.Exists("EnableSSL"))
				{
					client.EnableSsl = init_file.GetBoolean("EnableSSL");
				}

				// Credentials are set only when UserName is present. Otherwise the client keeps
				// its defaults.
				if (init_file.Exists("UserName"))
				{
					// This must be set before Credentials. In System.Net.Mail, assigning
					// UseDefaultCredentials replaces Credentials (false clears them to null), so
					// swapping these steps would drop the user name and password set below.
					client.UseDefaultCredentials = false;

					NetworkCredential the_credentials =
						new NetworkCredential();

					the_credentials.UserName = init_file.GetString("UserName");

					// Without a Password entry, the credential is sent with the user name and no
					// password.
					if (init_file.Exists("Password"))
					{
						the_credentials.Password = init_file.GetString("Password");
					}

					client.Credentials = the_credentials;
				}
			}

			MailMessage m = new MailMessage();

			// MailAddress accepts both "Name <user@host>" and a bare address, and throws
			// FormatException on text it cannot parse.
			m.From = new MailAddress(address_from);

			// Empty arrays add no recipients, and a null array throws. This is why the shorter
			// overloads pass new string[0] rather than null.
			foreach(string send_to in address_to)
			{
				m.To.Add(new MailAddress(send_to));
			}

			// CC and BCC entries follow the same parsing rules as To.
			foreach(string send_cc in address_CC)
			{
				m.CC.Add(new MailAddress(send_cc));
			}

			foreach(string send_bcc in address_BCC)
			{
				m.Bcc.Add(new MailAddress(send_bcc));
			}

			m.Subject      = the_subject;
			// The body is always sent as HTML, so plain text should be marked up, as the examples
			// show.
			m.IsBodyHtml   = true;
			m.Body         = the_body;

			// Disposing the client closes its connection, and disposing the message closes the
			// files of its attachments, whether or not the send succeeds.
			using (client)
			using (m)
			{
				int i;
				int size;
				string attached_file;

				// Count is read once, before the loop. Entries that are not strings are skipped,
				// as are names that are empty after trimming, so the ArrayList may hold mixed or
				// blank items.
				for (size=attachments.Count,i=0; i<size; i++)
				{
					if (attachments[i] is string)
					{
						// Leading and trailing spaces are trimmed so that padded names from lists
						// or templates still resolve to the file path.
						attached_file = ((string)attachments[i]).Trim();

						if (attached_file.Length > 0)
						{
							// Attachment opens the named file at this point, so a missing file
							// throws before anything is sent.
							m.Attachments.Add
								(new Attachment(attached_file));
						}
					}
				}

				// The message goes out only after all recipients and attachments have been added.
				// Any SMTP failure propagates to the caller.
				client.Send(m);
			}
		} // public void Send
                 
		/// <summary>
		///  Returns a string substituted with data values.
		/// 
		///  <para>
		///   Example, assume the following data exists:
		/// 
		///   BirdStreet   Melom Street
		///   BirdTown     Melom City
		///   BirdState    Parrot
		///  </para>
		/// 
		///  <para>
		///   Text for subject line:
		/// 
		///   In the area for these addresses:
		///   &#160;&#160;$BirdStreet
		///   &#160;&#160;$BirdTown, $BirdState
		///  </para>
		/// 
		///  <para>
		///   Text after substitution:
		/// 
		///   In the area for these addresses:
		///   &#160;&#160;Melom Street
		///   &#160;&#160;Melom City, Parrot
		///  </para>
		/// </summary>
		/// <param name="the_text">String to ouput with substitutions</param>
		/// <param name="the_data">Run-time strings for substituion.</param>
		/// <returns>Text with the data values substituted.</returns>
		private string Substitute
			(string the_text
			,Packet the_data
			)
		{
			// Strings are immutable, so result is rebuilt on each Replace and the_text is left
			// unchanged.
			string result = the_text;

			// Each name in this list must also be readable through GetString, since it is used as
			// the lookup key below. Longer names come first, and names of the same length keep
			// the order ListValue returns them in.
			string[] keys = the_data.ListValue()
				.OrderByDescending(the_key => the_key.Length).ToArray();

			int size;
			int i;
			string key;

			for (size=keys.Length,i=0; i<size; i++)
			{
				key = keys[i];
				// Every "$" plus key is replaced with that key's value, longest key first, so that
				// with keys Bird and BirdTown, "$BirdTown" is not taken for "$Bird" then "Town".
				// String.Replace is ordinal and case-sensitive and replaces all occurrences. A
				// "$name" with no matching key is left as written.
				result = result.Replace
					("$" + key,the_data.GetString(key));
			}

			return result;
		} // Substitute
		
	} // public class Mail
} // namespace WebPage
