using System;
using System.Collections.Generic;
using System.Diagnostics;
using ELTENOR.Library;
using Newtonsoft.Json;
using ELTENOR.Model;
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Evaluation
{
  /// <summary>
  /// Holds settings used to evaluate a SquatJump.
  /// </summary>
  public class SquatJumpEvaluatorOptions : BindableBase
  {
    private const string RPT_PREFIX = "Report";

    private SquatJumpSoMType _startOfMovementType;
    /// <summary>
    /// Defaults: 20 N threshold, 3 s stable period, 5 std devs. Both types and the offset start at
    /// their zero value. IsDefault and UpdateJumpParams compare against these.
    /// </summary>
    private double _startOfMovementThreshold = 20;
    private double _startOfTrialStablePeriod = 3; // Seconds
    private double _startOfMovementThresholdStdDevs = 5;
    private SquatJumpSoIType _startOfIntegrationType;
    private double _startOfIntegrationPeriodOffset;

    /// <summary>
    /// Gets or sets the start of movement definition.
    /// </summary>
    public SquatJumpSoMType StartOfMovementType
    {
      get { return _startOfMovementType; }
      set { SetProperty(ref _startOfMovementType, value); }
    }

    /// <summary>
    /// Gets or sets the start of movement threshold (N).
    /// </summary>
    public double StartOfMovementThreshold
    {
      get { return _startOfMovementThreshold; }
      set { SetProperty(ref _startOfMovementThreshold, value); }
    }

    /// <summary>
    /// Gets or sets the number of standard deviations for the start of movement threshold.
    /// </summary>
    public double StartOfMovementThresholdStdDevs
    {
      get { return _startOfMovementThresholdStdDevs; }
      set { SetProperty(ref _startOfMovementThresholdStdDevs, value); }
    }

    /// <summary>
    /// Gets or sets the start of trial stable period.
    /// </summary>
    public double StartOfTrialStablePeriod
    {
      get { return _startOfTrialStablePeriod; }
      set { SetProperty(ref _startOfTrialStablePeriod, value); }
    }


    /// <summary>
    /// Gets or sets the integration type start definition.
    /// </summary>
    public SquatJumpSoIType StartOfIntegrationType
    {
      get { return _startOfIntegrationType; }
      set { SetProperty(ref _startOfIntegrationType, value); }
    }

    /// <summary>
    /// Gets or sets the integration start time offset [s].
    /// </summary>
    public double StartOfIntegrationPeriodOffset
    {
      get { return _startOfIntegrationPeriodOffset; }
      set { SetProperty(ref _startOfIntegrationPeriodOffset, value); }
    }

    /// <summary>
    /// Gets the default jump options.
    /// </summary>
    public static SquatJumpEvaluatorOptions Default => new SquatJumpEvaluatorOptions();

    /// <summary>
    /// Gets if this instance is the default options (not serialized).
    /// </summary>
    [JsonIgnore]
    public bool IsDefault => Equals(Default);

    /// <summary>
    /// Gets a set of textual report strings.
    /// </summary>
    [JsonIgnore]
    public List<string> Report
    {
      get
      {
        return new List<string>
        {
          string.Format(StartOfMovementType.ToValueString(RPT_PREFIX), StartOfMovementThreshold, StartOfMovementThresholdStdDevs, StartOfTrialStablePeriod),
          string.Format(StartOfIntegrationType.ToValueString(RPT_PREFIX), StartOfMovementThreshold, StartOfIntegrationPeriodOffset * 1000),
        };
      }
    }

    /// <summary>
    /// Gets or sets an external settings provider.
    /// </summary>
    public static ISettings SettingsSource { get; set; }

    /// <summary>
    /// Reads the SquatJumpEvaluatorOptions.
    /// </summary>
    /// <returns>SquatJumpEvaluatorOptions.</returns>
    public static SquatJumpEvaluatorOptions ReadFromSettings()
    {
      try
      {
        // When an external source is set, it alone is used and the application settings are never
        // read. A null result falls back to the defaults.
        if (SettingsSource != null)
          return SettingsSource.GetSettingValue(SETTING_ID, (SquatJumpEvaluatorOptions)null) ?? new SquatJumpEvaluatorOptions();

        var options = new SquatJumpEvaluatorOptions();
        options.ReadFromAppSettings();
        return options;
      }
      catch (Exception)
      {
      }

      return new SquatJumpEvaluatorOptions();
    }

    private const string SETTING_ID = "SquatJumpEvaluatorOptions";

    /// <summary>
    /// Saves the SquatJumpOptions to the application settings.
    /// </summary>
    public bool SaveToSettings()
    {
      try
      {
        // Writes to the same store that ReadFromSettings reads from, so a round trip goes through
        // one place.
        if (SettingsSource != null)
        {
          SettingsSource.SetSettingValue(SETTING_ID, this);
        }
        else
        {
          SaveToAppSettings();
        }
        return true;
      }
      catch (Exception ex)
      {
        // Failures are only traced. Callers learn of them through the false return.
        Trace.TraceError("Failed to save SquatJumpEvaluatorOptions - " + ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Sets the jump parameters from the current options.
    /// To remain backwards compatible saved params will be removed if they match the defaults.
    /// </summary>
    /// <param name="jump">Jump to save params to.</param>
    public void UpdateJumpParams(Jump jump)
    {
      // Fetched once so all six comparisons use the same default instance.
      var defaults = Default;

      // Jump params hold doubles, so the enum values are stored as their numeric value. A value
      // equal to its default is cleared rather than stored, so jumps saved without these params
      // evaluate the same.
      jump.SetOrClearParamByDefault(Result.EVALOPT_SOM_TYPE, (double)StartOfMovementType, (double)defaults.StartOfMovementType);
      jump.SetOrClearParamByDefault(Result.EVALOPT_SOM_THRESHOLD, StartOfMovementThreshold, defaults.StartOfMovementThreshold);
      jump.SetOrClearParamByDefault(Result.EVALOPT_SOM_STDDEVS, StartOfMovementThresholdStdDevs, defaults.StartOfMovementThresholdStdDevs);
      jump.SetOrClearParamByDefault(Result.EVALOPT_SOI_TYPE, (double)StartOfIntegrationType, (double)defaults.StartOfIntegrationType);
      jump.SetOrClearParamByDefault(Result.EVALOPT_SOI_OFFSET, StartOfIntegrationPeriodOffset, defaults.StartOfIntegrationPeriodOffset);
      jump.SetOrClearParamByDefault(Result.EVALOPT_PRETRIAL_STABLE_PERIOD, StartOfTrialStablePeriod, defaults.StartOfTrialStablePeriod);
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
    public override string ToString()
    {
      return $"SoMType: {StartOfMovementType}, SoM Threshold: +/-{StartOfMovementThreshold}N, SoM Threshold StdDevs: {StartOfMovementThresholdStdDevs}, Trial Start: {StartOfTrialStablePeriod}s, SoIType: {StartOfIntegrationType}, SoI Offset {StartOfIntegrationPeriodOffset}ms";
    }

    /// <summary>
    /// Determines whether the specified <see cref="SquatJumpEvaluatorOptions"/> is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="SquatJumpEvaluatorOptions"/> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="SquatJumpEvaluatorOptions" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals(SquatJumpEvaluatorOptions obj)
    {
      if (obj is null)
        return false;

      if (ReferenceEquals(obj, this))
        return true;

      // Doubles are compared exactly: 20 and 20.0000001 count as different, so such values are not
      // treated as default.
      if (StartOfMovementType != obj.StartOfMovementType) return false;
      if (StartOfMovementThreshold != obj.StartOfMovementThreshold) return false;
      if (StartOfTrialStablePeriod != obj.StartOfTrialStablePeriod) return false;
      if (StartOfMovementThresholdStdDevs != obj.StartOfMovementThresholdStdDevs) return false;
      if (StartOfIntegrationType != obj.StartOfIntegrationType) return false;
      if (StartOfIntegrationPeriodOffset != obj.StartOfIntegrationPeriodOffset) return false;

      return true;
    }

    private void ReadFromAppSettings()
    {
      var settings = Properties.Settings.Default;

      // Stored as ints. The enum casts accept any integer, including ones with no named member.
      StartOfMovementType = (SquatJumpSoMType)settings.SquatJumpSoMType;
      StartOfMovementThreshold = settings.SquatJumpSoMThreshold;
      StartOfMovementThresholdStdDevs = settings.SquatJumpSoMThresholdStdDevs;
      StartOfTrialStablePeriod = settings.SquatJumpStartOfTrialStablePeriod;
      StartOfIntegrationType = (SquatJumpSoIType)settings.SquatJumpSoIType;
      // Holds seconds, matching StartOfIntegrationPeriodOffset.
      StartOfIntegrationPeriodOffset = settings.SquatJumpSoITimeOffset;
    }

    private void SaveToAppSettings()
    {
      var settings = Properties.Settings.Default;

      settings.SquatJumpSoMType = (int)StartOfMovementType;
      settings.SquatJumpSoMThreshold = StartOfMovementThreshold;
      settings.SquatJumpSoMThresholdStdDevs = StartOfMovementThresholdStdDevs;
      settings.SquatJumpStartOfTrialStablePeriod = StartOfTrialStablePeriod;
      settings.SquatJumpSoIType = (int)StartOfIntegrationType;
      settings.SquatJumpSoITimeOffset = StartOfIntegrationPeriodOffset;
      settings.Save();
    }
  }
}
