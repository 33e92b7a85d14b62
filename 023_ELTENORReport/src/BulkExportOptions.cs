namespace ELTENOR.Report
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using ELTENOR.Model;
    using ELTENOR.Library;
    using Newtonsoft.Json;
    using ELTENOR.ImportExport;

    /// <printsummary>
    /// Class to contain the settings to do with the exporting tests to Excel, such as the
    /// types of results to export, whether to export left/right/both, and how to arrange the Excel cells
    /// </printsummary>
    [SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Xml),
    XmlRoot("BulkExportOptionsSetting")]
    public class BulkExportOptions : IDeepCopyable<BulkExportOptions>, IXmlSerializable
    {
        /// <printsummary>
        /// Whether to use all results from all repeats, or just the first/average
        /// </printsummary>
        public bool ExportAllRepeats = true;

        /// <printsummary>
        /// The JumpType to export results for
        /// </printsummary>
        [JsonConverter(typeof(JumpTypeJsonConverter))]
        public JumpType ExportJumpType;

        /// <printsummary>
        /// How to export the trial results
        /// </printsummary>
        public ExportTrial ExportTrial;

        /// <summary>
        /// The result term whose max or min picks the key trial; it is used only when UsesKeyTrial
        /// is true.
        /// </summary>
        [JsonConverter(typeof(ResultTermJsonConverter))]
        public ResultTerm ExportKeyResult;

        /// <printsummary>
        /// List of results to export for selected jump type
        /// </printsummary>
        [JsonProperty(ItemConverterType = typeof(ResultTermJsonConverter))]
        public List<ResultTerm> ExportResults = new List<ResultTerm>();

        /// <printsummary>
        /// How the results are laid out in Excel
        /// </printsummary>
        public ExportOrientation ExportOrientation;

        /// <summary>
        /// Not written by WriteXml or read by ReadXml, so it is lost through XML settings.
        /// </summary>
        public ExportInclude ExportInclude = ExportInclude.AthleteExtId;

        [JsonIgnore]
        public bool UsesKeyTrial => ExportTrial == ExportTrial.MinOfKeyResult || ExportTrial == ExportTrial.MaxOfKeyResult;

        /// <summary>
        /// ExportKeyResult is copied only when set. ExportJumpType and the enum fields are assigned
        /// directly.
        /// </summary>
        public BulkExportOptions DeepCopy()
        {
            var bulkExportOptions = new BulkExportOptions();

            bulkExportOptions.ExportJumpType = this.ExportJumpType;
            bulkExportOptions.ExportTrial = ExportTrial;
            bulkExportOptions.ExportAllRepeats = this.ExportAllRepeats;
            if (ExportKeyResult != null) bulkExportOptions.ExportKeyResult = this.ExportKeyResult.DeepCopy();
            bulkExportOptions.ExportResults = this.ExportResults.DeepCopy();
            bulkExportOptions.ExportOrientation = this.ExportOrientation;
            bulkExportOptions.ExportInclude = ExportInclude;

            return bulkExportOptions;
        }


        #region IXmlSerializable

        /// <printsummary>
        /// XmlSerializable
        /// </printsummary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <printsummary>
        /// XmlSerializable
        /// 
        /// Changing this method changes the eltenor5.exe.config format and will impact customers w/ configured user settings.  Upgrading users
        /// settings won't be impacted and will match these serialized values.
        /// </printsummary>
        public void WriteXml(XmlWriter writer)
        {
            // Export jump types
            if (this.ExportJumpType != null)
            {
                writer.WriteElementString("ExportJumpTypeId", this.ExportJumpType.TypeId);
            }

            // Export trial type
            writer.WriteElementString("ExportTrial", EnumUtils.ToEnumName(this.ExportTrial));
            // An empty string stands for no key result, and ReadXml leaves the key result unset
            // when it reads one.
            writer.WriteElementString("ExportKeyResultId", this.ExportKeyResult != null ? this.ExportKeyResult.ReferenceId : "");

            // Write result names
            writer.WriteStartElement("ExportResultIds");
            foreach (var result in this.ExportResults)
            {
                writer.WriteElementString("string", result.ReferenceId);
            }

            writer.WriteEndElement();
            writer.WriteElementString("ExportOrientation", EnumUtils.ToEnumName(this.ExportOrientation));
        }

        /// <printsummary>
        /// XmlSerializable
        /// 
        /// Changing this method changes the eltenor5.exe.config format and will impact customers w/ configured user settings.  Upgrading users
        /// settings won't be impacted and will match these serialized values.
        /// </printsummary>
        public void ReadXml(XmlReader reader)
        {
            // Moves past the wrapper element onto the first child. Elements are then matched in
            // the order WriteXml writes them.
            reader.MoveToContent();
            reader.Read();

            // Export jump types
            if (reader.Name == "ExportJumpTypeId")
            {
                this.ExportJumpType = JumpTypeFactory.CreateJumpType(reader.ReadElementString());
            }

            if (reader.Name == "ExportTrial")
            {
                this.ExportTrial = EnumUtils.ParseEnum<ExportTrial>(reader.ReadElementString(), false);
            }

            if (reader.Name == "ExportKeyResultId")
            {
                var resultId = reader.ReadElementString();
                if (!string.IsNullOrEmpty(resultId))
                {
                    this.ExportKeyResult = Results.LookupReferenceResult(resultId);
                }
            }

            bool isEmpty = reader.IsEmptyElement;
            // ExportResultIds is required here. The empty-element check is needed because an empty
            // element has no end tag to read.
            reader.ReadStartElement("ExportResultIds");

            if (!isEmpty)
            {
                while (reader.Name == "string")
                {
                    var resultId = reader.ReadElementString("string");

                    if (!string.IsNullOrEmpty(resultId))
                    {
                        // Unknown reference ids are skipped rather than failing the whole settings
                        // load.
                        var result = Results.LookupReferenceResult(resultId);
                        if (result != null)
                        {
                            this.ExportResults.Add(result);
                        }
                    }
                }

                reader.ReadEndElement();
            }

            if (reader.Name == "ExportOrientation")
            {
                this.ExportOrientation = EnumUtils.ParseEnum<ExportOrientation>(reader.ReadElementString(), false);
            }

            // Consumes the wrapper end tag so the reader sits after this object for the enclosing
            // settings.
            reader.ReadEndElement();
        }

        #endregion  // IXmlSerializable
    }

    /// <printsummary>
    /// Class to contain a group of <see cref="BulkExportOptions"/>, stored by profile name.
    /// </printsummary>
    [SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Xml)]
    public class BulkExportProfiles
    {
        /// <printsummary>
        /// The BulkExportOption profiles
        /// </printsummary>
        public SerializableDictionary<string, BulkExportOptions> Profiles = new SerializableDictionary<string, BulkExportOptions>();

        [JsonIgnore]
        public IEnumerable<string> ProfileNames => Profiles.Keys;

        /// <printsummary>
        /// Get the specified profile if it exists. Otherwise returns null.
        /// </printsummary>
        /// <param name="profileName">The name of the profile to find the options of</param>
        public BulkExportOptions GetProfile(string profileName)
        {
            // Returns the stored instance, not a copy, so changes to it alter the saved profile.
            return this.Profiles.ContainsKey(profileName) ? this.Profiles[profileName] : null;
        }

        /// <printsummary>
        /// Add or edit a profile with the given name.
        /// </printsummary>
        public void SetProfile(string profileName, BulkExportOptions options)
        {
            if (options != null)
            {
                // Stores a copy so the caller's later edits do not change the profile. A null
                // options value deletes the profile.
                this.Profiles[profileName] = options.DeepCopy();
            }
            else if (this.Profiles.ContainsKey(profileName))
            {
                this.Profiles.Remove(profileName);
            }
        }

        /// <printsummary>
        /// Rename an existing profile to the given name.
        /// </printsummary>
        public void RenameProfile(string profileName, string newProfileName)
        {
            // Renaming to the same name leaves the profile as it is.
            if (this.Profiles.ContainsKey(profileName) && profileName != newProfileName)
            {
                // An existing profile with the new name is overwritten.
                this.Profiles[newProfileName] = this.Profiles[profileName];
                this.Profiles.Remove(profileName);
            }
        }

        /// <printsummary>
        /// Delete the profile with the given name
        /// </printsummary>
        public void RemoveProfile(string profileName, BulkExportOptions options)
        {
            // The options argument is not used; removal is by name only.
            if (this.Profiles.ContainsKey(profileName))
            {
                this.Profiles.Remove(profileName);
            }
        }

        /// <printsummary>
        /// Removes all of the profiles in the <see cref="Profiles"/> list.
        /// </printsummary>
        public void ClearBulkExportProfiles()
        {
            this.Profiles.Clear();
        }
    }
}
