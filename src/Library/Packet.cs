namespace Library
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	///  Named string values, kept in the order they were first added.
	///
	/// Assembly   :  WebPageMail
	/// </summary>
	public class Packet
	{
		private List<string> names = new List<string>();
		private Dictionary<string,string> values = new Dictionary<string,string>();

		/// <summary>
		///  Add a value, or replace the value of a name already held.
		/// </summary>
		/// <param name="the_name">Name of the value</param>
		/// <param name="the_value">The value</param>
		public void Add
			(string the_name
			,string the_value
			)
		{
			if (!values.ContainsKey(the_name))
			{
				names.Add(the_name);
			}

			values[the_name] = the_value;
		}

		/// <summary>
		///  Returns true when a value is held under the name.
		/// </summary>
		/// <param name="the_name">Name of the value</param>
		/// <returns>True when the name is held.</returns>
		public bool Exists
			(string the_name
			)
		{
			return values.ContainsKey(the_name);
		}

		/// <summary>
		///  Returns the value of a name, and throws KeyNotFoundException when none is held.
		/// </summary>
		/// <param name="the_name">Name of the value</param>
		/// <returns>The value.</returns>
		public string GetString
			(string the_name
			)
		{
			return values[the_name];
		}

		/// <summary>
		///  Returns the names held, in the order they were added.
		/// </summary>
		/// <returns>Array of the names.</returns>
		public string[] ListValue()
		{
			return names.ToArray();
		}
	} // public class Packet
} // namespace Library
