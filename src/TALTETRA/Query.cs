using System.Collections.Generic;

namespace TALTETRA
{
	/// <summary>
	/// The fields of one request, in the order they were added. Adding a field that is already there
	/// replaces its value.
	/// </summary>
	public class Query
	{
		private List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		
		public Query() {}
		
		public void Add(string key, string value)
		{
			int index = this.fields.FindIndex(field => field.Key == key);
			if (index >= 0)
			{
				this.fields[index] = new KeyValuePair<string, string>(key, value);
			}
			else
			{
				this.fields.Add(new KeyValuePair<string, string>(key, value));
			}
		}
		
		public List<KeyValuePair<string, string>> Fields
		{
			get { return this.fields; }
		}
	}
}
