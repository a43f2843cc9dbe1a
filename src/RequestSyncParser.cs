/*
 * Static helpers that extract values from sync data with regular expressions. One reads the JSON
 * "data"."library_url" field; the others pull an id, language or timestamp from a library or zone
 * URL. Match.ToString returns an empty string on no match, so callers get "" rather than null.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

public class RequestSyncParser
{
	public RequestSyncParser()
	{}

	public static string GetLibraryUrl(JToken syncResponseToken)
	{
		JToken libraryUrl = syncResponseToken["data"]["library_url"];
		string url = libraryUrl.ToString();
		return url;
	}

	public static string GetLibraryId(string libraryUrl)
	{
		// Matches digits between "/lib_" and the next "_"; {0,} allows none, so ".../lib_42_en_x"
		// gives "42".
		string pattern = @"(?<=/lib_)[0-9]{0,}(?=_)";
		Regex reg = new Regex(pattern);
		Match mat = reg.Match(libraryUrl);
		string id = mat.ToString();
		return id;
	}

	public static string GetLibraryLanguage(string libraryUrl)
	{
		// Takes the first lowercase run after a digit and "_", such as "en" in "lib_42_en_".
		string pattern = @"(?<=[0-9]_)[a-z]+(?=_)";
		Regex reg = new Regex(pattern);
		Match mat = reg.Match(libraryUrl);
		string lang = mat.ToString();
		return lang;
	}

	public static string GetZoneId(string zoneUrl)
	{
		// Matches the first digit run preceded by a digit and "_" and followed by "_", so
		// "zone_100_3_x" gives "3".
		string pattern = @"(?<=[0-9]_)[0-9]+(?=_)";
		Regex reg = new Regex(pattern);
		Match mat = reg.Match(zoneUrl);
		string id = mat.ToString();
		return id;
	}

	public static string GetZoneTimestamp(string zoneUrl)
	{
		// Matches digits after "zone_" that are followed by "_" and more digits, so "zone_100_3_x"
		// gives "100".
		string pattern = @"(?<=zone_)[0-9]+(?=_[0-9]+)";
		Regex reg = new Regex(pattern);
		Match mat = reg.Match(zoneUrl);
		string timestamp = mat.ToString();
		return timestamp;
	}
}
