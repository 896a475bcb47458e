namespace Library
{
	using System;

	/// <summary>
	///  Init parameters: lines of a name, white space, then the value.
	///
	///  <para>
	///   Example:
	///
	///   Host         smtp.example.com
	///   Port         25
	///   EnableSSL    true
	///  </para>
	///
	/// Assembly   :  WebPageMail
	/// </summary>
	public class InitFile : Packet
	{
		/// <summary>
		///  Add the parameters of init text. Blank lines are skipped, and a value is the rest
		///  of its line after the name and the white space that follows it.
		/// </summary>
		/// <param name="the_text">Init lines</param>
		public void FileText
			(string the_text
			)
		{
			string[] lines = the_text.Split('\n');

			int size;
			int i;
			string line;
			int space;

			for (size=lines.Length,i=0; i<size; i++)
			{
				line = lines[i].Trim();

				if (line.Length > 0)
				{
					space = line.IndexOfAny(new char[] {' ','\t'});

					if (space < 0)
					{
						Add(line,string.Empty);
					}
					else
					{
						Add(line.Substring(0,space),line.Substring(space).Trim());
					}
				}
			}
		} // FileText

		/// <summary>
		///  Returns a value as a number, and throws FormatException when it is not one.
		/// </summary>
		/// <param name="the_name">Name of the value</param>
		/// <returns>The number.</returns>
		public int GetInt32
			(string the_name
			)
		{
			return Int32.Parse(GetString(the_name));
		}

		/// <summary>
		///  Returns a value of true or false, and throws FormatException for any other.
		/// </summary>
		/// <param name="the_name">Name of the value</param>
		/// <returns>The value as a boolean.</returns>
		public bool GetBoolean
			(string the_name
			)
		{
			return Boolean.Parse(GetString(the_name));
		}
	} // public class InitFile
} // namespace Library
