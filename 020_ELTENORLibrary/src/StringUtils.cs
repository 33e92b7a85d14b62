using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ELTENOR.Library
{
    /// <summary>
    /// Utility and helper methods for string management, concatenation, encryption, etc.
    /// </summary>
    public static class StringUtils
    {
        #region Sub-string and structured text extra sub-string helpers

        /// <summary>
        /// Truncate a string parameter with an optional trailer that won't take the length over the maximum
        /// </summary>
        /// <param name="str">String value to truncate</param>
        /// <param name="maxLength">Maximum length to truncate to (will not exceed including trailer length)</param>
        /// <param name="trailer">Optional trailer - defaults to ellipsis "..."</param>
        /// <returns>String truncated to not exceed maxLength including length of trailer string</returns>
        public static string TrimLength(string str, int maxLength, string trailer = "...")
        {
            // This check runs before the null check on str, so it throws even when str is null. A
            // null trailer throws NullReferenceException.
            if (maxLength < trailer.Length)
                throw new ArgumentException("Maximum length must allow at least enough space for trailer " + trailer);
            // Strings exactly maxLength long are returned unchanged. Example: ("abcdefgh", 6)
            // gives "abc...".
            if (str is object && str.Length > maxLength )
                return str.Substring(0, maxLength - trailer.Length) + trailer;
            return str;
        }

        /// <summary>
        /// "Smart" concatenate method - only include separator between values if each value contains something. 
        /// Allows for simple concatenation by multiple calls including only separators
        /// between values, not at the start or end.
        /// </summary>
        /// <param name="separator">String to add between each value</param>
        /// <param name="values">String values to concatenate, including space additions</param>
        /// <returns>Concatenated string of all values, including separation strings between values but
        /// nothing at the start or end.
        /// </returns>
        public static string JoinClean(string separator, params string[] values)
        {
            // Example: JoinClean(", ", "a", "", null, "b") gives "a, b". Included values are not
            // trimmed.
            if (separator is null) 
                throw new ArgumentNullException(nameof(separator));
            if (values is null) 
                return null;
            string res = "";
            foreach (string val in values )
            {
                if (!string.IsNullOrWhiteSpace(val) )
                {
                    if (res.Length > 0)
                        res += separator;
                    res += val;
                }
            }
            return res;
        }

        /// <summary>
        /// Smart concatenation method, assumes all values are meaningful and adds separator between values
        /// </summary>
        /// <param name="separator">String to add between values (but not at start or end)</param>
        /// <param name="values">Values to concatenate</param>
        /// <returns>Smart concatenation of string values</returns>
        public static string Concat(string separator, params string[] values)
        {
            if (separator is null)
                throw new ArgumentNullException(nameof(separator));
            if (values is null)
                return null;
            // Null elements are joined as empty text. Example: Concat("/", "a", "b") gives "a/b/".
            // Concat("/", "") gives "", with no trailing separator.
            string res = string.Join(separator, values);
            if (res.Length > 0)
                res += separator;
            return res;
        }

        /// <summary>
        /// As StringUtils.Concat, but trim trailing separators from contributing values (NULLS ignored)
        /// </summary>
        /// <param name="separator"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string ConcatTrim(string separator, params string[] values)
        {
            if (separator is null)
                throw new ArgumentNullException(nameof(separator));
            if (values is null)
                return null;
            // Trailing blank values are dropped. Blank values in the middle are kept as empty
            // text.
            int last = values.Length - 1;
            while( last >=0 && string.IsNullOrWhiteSpace(values[last]) )
            {
                last--;
            }
            string res = "";
            for( int k = 0; k <= last; k++)
            {
                // Example: ConcatTrim("/", " a ", null, "b", " ") gives "a//b/".
                res += (values[k] ?? "").Trim() + separator;
            }
            return res;
        }

        /// <summary>
        /// Natural-comparison method, test and compare 2 strings with no '<' or '>' comparators, 
        /// callable from the library without dependency on the app
        /// </summary>
        /// <param name="strA">String to compare</param>
        /// <param name="strB">Compare against this string</param>
        /// <returns>If strA &lt; strB, return integer less than zero, if strA == strB, returns zero, if strA greater than strB
        /// return integer greater than zero.</returns>
        public static int CompareNatural(string strA, string strB)
        {
            // https://stackoverflow.com/questions/11500045/natural-number-sort-in-c-sharp
            Func<string, object> convertFunc = (str) => { if (!int.TryParse(str, out int newInt)) return str; return newInt; };
            // Spaces are removed before splitting. The capture group keeps digit runs, so "file
            // 10" becomes "file", 10, "". Digit runs too large for an int stay as strings. A null
            // input throws.
            IEnumerable<object> strANums = Regex.Split(strA.Replace(" ", ""), "([0-9]+)").Select(convertFunc);
            IEnumerable<object> strBNums = Regex.Split(strB.Replace(" ", ""), "([0-9]+)").Select(convertFunc);
            return new EnumerableComparer<object>().Compare(strANums, strBNums);
        }

        #endregion

        #region Resource handling utility methods

        /// <summary>
        /// Stores resource managers so that they don't have to be constantly recreated for every resource when the same one is loaded time and time again
        /// </summary>
        private static ConcurrentDictionary<string, ResourceManager> _resourceManagers = new ConcurrentDictionary<string, ResourceManager>();

        /// <summary>
        /// Stores resource namespaces either registered by the app or detected for the assembly that the app is being run in
        /// </summary>
        private static readonly ConcurrentDictionary<string, String> ResourceNamespaces = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Captured once, when the class is first used. If there is no entry assembly this is null,
        /// and GetResourceString then falls back to its own caller, which is this library.
        /// </summary>
        private static Assembly AppResourceAssembly { get; } = Assembly.GetEntryAssembly();

        /// <summary>
        /// Obtain the namespace for the Resources class of the given assemlby - if not already registered. (Registration 
        /// is usually to be done on startup of the app, where each library and the end project can register its own)
        /// </summary>
        /// <param name="assembly">Assembly to work out namespace for - if not already registered</param>
        /// <returns>Name of the Resources class (e.g. "MyApp.Properties.Resources"), or null if none is found</returns>
        public static string GetResourcesNamespace(Assembly assembly)
        {
            String assemblyName = assembly.GetName().Name;
            // The cache is keyed by simple assembly name, so two assemblies with the same simple
            // name share one entry.
            if (ResourceNamespaces.TryGetValue(assemblyName, out string nameSpace))
            {
                return nameSpace;
            }

            // Find the first Resources class within all the types of this assembly

            nameSpace = assembly.GetTypes()
                .Where(t => t.Name == "Resources" && t.FullName.Contains("Properties.Resources"))
                .Select(t => t.FullName)
                .FirstOrDefault();
            // A failed lookup is not cached, so every call for such an assembly scans GetTypes
            // again.
            if (String.IsNullOrEmpty(nameSpace))
                return null; // Not found    
            // TryAdd keeps any value that a registration or another thread added first.
            ResourceNamespaces.TryAdd(assemblyName, nameSpace);
            return nameSpace;
        }

        /// <summary>
        /// Register the full name of the Resources class for the appropriate assembly, e.g. "MyApp.Properties.Resources"
        /// </summary>
        /// <param name="assembly">Assembly to register Resources class namespace for</param>
        /// <param name="resourcesClassName">Resources class full name, e.g. "MyApp.Properties.Resources"</param>
        public static void RegisterAssembyResourcesNamespace(Assembly assembly, string resourcesClassName)
        {
            String assemblyName = assembly.GetName().Name;
            // TryAdd never replaces an existing entry. Register before the first lookup, or the
            // detected name stays in place.
            ResourceNamespaces.TryAdd(assemblyName, resourcesClassName);
        }

        /// <summary>
        /// Given a resource ID string, e.g. as obtained from C# resource creations/references as <c>${Resources.MyResource}</c>, where the key
        /// (or resId) is <c>MyResource</c>, return the string from the supplied (known) namespace assembly resource file for the current UI culture.
        /// </summary>
        /// <param name="resId">Resource lookup string ID, e.g. <c>Key1</c>, in the given Resources file</param>
        /// <param name="def">Default string to return if resID lookup fails - to avoid lookup fail exceptions so use carefully</param>
        /// <param name="assembly">Override the default assembly [which is the *initiaing* assemby for this String Resource lookup, i.e.
        /// the one that called this routine - you'll usually only need to override this with library-based calls when an app uses a library and
        /// should ask for the library's resources]</param>
        /// <param name="culture">Specify a culture other than the current UI culture</param>
        /// <returns>String from the Resource file for the given language/culture, or the supplied default if not found</returns>
        public static string GetResourceString(string resId, string def, Assembly assembly = null, CultureInfo culture = null)
        {
            // Note: https://www.codeproject.com/Articles/77054/Using-C-Resource-File-in-a-Class-Library-Assembly

            if (string.IsNullOrEmpty(resId))
                return def;
            // GetCallingAssembly names the assembly of the method that called GetResourceString.
            // Libraries calling through another helper must pass their own assembly.
            Assembly call = assembly ?? Assembly.GetCallingAssembly();
            string nameSpace = GetResourcesNamespace(call);
            if (nameSpace is null)
                return def;
            // Managers are cached by Resources class name. Two threads may both create one, and
            // TryAdd keeps only the first.
            if( !_resourceManagers.TryGetValue(nameSpace, out ResourceManager resourceManager))
            {
                resourceManager = new ResourceManager(nameSpace, call);
                _resourceManagers.TryAdd(nameSpace, resourceManager);
            }
            // A null culture uses the current UI culture. A missing key returns null and falls
            // back to def.
            string res = (culture is null) ? resourceManager.GetString(resId) :
                            resourceManager.GetString(resId, culture);
            return res ?? def;
        }

        /// <summary>
        /// Given a resource ID string, e.g. as obtained from C# resource creations/references as <c>${Resources.MyResource}</c>, where the key
        /// (or resId) is <c>MyResource</c>, return the string from the supplied (known) namespace assembly resource file for the current UI culture.
        /// </summary>
        /// <param name="resId">Resource lookup string ID, e.g. <c>Key1</c>, in the given Resources file</param>
        /// <param name="def">Default string to return if resID lookup fails - to avoid lookup fail exceptions so use carefully</param>
        /// <param name="culture">Specify a culture other than the current UI culture</param>
        /// <returns>String from the Resource file for the given language/culture, or the supplied default if not found</returns>
        public static string GetAppResourceString(string resId, string def, CultureInfo culture = null)
        {
            return GetResourceString(resId, def, AppResourceAssembly, culture);
        }

        /// <summary>
        /// Given a base name and optional prefix for a named resource, look up the resource and return the resource result,
        /// OR the simple name (with prefix if supplied) if no resource is found for it
        /// </summary>
        /// <param name="name">Resource identifier</param>
        /// <param name="prefix">Optional prefix to prepend with underscore separator, as used in the Resource files</param>
        /// <param name="assembly">Assembly to look in - default <c>null</c> uses the app assembly</param>
        /// <param name="def">Default to apply if resource is missing. Default is <c>null</c> which will return name (and prefix if supplied)</param>
        /// <returns>String as read from Resources file if found, else the given default string</returns>
        public static string GetNamedResourceString(this string name, string prefix = "", Assembly assembly = null, string def = null)
        {
            // Example: name "Save" with prefix "Cmd" gives the key "Cmd_Save". With def null,
            // "Cmd_Save" is also the fallback result.
            string resId = name; 
            if (!string.IsNullOrWhiteSpace(prefix))
                resId = prefix + "_" + resId;
            // A null assembly means the entry assembly here, not the caller's assembly as in
            // GetResourceString.
            Assembly Resource = assembly ?? AppResourceAssembly;
            string resValue = GetResourceString(resId, def ?? resId, Resource, null);
            return resValue;
        }


        #endregion


        #region Password Encryption helpers

        /// <summary>
        ///  Encrypt a password using the .NET ProtectedData.Protect method for encryption for current user only, as a text string
        /// </summary>
        /// <param name="pwd">Text of password to encrypt</param>
        /// <returns>Password characters encrypted and formatted as a hex byte sequence separated by '-' like "1B-2F-3D-B3" etc</returns>
        public static string EncryptPassword(this string pwd)
        {
            // Null or empty input is returned as is, so it round-trips through DecryptPassword
            // unchanged.
            if (string.IsNullOrEmpty(pwd))
                return pwd;
            try
            {
                // CurrentUser scope means only the same Windows user account can unprotect the
                // value. The output is upper-case hex pairs joined by '-', which DecryptPassword
                // parses back.
                return BitConverter.ToString(
                    ProtectedData.Protect(Encoding.UTF8.GetBytes(pwd), null, DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException ex)
            {
                // Only CryptographicException is wrapped, and the original is kept as the inner
                // exception.
                throw new Exception("Error encrypting password - please re-enter password string", ex);
            }
        }

        /// <summary>
        /// Decrypt a password string encrypted by <see cref="EncryptPassword(string)"/>
        /// </summary>
        /// <param name="encrypted">Encrypted version of text (from <see cref="EncryptPassword(string)"/>)</param>
        /// <returns>Decrypted paseword string</returns>
        public static string DecryptPassword(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
                return encrypted;
            try
            {
                // A part that is not valid hex throws FormatException, which is not wrapped and
                // passes straight to the caller.
                string[] hexByteStrings = encrypted.Split('-');
                byte[] encryptedBytes = new byte[hexByteStrings.Length];
                for (int k = 0; k < encryptedBytes.Length; k++)
                {
                    encryptedBytes[k] = Convert.ToByte(hexByteStrings[k], 16);
                }
                byte[] unencryptedBytes =
                    ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(unencryptedBytes);
            }
            catch (CryptographicException ex)
            {
                throw new Exception("Error decrypting password - please re-enter password string", ex);
            }
        }

        #endregion

        /// <summary>
        /// Replace the file extension for the supplied (probably full underlined) file path - typically used to append extensions
        /// to full file paths - and includes the directory and the same file name but with a new extension requested.
        /// </summary>
        /// <param name="filepath">File path to change extension for</param>
        /// <param name="ext">New filename extension</param>
        /// <returns>Supplied filepath with the extension appended/dded</returns>
        public static string ReplaceFilePathExtension(this string filepath, string ext)
        {
            // ext must include its dot. Example: ("C:\a\b.txt", ".bak") gives "C:\a\b.bak". A bare
            // file name has an empty directory, so only the new name is returned.
            string dir = System.IO.Path.GetDirectoryName(filepath);
            string filename = System.IO.Path.GetFileNameWithoutExtension(filepath) + ext;
            return System.IO.Path.Combine(dir, filename);
        }

        /// <summary>
        /// Generate a hashcode of this string and an optional seed value
        /// </summary>
        /// <param name="value">String value to convert into hash</param>
        /// <param name="seed">Optional seed to include in the text string before hasing</param>
        /// <param name="replaceEmpty">OPTIONAL - text to use to generate hash if calling text is empty or null</param>
        /// <returns>Hash string representation</returns>
        public static string Hash(this string value, string seed = null, string replaceEmpty = null)
        {
            // Null or empty input is hashed as replaceEmpty, or as "" when replaceEmpty is null.
            if (value.IsNullOrEmpty())
                value = replaceEmpty ?? "";
            // The seed is a plain prefix, so Hash("x", "s") equals Hash("sx"). A blank seed is
            // ignored.
            if (!seed.IsEmptyOrWhiteSpace())
                value = seed + value;
            using (System.Security.Cryptography.SHA1CryptoServiceProvider hasher = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                using (MemoryStream ms =
                    new MemoryStream(Encoding.UTF8.GetBytes(value)))
                {
                    // SHA-1 gives 20 bytes, which encode to a 28-character Base64 string ending in
                    // '='.
                    return Convert.ToBase64String(hasher.ComputeHash(ms));
                }
            }
        }

        /// <summary>
        /// Generate a 32-character hashcode of this string and an optional seed value
        /// </summary>
        /// <param name="value">String value to convert into hash</param>
        /// <param name="hyphenate">If true, insert hyphen every 4 characters</param>
        /// <param name="seed">Optional seed to include in the text string before hasing</param>
        /// <param name="replaceEmpty">OPTIONAL - text to use to generate hash if calling text is empty or null</param>
        /// <returns>32 character lower case hash character string</returns>
        public static string Hash32(string value, bool hyphenate = false, string seed = null, string replaceEmpty = null)
        {
            if (value.IsNullOrEmpty())
                value = replaceEmpty ?? "";
            if (!seed.IsEmptyOrWhiteSpace())
                value = seed + value;
            using (System.Security.Cryptography.SHA1CryptoServiceProvider hasher = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                using (MemoryStream ms =
                    new MemoryStream(Encoding.UTF8.GetBytes(value)))
                {
                    // The 160-bit SHA-1 result divides into exactly 32 five-bit groups.
                    return Base32.ToBase32String(hasher.ComputeHash(ms), hyphenate);
                }
            }
        }

        /// <summary>
        /// Take a string and extract initials based on some heuristics
        /// </summary>
        /// <param name="name">String to extract initials from</param>
        /// <returns>Extacted initials</returns>
        public static string ExtractInitialsFromName(string name)
        {
            // Remove punctuation, symbols, control characters and numbers
            string output = Regex.Replace(name, @"[\p{P}\p{S}\p{C}\p{N}]+", "");

            // Replace unicode whitespaces with 1 space
            output = Regex.Replace(output, @"\p{Z}+", " ");

            // Remove Jr, Sr and Roman numerals
            output = Regex.Replace(output.Trim(), @"\s+(?:[JS]R|I{1,3}|I[VX]|VI{0,3})$", "", RegexOptions.IgnoreCase);

            // Extract initials
            output = Regex.Replace(output, @"^(\p{L})[^\s]*(?:\s+(?:\p{L}+\s+(?=\p{L}))?(?:(\p{L})\p{L}*)?)?$", @"$1$2").Trim();

            // Example: "Mary Ann Smith Jr." gives "MS". When the pattern does not match the whole
            // name, the cleaned text itself is cut to its first two characters. A null name
            // throws.
            if (output.Length > 2)
            {
                output = output.Substring(0, 2);
            }

            // Invariant upper-casing keeps the initials independent of the current culture.
            return output.ToUpperInvariant();
        }
    }
}
