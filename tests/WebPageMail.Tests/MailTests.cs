/*
 * Each test gets its own netDumbster SMTP server, started when xUnit constructs the class, and
 * stopped again in Dispose. The constructor then writes WebPageMail.NETRes beside the Mail
 * assembly, using the same binary format that ResourceSet reads. Each test calls Mail.Send or
 * Mail.SendMessage and then inspects the single message the server received, or checks that none
 * arrived.
 */
namespace WebPage.Tests
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Net.Mail;
	using System.Net.NetworkInformation;
	using System.Resources;
	using Library;
	using netDumbster.smtp;
	using Xunit;

	/// <summary>
	///  Mail sent to a netDumbster SMTP server on a free port. Every test here shares the
	///  WebPageMail.NETRes beside the assembly, so they stay in one class and run in turn.
	/// </summary>
	public class MailTests : IDisposable
	{
		/// <summary>
		/// SimpleSmtpServer.Start picks the port that the init text and Init() both read back from
		/// server.Configuration.Port.
		/// </summary>
		private SimpleSmtpServer server = SimpleSmtpServer.Start();

		/// <summary>
		///  Write WebPageMail.NETRes beside WebPageMail.dll, with the StringBegin templates
		///  and SmtpClient.Init pointing at the test server.
		/// </summary>
		public MailTests()
		{
			string the_file = Path.Combine
				(Path.GetDirectoryName(typeof(Mail).Assembly.Location)
				,"WebPageMail.NETRes"
				);

			// The file is overwritten for each test, so its port always matches the server of the
			// current test instance.
			using (ResourceWriter writer = new ResourceWriter(the_file))
			{
				writer.AddResource("StringBegin_Subject.txt","Hello $Name from $Town");
				writer.AddResource("StringBegin_Body.txt","<p>Dear $Name, $Missing</p>");
				// The blank line and run of spaces are what InitFile.FileText must skip and trim:
				// "Port   2525" gives name Port with value "2525".
				writer.AddResource("SmtpClient.Init","Host localhost\r\n\r\nPort   "
					+ server.Configuration.Port + "\r\n");
			}
		}

		public void Dispose()
		{
			server.Dispose();
		}

		/// <summary>
		/// Supplies the same host and port directly, for the Send overload that takes an InitFile
		/// instead of reading the resource file.
		/// </summary>
		private InitFile Init()
		{
			InitFile init = new InitFile();
			init.Add("Host","localhost");
			init.Add("Port",server.Configuration.Port.ToString());
			return init;
		}

		[Fact]
		public void SendMessageSubstitutesTemplatesForEveryRecipient()
		{
			Packet packet = new Packet();
			packet.Add("Name","Jane");
			packet.Add("Town","Melom City");

			new Mail().SendMessage("John Doe <john.doe@example.com>"
				,new string[] {"Jane Doe <jane.doe@example.org>"
					,"Paul Doe <paul.doe@example.net>"}
				,"StringBegin"
				,packet
				,new ArrayList()
				);

			// Assert.Single requires one message carrying both recipients, not one message per
			// recipient.
			SmtpMessage m = Assert.Single(server.ReceivedEmail);
			Assert.Equal("Hello Jane from Melom City",m.Subject);
			// Missing has no value in the packet, so the placeholder must stay literal.
			Assert.Contains("<p>Dear Jane, $Missing</p>",m.MessageParts[0].BodyData);
			Assert.Contains("Content-Type: text/html",m.Data);
			Assert.Equal(new string[] {"jane.doe@example.org","paul.doe@example.net"}
				,Array.ConvertAll(m.ToAddresses,a => a.Address));
		}

		[Fact]
		public void SendMessageWithoutTemplatesSendsEmptySubjectAndBody()
		{
			new Mail().SendMessage("john.doe@example.com"
				,new string[] {"jane.doe@example.org"}
				,"NoSuchMessage"
				,new Packet()
				,new ArrayList()
				);

			SmtpMessage m = Assert.Single(server.ReceivedEmail);
			// The ?? makes a null subject pass as empty too.
			Assert.Equal(string.Empty,m.Subject ?? string.Empty);
			Assert.Equal(string.Empty,m.MessageParts[0].BodyData.Trim());
		}

		[Fact]
		public void SendUsesResourceInitAndSkipsBlankAttachments()
		{
			string the_file = Path.GetTempFileName();
			File.WriteAllText(the_file,"attached text");

			new Mail().Send("dodo@example.com"
				,new string[] {"pluto@example.com"}
				,"Hello"
				,"<p>Hello</p>"
				,new ArrayList() {"  " + the_file + "  ","   ",42}
				);

			SmtpMessage m = Assert.Single(server.ReceivedEmail);
			Assert.Equal("Hello",m.Subject);
			Assert.Equal(2,m.MessageParts.Length);
			Assert.Contains(Path.GetFileName(the_file),m.MessageParts[1].HeaderData);
			// The attachment's file is closed once Send returns.
			File.Open(the_file,FileMode.Open,FileAccess.ReadWrite,FileShare.None).Dispose();
			File.Delete(the_file);
		}

		[Fact]
		public void SendWithInitFileReachesToCcAndBcc()
		{
			new Mail().Send("dodo@example.com"
				,new string[] {"pluto@example.com"}
				,new string[] {"goofy@example.com"}
				,new string[] {"mickey@example.com"}
				,"Hello"
				,"<p>Hello</p>"
				,new ArrayList()
				,Init()
				);

			SmtpMessage m = Assert.Single(server.ReceivedEmail);
			Assert.Equal("pluto@example.com",Assert.Single(m.ToAddresses).Address);
			Assert.Equal("goofy@example.com",Assert.Single(m.CcAddresses).Address);
			Assert.Equal("mickey@example.com",Assert.Single(m.BccAddresses).Address);
			// Cc must appear as a header, while Bcc reaches the server only as an envelope
			// recipient and never in the message data.
			Assert.Contains("goofy@example.com",m.Headers["Cc"]);
			Assert.DoesNotContain("mickey@example.com",m.Data);
			// The client's connection is closed once Send returns.
			Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
				,c => c.RemoteEndPoint.Port == server.Configuration.Port
					&& c.State == TcpState.Established);
		}

		[Fact]
		public void SendFailsBeforeSendingOnBadInput()
		{
			Mail mail = new Mail();
			string[] to = new string[] {"pluto@example.com"};
			string[] none = new string[0];

			// Each bad input must throw before anything is sent, which the zero count at the end
			// confirms.
			Assert.Throws<FormatException>(() => mail.Send("not an address",to
				,"Hello","<p>Hello</p>",new ArrayList()));
			Assert.Throws<FileNotFoundException>(() => mail.Send("dodo@example.com",to
				,"Hello","<p>Hello</p>"
				,new ArrayList() {Path.Combine(Path.GetTempPath(),"no-such-attachment.txt")}));

			InitFile bad_port = Init();
			// Add replaces the existing Port value, so Int32.Parse sees "abc".
			bad_port.Add("Port","abc");
			Assert.Throws<FormatException>(() => mail.Send("dodo@example.com",to,none,none
				,"Hello","<p>Hello</p>",new ArrayList(),bad_port));

			InitFile ssl = Init();
			ssl.Add("EnableSSL","true");
			string the_file = Path.GetTempFileName();
			// With EnableSSL set against this plain server, sending must fail with SmtpException.
			Assert.Throws<SmtpException>(() => mail.Send("dodo@example.com",to,none,none
				,"Hello","<p>Hello</p>",new ArrayList() {the_file},ssl));
			// The exclusive open succeeds only if the attachment was released even though sending
			// failed.
			File.Open(the_file,FileMode.Open,FileAccess.ReadWrite,FileShare.None).Dispose();
			File.Delete(the_file);

			Assert.Equal(0,server.ReceivedEmailCount);
		}
	} // public class MailTests
} // namespace WebPage.Tests
