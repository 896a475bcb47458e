namespace Library
{
	using System;
	using System.Resources;

	/// <summary>
	///  Loads strings from a run-time resource file, a .NET binary resources file such as
	///  ResourceWriter writes, whatever the extension of its name.
	///
	/// Assembly   :  WebPageMail
	/// </summary>
	public class ResLoad
	{
		/// <summary>
		///  Returns the string stored under a name in a resource file.
		/// </summary>
		/// <param name="the_key">Path of the resource file, "|", then the name of the
		///  string, such as "/app/WebPageMail.NETRes|SmtpClient.Init"</param>
		/// <returns>The string stored under the name.</returns>
		public string LoadString
			(string the_key
			)
		{
			int bar = the_key.LastIndexOf('|');

			string the_file = the_key.Substring(0,bar);
			string the_name = the_key.Substring(bar + 1);

			using (ResourceSet resources = new ResourceSet(the_file))
			{
				string result = resources.GetString(the_name);

				if (result == null)
				{
					throw new MissingManifestResourceException
						("No string " + the_name + " in " + the_file);
				}

				return result;
			}
		} // LoadString
	} // public class ResLoad
} // namespace Library
