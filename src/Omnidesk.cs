/*
 * Holds six support-request parameters, set once in the constructor, and builds the support URL
 * from them in a fixed order, ending with a constant mobile flag. OmnideskBuilder converts into
 * this type.
 */
using System;

public class Omnidesk
{
	public Omnidesk(string locale, string platformID, string platform, string project, string device, string build)
	{
		Locale = locale;
		PlatformID = platformID;
		Platform = platform;
		Project = project;
		Device = device;
		Build = build;
	}

	public string Locale { get; private set; }

	public string PlatformID { get; private set; }

	public string Platform { get; private set; }

	public string Project { get; private set; }

	public string Device { get; private set; }

	public string Build { get; private set; }

	public string GetRequestURL()
	{
		// Each value is concatenated exactly as given; a null value leaves its key with nothing
		// after it.
		return "http://support.example/site/support.index/?"
							+ "locale="             + Locale
							+ "&platformId="        + PlatformID
							+ "&platform="          + Platform
							+ "&project="           + Project
							+ "&device="            + Device
							+ "&build="             + Build
							+ "&mobile=1";
	}
}
