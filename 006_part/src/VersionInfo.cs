/*
 * Holds fixed version data for component releases 1.0 through 1.1.4: a parsed Version for each
 * release, plus string constants for the component version, a runtime build, and the two joined by
 * a single space.
 */
using System;

internal static class VersionInfo
{
	/// <summary>
	/// The two-part string leaves Build and Revision at -1, so this value compares lower than a
	/// Version parsed from "1.0.0".
	/// </summary>
	internal static readonly Version Version1_0 = new Version("1.0");

	internal static readonly Version Version1_1 = new Version("1.1");

	internal static readonly Version Version1_1_1 = new Version("1.1.1");

	internal static readonly Version Version1_1_2 = new Version("1.1.2");

	internal static readonly Version Version1_1_3 = new Version("1.1.3");

	internal static readonly Version Version1_1_4 = new Version("1.1.4");

	/// <summary>
	/// Being const, these strings are copied into referencing assemblies at compile time, unlike
	/// the static readonly Version fields above.
	/// </summary>
	internal const string RuntimeVersion4_5 = "4.5";

	internal const string ComponentVersion1_0 = "1.0";

	internal const string RuntimeBuild4_5_20133_12 = "4.5.20133.12";

	internal const string ComponentAndRuntime1_0_4_5_20133_12 = "1.0 4.5.20133.12";

	internal const string ComponentVersion1_1 = "1.1";

	internal const string RuntimeBuild4_5_20141_20 = "4.5.20141.20";

	internal const string ComponentAndRuntime1_1_4_5_20141_20 = "1.1 4.5.20141.20";

	internal const string ComponentVersion1_1_1 = "1.1.1";

	internal const string RuntimeBuild4_5_20141_30 = "4.5.20141.30";

	internal const string ComponentAndRuntime1_1_1_4_5_20141_30 = "1.1.1 4.5.20141.30";

	internal const string ComponentVersion1_1_2 = "1.1.2";

	internal const string RuntimeBuild4_5_20202_429 = "4.5.20202.429";

	internal const string ComponentAndRuntime1_1_2_4_5_20202_429 = "1.1.2 4.5.20202.429";

	internal const string ComponentVersion1_1_3 = "1.1.3";

	/// <summary>
	/// Its text equals RuntimeBuild4_5_20202_429, so releases 1.1.2 and 1.1.3 share one runtime
	/// build.
	/// </summary>
	internal const string RuntimeBuildAlias4_5_20202_429 = "4.5.20202.429";

	internal const string ComponentAndRuntime1_1_3_4_5_20202_429 = "1.1.3 4.5.20202.429";

	internal const string ComponentVersion1_1_4 = "1.1.4";

	internal const string RuntimeBuild4_5_20242_681 = "4.5.20242.681";

	internal const string ComponentAndRuntime1_1_4_4_5_20242_681 = "1.1.4 4.5.20242.681";
}
