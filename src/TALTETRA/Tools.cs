/*
 * Joins dictionary pairs into a URL query string in enumeration order, without escaping keys or
 * values.
 */
using System;
using System.Collections.Generic;

namespace TALTETRA
{
	public class Tools
	{
		public Tools() { }
		
		public static string DictionaryToQueryString(IDictionary<string, string> dictionary)
		{
			if(dictionary == null)
				throw new NullReferenceException();
			
			string queryString = '?'.ToString();
			
			if(dictionary.Count == 0)
				return queryString;
			
			// itter dictionary and convert pairs to query string
			int i = 0;
			foreach(var pair in dictionary)
			{
				i++;
				queryString+= pair.Key;
				queryString+= "=";
				queryString+= pair.Value;
				
				// i counts the pairs so that only the last one skips the "&": {a:1, b:2} gives
				// "?a=1&b=2", and an empty dictionary gives "?".
				if(i!= dictionary.Count)
					queryString+= "&";
			}
			
			return queryString;
		}
	}
}
