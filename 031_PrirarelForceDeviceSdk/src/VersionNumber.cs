using Newtonsoft.Json;
using System;

namespace Prirarel.ForceDevice.Sdk
{
	/// <summary>
	/// Encapsulates a ForceDevice version number string with comparison operators.
	/// </summary>
	/// <remarks>
	/// The general structure of a version number string is as follows:
	/// 
	///   [ID][MAJOR]R[MINOR]
	///   
	/// where ID is a short string identifying the type of system (e.g., "HW" for hardware,
	/// "FW" for firmware, "BL" for the bootloader), MAJOR is the major revision number of the
	/// version (any unsigned integer value), MINOR is the minor revision number of the version
	/// (any unsigned integer value or a wildcard value represented by the ASCII character "x").
	/// 
	/// Version number strings could also be formatted in legacy, bootloader or image formats.
	/// For consistency's sake, the resultant version number strings are normalized to the string
	/// representation specified above.
	/// 
	/// The individual members of the version number may be set via the constructor or by deserializing
	/// a JSON string.  All of the properties are tagged with the JsonPropertyAttribute for automatic
	/// serialization/deserialization.  Instances may also be created from a version number string
	/// via the Parse method.
	/// </remarks>
	public struct VersionNumber
	{
		/// <summary>
		/// Gets a version number value of 0.0.
		/// </summary>
		public static VersionNumber Zero { get; }

		/// <summary>
		/// The ID of the version, such as "HW" for hardware, "FW" for firmware, etc.
		/// </summary>
		[JsonProperty]
		public string Id { get; private set; }

		/// <summary>
		/// The major revision number of the version, e.g., the "0" in the number "0.1".
		/// </summary>
		[JsonProperty]
		public int Major { get; private set; }

		/// <summary>
		/// The minor revision number of the version, e.g., the "1" in the number "0.1".
		/// </summary>
		[JsonProperty]
		public int Minor { get; private set; }

		/// <summary>
		/// Returns if the member variables are set.
		/// </summary>
		[JsonIgnore]
		public bool IsSet => !string.IsNullOrEmpty(Id);

		/// <summary>
		/// Returns whether the version is zeroed out or not.
		/// </summary>
		[JsonIgnore]
		public bool IsZero => Major == 0 && Minor == 0;

		/// <summary>
		/// Returns whether the version is a wildcard value or not.
		/// </summary>
		[JsonIgnore]
		public bool IsWildcard => IsSet && Minor == -1;

		/// <summary>
		/// Constructs a new instance of the <see cref="VersionNumber"/> struct with the specified values.
		/// </summary>
		/// <param name="id">The ID portion of the version number to use.</param>
		/// <param name="major">The major revision portion of the version number to use.</param>
		/// <param name="minor">The minor revision portion of the version number to use.</param>
		public VersionNumber(string id, int major, int minor)
		{
			this.Id = id;
			this.Major = major;
			this.Minor = minor;
		}

		/// <summary>
		/// Constructs a new instance of the <see cref="VersionNumber"/> struct with the specified values.
		/// </summary>
		/// <param name="id">The ID portion of the version number to use.</param>
		/// <param name="versionByte">The byte containing the major and minor revision numbers (upper and lower nibbles respectively).</param>
		public VersionNumber(string id, byte versionByte)
		{
			this.Id = id;
			// The upper nibble is the major and the lower nibble the minor, each 0 to 15, so 0x23
			// gives 2.3. A byte can never yield the -1 wildcard minor.
			this.Major = versionByte >> 4;
			this.Minor = versionByte & 0xF;
		}

		/// <summary>
		/// Generates a string representation of the version number (e.g., "HW0R0", "FW1Rx").
		/// </summary>
		/// <returns>The string representation of the version number.</returns>
		public override string ToString()
		{
			// For example, FW, 1, -1 gives "FW1Rx". An unset value has a null Id and prints as
			// "0R0".
			return $"{Id}{Major}R{FormatMinorString()}";
		}

		/// <summary>
		/// Generates a string representation of the version number in bootloader format.
		/// </summary>
		/// <returns>The string representation of the version number.</returns>
		public string ToBootloaderString()
		{
			return $"{Id}:{Major}.{FormatMinorString()}";
		}

