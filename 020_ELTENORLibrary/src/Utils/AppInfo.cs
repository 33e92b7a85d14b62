/*
 * Builds an application identity from the entry assembly's name, title and version plus OS and
 * culture details, and derives client-info, user-agent and accept-language strings from it. A
 * static instance is set by Init or created lazily by Info and then shared. Each instance gets a
 * fresh SessionId, while SupportId is read from, or stored under, a current-user registry key so
 * it can persist across runs. ParseClientInfo reads the app id and version back out of a
 * ClientInfo or UserAgent string.
 */
using Microsoft.Win32;
using ELTENOR.Library.Interfaces;
using System;
using System.Reflection;
using System.Text;

namespace ELTENOR.Library.Utils
{
  public class AppInfo : IAppInfo
  {
    /// <summary>
    /// Shared instance returned by Info. Init replaces it, and IsInitialised and ValidAppId read it
    /// without creating one.
    /// </summary>
    protected static IAppInfo _info;


    public string AppId { get; }
    public string AppName { get; }
    public string AppTitle { get; }
    public string AppVersion { get; }
    public string AssemblyName { get; }
    public string OSInfo { get; }
    public string AppCulture { get; }
    public string OSCulture { get; }
    public string ClientInfo { get; }
    public string UserAgent { get; }
    public string AcceptLanguage { get; }

    public string SessionId { get; }
    public string SupportId { get; }


    protected AppInfo(Assembly assembly, string appId, string sharedKeyName)
    {
      var ass = assembly.GetName();

      AssemblyName = ass.Name;
      AppTitle = ExecutingAssemblyInfo.Title ?? AssemblyName;
      var appNameStintToLose = "PRIRAREL";
      // Removes a fixed literal from the title and trims the result; the title itself falls back
      // to the assembly name.
      AppName = string.IsNullOrEmpty(appNameStintToLose) ? AppTitle : AppTitle?.Replace(appNameStintToLose, "")?.Trim();
      AppVersion = ass.Version.ToString(3);
      OSInfo = SysInfo.OSInfo;
      AppId = string.IsNullOrWhiteSpace(appId) ? AssemblyName : appId;
      AppCulture = System.Globalization.CultureInfo.CurrentCulture?.Name;
      OSCulture = System.Globalization.CultureInfo.InstalledUICulture?.Name;
      SessionId = Base32.NewGuidString();
      SupportId = _GetCreateSupportId(sharedKeyName);


      // UI Version info
      // NOTE like this app/2.9.137.0 (WindowsMCE) 
      ClientInfo = AppId + ";" + AppVersion;
      UserAgent = AppId + "/" + AppVersion + " (" + OSInfo + ")";
      // Joins the current and installed UI culture names with a comma, for example "de-DE,en-US".
      AcceptLanguage = StringUtils.JoinClean(",", new[] { AppCulture, OSCulture });
    }

    public override string ToString()
    {
      return AppName == AppId ? UserAgent : $"{AppName} - {UserAgent}";
    }


    public static bool IsInitialised { get { return _info != null; } }
    public static string ValidAppId { get { var id = _info?.AppId; return string.IsNullOrWhiteSpace(id) ? "NoApp" : id; } }

    /// <summary>
    /// Falls back to the executing assembly when there is no entry assembly.
    /// </summary>
    public static IAppInfo Init(string appId, string sharedKeyName) { return _info = new AppInfo(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), appId, sharedKeyName); }
    public static IAppInfo Init(IAppInfo appInfo) { return _info = appInfo; }

    /// <summary>
    /// Without a prior Init this builds a default instance with a null app id and key name, so
    /// AppId is the assembly name and SupportId is a fresh value that is not stored.
    /// </summary>
    public static IAppInfo Info
    {
      get
      {
        // good to use the basename of the entry assemply so it is replaceable
        if (_info == null)
          _info = new AppInfo(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), null, null);

        return _info;
      }
    }



    public static string ParseClientInfo(string clientInfo, out Version appVersion)
    {
      appVersion = null;
      if (string.IsNullOrWhiteSpace(clientInfo))
        return null;

      // Splits on ';', '/' and space, so both the ClientInfo "app;2.9.137" and the UserAgent
      // "app/2.9.137 (OS)" yield app id "app" and version 2.9.137. Empty parts are kept, so
      // "app;;1.0" leaves the version null.
      var nameVersion = clientInfo.Trim().Split(";/ ".ToCharArray());

      var appId = nameVersion.Length > 0 ? nameVersion[0] : null;

      if (nameVersion.Length > 1 && Version.TryParse(nameVersion[1], out Version version))
        appVersion = version;

      return appId;
    }




    /// <summary>
    /// Reads SupportId under the named current-user key and, if it is blank or missing, creates the
    /// key and stores a new value. A null or empty key name or any registry failure ends in the
    /// catch, which returns the value already read or a new, unstored one.
    /// </summary>
    private static string _GetCreateSupportId(string sharedKeyName)
    {
      string supportId = null;

      try
      {
        if (string.IsNullOrEmpty(sharedKeyName))
          throw new Exception("Invalid Support ID key name");

        using (var currentKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
        {
          using (var key = currentKey.OpenSubKey(sharedKeyName))
          {
            supportId = key?.GetString(nameof(SupportId), "");
            if (!supportId.IsEmptyOrWhiteSpace())
              return supportId;
          }

          using (var key = currentKey.CreateSubKey(sharedKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree))
          {
            supportId = Base32.NewGuidString();
            key?.SetString(nameof(SupportId), supportId);
            return supportId;
          }
        }
      }
      catch (Exception)
      {
        return supportId.IsEmptyOrWhiteSpace() ? Base32.NewGuidString() : supportId;
      }
    }




  }
}
