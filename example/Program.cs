namespace WebPage.Example
{
	using System;
	using System.Collections;
	using Library;

	/// <summary>
	///  Send the StringBegin message of WebPageMail.NETRes, with data values from the command
	///  line.
	///
	///  Usage: FROM TO[,TO...] [NAME=VALUE ...]
	/// </summary>
	public class Program
	{
		public static int Main
			(string[] args
			)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("Usage: FROM TO[,TO...] [NAME=VALUE ...]");
				return 1;
			}

			Packet packet = new Packet();

			int size;
			int i;
			int equals;

			for (size=args.Length,i=2; i<size; i++)
			{
				equals = args[i].IndexOf('=');

				if (equals > 0)
				{
					packet.Add(args[i].Substring(0,equals),args[i].Substring(equals + 1));
				}
			}

			new Mail().SendMessage
				(args[0]
				,args[1].Split(',')
				,"StringBegin"
				,packet
				,new ArrayList()
				);

			return 0;
		}
	} // public class Program
} // namespace WebPage.Example