		/// <summary>
		/// Writes major and minor with no separator, e.g. "FW13". ParseImageFormat reads one
		/// character for each, so only single-digit values read back unchanged.
		/// </summary>
		public string ToImageString()
		{
			return $"{Id}{Major}{FormatMinorString()}";
		}

		/// <summary>
		/// Generates a string representation of the major/minor version number (i.e., sans the type ID).
		/// </summary>
		/// <returns>The string representation of the major/minor version number.</returns>
		public string ToMajorMinorString()
		{
			return $"{Major}.{FormatMinorString()}";
		}

		/// <summary>
		/// Parses a version number string and returns the matching <see cref="VersionNumber"/> instance.
		/// </summary>
		/// <param name="versionString">The version number string to parse.</param>
		/// <returns>A <see cref="VersionNumber"/> instance matching the version number string provided.</returns>
		public static VersionNumber Parse(string versionString)
		{
			// Checks run in order and the first match wins. An 'R' or 'P' after the major digits
			// selects firmware format even if the string holds a colon, and any string that matches no
			// rule falls through to image format. Null throws, and every other failure returns an
			// unset value.
			if (versionString == null)
			{
				throw new System.ArgumentNullException("versionString");
			}

			int versionStringLength = versionString.Length;

			// If the string provided isn't long enough to be a valid version number we return a zero
			// version number...
			if (versionStringLength < 4)
			{
				// Strings under four characters give an unset value (null Id, 0.0) without
				// logging, unlike the format parsers.
				return new VersionNumber();
			}

			// Firmware format version with 'R' separator
			if (versionStringLength >= 5 && versionString[3] == 'R')
			{
				return ParseFirmwareFormat(versionString);
			}

			// Firmware format version with 'P' separator
			if (versionStringLength >= 5 && versionString[3] == 'P')
			{
				return ParseFirmwareFormat(versionString);
			}

			// Firmware format version with a multi-digit major
			int majorEnd = 2;
			while (majorEnd < versionStringLength && char.IsDigit(versionString[majorEnd]))
			{
				majorEnd++;
			}
			if (majorEnd > 3 && majorEnd < versionStringLength - 1 && (versionString[majorEnd] == 'R' || versionString[majorEnd] == 'P'))
			{
				return ParseFirmwareFormat(versionString);
			}

			// Bootloader format version "TYPE:MAJOR.MINOR"
			if (versionString.Contains(":"))
			{
				return ParseBootloaderFormat(versionString);
			}

			// Legacy firmware format version
			if (versionStringLength == 4 && versionString[2] == 'R')
			{
				// The legacy form "V1R0" becomes FW 1.0, and any other first letter stays as a
				// one-character Id.
				return ParseLegacyFirmwareFormat(versionString);
			}

			// Legacy format hardware version
			if (versionStringLength >= 8 && versionString.Substring(2, 3) == "VER")
			{
				// The legacy hardware form "HWVER1R0" reads the major from index 5 and the minor
				// from index 7, giving HW 1.0.
				return ParseLegacyHardwareFormat(versionString);
			}

			// Image format version
			return ParseImageFormat(versionString);
		}

		/// <summary>
		/// Parses a ForceDevice firmware format version number string and returns the matching <see cref="VersionNumber"/> instance.
		/// </summary>
		/// <param name="versionString">The version number string to parse.</param>
		/// <returns>A <see cref="VersionNumber"/> instance matching the version number string provided.</returns>
		public static VersionNumber ParseFirmwareFormat(string versionString)
		{
			if (versionString == null)
			{
				throw new System.ArgumentNullException("versionString");
			}
			if (versionString.Length < 5)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}

			try
			{
				// Decode the version information: The identifier comes first
				string identifier = versionString.Substring(0, 2);

				// Now the wildcard part - this could either be a number or a wildcard character...
				int separator = versionString.IndexOfAny(new[] { 'R', 'P' }, 3);
				string wildcard = versionString.Substring(2, separator - 2);

				// Followed by the version characters...
				int minorEnd = separator + 1;
				while (minorEnd < versionString.Length && char.IsDigit(versionString[minorEnd]))
				{
					minorEnd++;
				}
				string versionChars = versionString.Substring(separator + 1, Math.Max(minorEnd - separator - 1, 1));

				// The major runs up to the first 'R' or 'P' and the minor is the run of digits
				// after it, or one wildcard character. So "FW1R12" gives 1.12, and "FW1P0" parses
				// the same as "FW1R0".
				return new VersionNumber(identifier, ParseWildcardString(wildcard), ParseMinorString(versionChars));
			}
			catch (Exception)
			{
				// Any parse exception, such as a non-digit where a number is expected, is logged
				// and turned into an unset value, so callers test IsSet rather than catch.
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}
		}

