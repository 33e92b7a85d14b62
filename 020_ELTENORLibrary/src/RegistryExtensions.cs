/*
 * Typed get and set helpers on RegistryKey: booleans and ints are stored as DWORD, while strings,
 * dates, GUIDs and enums are stored as text, and each getter returns a default when the value is
 * absent or of another type.
 */
using Microsoft.Win32;
using System;

namespace ELTENOR.Library
{
  public static class RegistryExtensions
  {
    public static void SetBool(this RegistryKey key, string name, bool value)
    {
      key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
    }
    public static bool GetBool(this RegistryKey key, string name, bool def = false)
    {
      // Any nonzero DWORD reads as true; a value stored as a string, even "1", yields the default.
      return (key.GetValue(name) is int ret ? ret != 0 : def);
    }

    public static void SetInt(this RegistryKey key, string name, int value)
    {
      key.SetValue(name, value, RegistryValueKind.DWord);
    }
    public static int GetInt(this RegistryKey key, string name, int def = 0)
    {
      return (key.GetValue(name) is int ret ? ret : def);
    }

    public static void SetString (this RegistryKey key, string name, string value)
    {
      key.SetValue(name, value ?? "", RegistryValueKind.String);
    }
    public static string GetString (this RegistryKey key, string name, string def = "")
    {
      return (key.GetValue(name) is string ret ? ret : def);
    }

    public static void SetDateTime (this RegistryKey key, string name, DateTime value)
    {
      // The round-trip "o" format keeps full precision and the DateTimeKind, which RoundtripKind
      // restores on read.
      key.SetValue(name, value.ToString("o"), RegistryValueKind.String);
    }
    public static DateTime GetDateTime (this RegistryKey key, string name, DateTime def)
    {
      object value = key.GetValue(name);
      try
      {
        // Text that fails to parse is caught and returns the default instead of throwing.
        return (value is string ret ? DateTime.Parse(ret, null, System.Globalization.DateTimeStyles.RoundtripKind) : def);
      }
      catch (Exception) { return def; }
    }

    public static void SetGuid (this RegistryKey key, string name, Guid? value)
    {
      try
      {
        // A null Guid removes the stored value rather than writing an empty string; any registry
        // exception here is swallowed.
        if (value.HasValue) key.SetValue(name, value.Value.ToString("N"), RegistryValueKind.String);
        else if (key.GetValue(name) != null) key.DeleteValue(name);
      }
      catch (Exception) { }
    }

    public static Guid? GetGuid (this RegistryKey key, string name, Guid? def = null)
    {
      object value = key.GetValue(name);
      try
      {
        // Guid.Parse accepts the hyphen-free "N" form that SetGuid writes, as well as the other
        // standard forms.
        return (value is string ret) ? Guid.Parse(ret) : def;
      }
      catch (Exception) { return def; }
    }

    public static void SetEnum<TEnum> (this RegistryKey key, string name, TEnum value) where TEnum : struct, IConvertible
    {
      key.SetValue(name, value.ToString(), RegistryValueKind.String);
    }
    public static TEnum GetEnum<TEnum> (this RegistryKey key, string name, TEnum def= default(TEnum)) where TEnum : struct, IConvertible
    {
      object value = key.GetValue(name);
      try
      {
        // Enums are stored as their ToString text and read back through ParseEnum; any exception
        // from that parse returns the default.
        return (value is string ret ? ret.ParseEnum<TEnum>() : def);
      }
      catch (Exception) { return def; }
    }
  }
}
