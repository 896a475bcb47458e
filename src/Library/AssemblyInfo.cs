namespace Library
{
	using System;
	using System.IO;

	/// <summary>
	///  Where the assembly that holds this class runs from.
	///
	/// Assembly   :  WebPageMail
	/// </summary>
	public class AssemblyInfo
	{
		/// <summary>
		/// The directory of the assembly, ending in a directory separator, so that a file name
		/// can be appended to it.
		/// </summary>
		public string RPath;

		/// <summary>
		///  Construct from the location of the running assembly.
		/// </summary>
		public AssemblyInfo()
		{
			string the_directory = Path.GetDirectoryName
				(typeof(AssemblyInfo).Assembly.Location);

			RPath = the_directory + Path.DirectorySeparatorChar;
		}
	} // public class AssemblyInfo
} // namespace Library