		public static VersionNumber ParseLegacyFirmwareFormat(string versionString)
		{
			if (versionString == null)
			{
				throw new System.ArgumentNullException("versionString");
			}
			if (versionString.Length != 4)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}

			try
			{
				// Decode the version information: The identifier comes first
				string identifier = versionString.Substring(0, 1);
				if (identifier == "V")
				{
					identifier = "FW";
				}

				// Now the wildcard part - this could either be a number or a wildcard character...
				string wildcard = versionString.Substring(1, 1);

				// Followed by the version characters...
				string versionChars = versionString.Substring(3, 1);

				return new VersionNumber(identifier, ParseWildcardString(wildcard), ParseMinorString(versionChars));
			}
			catch (Exception)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}
		}

		public static VersionNumber ParseLegacyHardwareFormat(string versionString)
		{
			if (versionString == null)
			{
				throw new System.ArgumentNullException("versionString");
			}
			if (versionString.Length < 8)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}

			try
			{
				// Decode the version information: The identifier comes first
				string identifier = versionString.Substring(0, 2);

				// Now the wildcard part - this could either be a number or a wildcard character...
				string wildcard = versionString.Substring(5, 1);

				// Followed by the version characters...
				string versionChars = versionString.Substring(7, 1);

				return new VersionNumber(identifier, ParseWildcardString(wildcard), ParseMinorString(versionChars));
			}
			catch (Exception)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}
		}

		public static VersionNumber ParseBootloaderFormat(string versionString)
		{
			if (versionString == null)
			{
				throw new System.ArgumentNullException("versionString");
			}

			// Splitting on both ':' and '.' turns "BOOTVER:2.1" into three parts, giving BL 2.1.
			// Any extra separator changes the part count and fails. Only this format reads a
			// multi-digit major, while the minor keeps just its first character, so "BL:1.23"
			// gives minor 2.
			var parsedVersionString = versionString.Split(':', '.');
			if (parsedVersionString.Length != 3)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}

			try
			{
				var identifier = parsedVersionString[0];
				// The long bootloader ids are shortened to two-letter forms, and any other id is
				// kept as given.
				if (identifier == "HWREV")
				{
					identifier = "HW";
				}
				else if (identifier == "BOOTVER")
				{
					identifier = "BL";
				}

				// An empty third part makes Substring throw, and the catch reports the string as
				// invalid.
				return new VersionNumber(
					identifier,
					Int32.Parse(parsedVersionString[1]),
					ParseMinorString(parsedVersionString[2].Substring(0, 1))
				);
			}
			catch (Exception)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}
		}

		public static VersionNumber ParseImageFormat(string versionString)
		{
			if (versionString == null)
			{
				throw new System.ArgumentNullException("versionString");
			}
			if (versionString.Length < 4)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}

			try
			{
				// Decode the version information: The identifier comes first
				string identifier = versionString.Substring(0, 2);

				// Now the major revision number...
				string major = versionString.Substring(2, 1);

				// Followed by the minor revision number...
				string minor = versionString.Substring(3, 1);

				// The major must be a digit here, so no wildcard major is possible. "FW13" gives
				// FW 1.3, and characters after index 3 are ignored.
				return new VersionNumber(identifier, Int32.Parse(major), ParseMinorString(minor));
			}
			catch (Exception)
			{
				Serilog.Log.ForContext<VersionNumber>()
					.Error("Invalid ForceDevice version string \"{VersionString}\"", versionString);
				return new VersionNumber();
			}
		}

		// Operators

		/// <summary>
		/// Compares one version number to another for equality.
		/// </summary>
		/// <param name="v1">The first version number to compare.</param>
		/// <param name="v2">The second version number to compare.</param>
		/// <returns>Whether or not the major and minor revision numbers are equal.</returns>
		public static bool operator == (VersionNumber v1, VersionNumber v2)
		{
			// Equality compares only Major and Minor and ignores Id, so "HW1R0" == "FW1R0" is
			// true. A wildcard minor is just the value -1 here, so "FW1Rx" is not equal to "FW1R0"
			// and sorts below it.
			return (v1.Major == v2.Major) && (v1.Minor == v2.Minor);
		}

		/// <summary>
		/// Compares one version number to another for inequality.
		/// </summary>
		/// <param name="v1">The first version number to compare.</param>
		/// <param name="v2">The second version number to compare.</param>
		/// <returns>Whether or not the version numbers are not equal in the context of the <see cref="VersionNumber"/> struct.</returns>
		public static bool operator != (VersionNumber v1, VersionNumber v2)
		{
			return !(v1 == v2);
		}

		/// <summary>
		/// Compares one version number to another for less than.
		/// </summary>
		/// <param name="v1">The first version number to compare.</param>
		/// <param name="v2">The second version number to compare.</param>
		/// <returns>Whether or not the version number v1 is less than the version number v2.</returns>
		public static bool operator < (VersionNumber v1, VersionNumber v2)
		{
			// Orders by major and then by minor, so a -1 wildcard minor sorts below 0 of the same
			// major.
			return (v1.Major < v2.Major) || ((v1.Major == v2.Major) && (v1.Minor < v2.Minor));
		}

		/// <summary>
		/// Compares one version number to another for greater than.
		/// </summary>
		/// <param name="v1">The first version number to compare.</param>
		/// <param name="v2">The second version number to compare.</param>
		/// <returns>Whether or not the version number v1 is greater than the version number v2.</returns>
		public static bool operator > (VersionNumber v1, VersionNumber v2)
		{
			return (v1.Major > v2.Major) || ((v1.Major == v2.Major) && (v1.Minor > v2.Minor));
		}

		/// <summary>
		/// Compares one version number to another for less than or equal to.
		/// </summary>
		/// <param name="v1">The first version number to compare.</param>
		/// <param name="v2">The second version number to compare.</param>
		/// <returns>Whether or not the version number v1 is less than or equal to the version number v2.</returns>
		public static bool operator <= (VersionNumber v1, VersionNumber v2)
		{
			return (v1 < v2) || (v1 == v2);
		}

		/// <summary>
		/// Compares one version number to another for greater than or equal to.
		/// </summary>
		/// <param name="v1">The first version number to compare.</param>
		/// <param name="v2">The second version number to compare.</param>
		/// <returns>Whether or not the version number v1 is greater than or equal to the version number v2.</returns>
		public static bool operator >= (VersionNumber v1, VersionNumber v2)
		{
			return (v1 > v2) || (v1 == v2);
		}

		// Overrides

		public override bool Equals(object obj)
		{
			if (!(obj is VersionNumber))
			{
				return false;
			}

			VersionNumber v2 = (VersionNumber)obj;

			// This must agree with ==, so Id is ignored here as well.
			return (Major == v2.Major) && (Minor == v2.Minor);
		}

		public override int GetHashCode()
		{
			return (Major.GetHashCode()) ^ (Minor.GetHashCode());
		}

		// Private methods

		private string FormatMinorString()
		{
			// Only -1 prints as "x", and any other value prints as its number.
			switch (Minor)
			{
				default:
					return $"{Minor}";
				case -1:
					return "x";
			}
		}

		/// <summary>
		/// "n" and "x" both map to -1, so an "n" is written back out as "x".
		/// </summary>
		private static Int32 ParseMinorString(string minorString)
		{
			switch (minorString)
			{
				default:
					return Int32.Parse(minorString);
				case "n":
					return -1;
				case "x":
					return -1;
			}
		}

		/// <summary>
		/// "m" and "n" give a major of -1, while IsWildcard looks only at Minor.
		/// </summary>
		private static Int32 ParseWildcardString(string wildcardString)
		{
			switch (wildcardString)
			{
				case "m":
					return -1;
				case "n":
					return -1;
				default:
					return Int32.Parse(wildcardString);
			}
		}
	}
}
