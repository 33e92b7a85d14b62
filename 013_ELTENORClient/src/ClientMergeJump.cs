/*
 * Merge handler for jumps, built on ClientMerge, which supplies the Remote, Local and Compare
 * jumps and the IsFavourRemote flag. It handles Remote's property-change notifications by property
 * name. Each name is compared with its own notion of equality: plain equality, entity ids,
 * attribute value ids, trial ids, or object reference. The two static comparers define equality
 * for the attribute and trial lists. Property names not handled below are ignored, so neither
 * Local nor Compare changes for them.
 */
using ELTENOR.Library;
using Library = ELTENOR.Library;
using ELTENOR.ImportExport;
using ImportExport = ELTENOR.ImportExport;
using ELTENOR.Model;
using Model = ELTENOR.Model;
using ELTENOR.Client;
using Client = ELTENOR.Client;
using ELTENOR.Evaluation;
using Evaluation = ELTENOR.Evaluation;
using LorreTra.ClientModel;
using System;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Client
{
    /// <summary>
    /// Three-way merge of a jump: each remote property change is copied into Local only when
    /// favouring remote or when Local still matches the old Compare baseline, then into the
    /// baseline, so unsaved local edits survive.
    /// </summary>
    public class ClientMergeJump : ClientMerge<Model.Jump>
    {
        public ClientMergeJump(IClientRegister service, bool isFavourRemote = true)
            : base(service, isFavourRemote)
        {
        }

        /// <summary>
        /// Attributes count as equal when their ValueId matches, so two lists of different
        /// attribute instances with the same value ids compare as equal.
        /// </summary>
        static private bool _attributeComparer(Model.Attribute x, Model.Attribute y)
        {
            return x.ValueId == y.ValueId;
        }

        /// <summary>
        /// Trials are matched only by Id, so an edit inside a trial with an unchanged Id does not
        /// count as a list change here.
        /// </summary>
        static private bool _trialComparer(Model.Trial x, Model.Trial y)
        {
            return x.Id == y.Id;
        }

        protected override void Remote_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The Local and Compare values are read once into locals for the whole switch.
            var local = Local;
            var compare = Compare;
            switch (e.PropertyName)
            {
                // The local test runs before compare is updated, so "local equals compare" here
                // means local still holds the last seen remote value.
                case "Id":
                    // Worked case with IsFavourRemote false: compare 70, local 72 from a user
                    // edit, and a remote change to 75. Local stays 72 because it differs from 70,
                    // and compare becomes 75. Had local still been 70, it would become 75. The
                    // same pattern repeats for every case below.
                    if (Remote.Id != compare.Id)
                    {
                        if (IsFavourRemote || local.Id == compare.Id)
                        {
                            local.Id = Remote.Id;
                        }
                        compare.Id = Remote.Id;
                    }
                    break;

                case "JumpType":
                    // The change is detected through JumpTypeId, but the whole JumpType is
                    // assigned, so both Local and Compare get the remote JumpType reference.
                    if (Remote.JumpTypeId != compare.JumpTypeId)
                    {
                        if (IsFavourRemote || local.JumpTypeId == compare.JumpTypeId)
                        {
                            local.JumpType = Remote.JumpType;
                        }
                        compare.JumpType = Remote.JumpType;
                    }
                    break;

                case "Athlete":
                    // Athlete is compared by entity id with EntityLink.IsEqualIds rather than by
                    // reference, so a different object with the same id is not treated as a
                    // change.
                    if (!EntityLink.IsEqualIds(Remote.Athlete, compare.Athlete))
                    {
                        if (IsFavourRemote || EntityLink.IsEqualIds(local.Athlete, compare.Athlete))
                        {
                            local.Athlete = Remote.Athlete;
                        }
                        compare.Athlete = Remote.Athlete;
                    }
                    break;

                case "Param":
                    if (Remote.Param != compare.Param)
                    {
                        if (IsFavourRemote || local.Param == compare.Param)
                        {
                            local.Param = Remote.Param;
                        }
                        compare.Param = Remote.Param;
                    }
                    break;

                case "Param2":
                    if (Remote.Param2 != compare.Param2)
                    {
                        if (IsFavourRemote || local.Param2 == compare.Param2)
                        {
                            local.Param2 = Remote.Param2;
                        }
                        compare.Param2 = Remote.Param2;
                    }
                    break;

                case "ParamJson":
                    if (Remote.ParamJson != compare.ParamJson)
                    {
                        if (IsFavourRemote || local.ParamJson == compare.ParamJson)
                        {
                            local.ParamJson = Remote.ParamJson;
                        }
                        compare.ParamJson = Remote.ParamJson;
                    }
                    break;

                case "Weight":
                    if (Remote.Weight != compare.Weight)
                    {
                        if (IsFavourRemote || local.Weight == compare.Weight)
                        {
                            local.Weight = Remote.Weight;
                        }
                        compare.Weight = Remote.Weight;
                    }
                    break;

                case "Notes":
                    if (Remote.Notes != compare.Notes)
                    {
                        if (IsFavourRemote || local.Notes == compare.Notes)
                        {
                            local.Notes = Remote.Notes;
                        }
                        compare.Notes = Remote.Notes;
                    }
                    break;

                case "Analysed":
                case "AnalysedOffset":
                case "AnalysedTimezone":
                    // Any of the three analysed property names leads here. All three fields are
                    // compared together and copied as one unit through CopyAnalysed, so a local
                    // edit to any one of them protects all three.
                    if (Remote.Analysed != compare.Analysed || Remote.AnalysedOffset != compare.AnalysedOffset || Remote.AnalysedTimezone != compare.AnalysedTimezone)
                    {
                        if (IsFavourRemote || (local.Analysed == compare.Analysed && local.AnalysedOffset == compare.AnalysedOffset && local.AnalysedTimezone == compare.AnalysedTimezone))
                        {
                            local.CopyAnalysed(Remote);
                        }
                        compare.CopyAnalysed(Remote);
                    }
                    break;

                case "Metadata.Recorded":
                    // The recorded timestamp, offset and timezone under Metadata are treated as
                    // one unit, like the analysed trio above.
                    if (Remote.Metadata.Recorded != compare.Metadata.Recorded || Remote.Metadata.RecordedOffset != compare.Metadata.RecordedOffset || Remote.Metadata.RecordedTimezone != compare.Metadata.RecordedTimezone)
                    {
                        if (IsFavourRemote || (local.Metadata.Recorded == compare.Metadata.Recorded && local.Metadata.RecordedOffset == compare.Metadata.RecordedOffset && local.Metadata.RecordedTimezone == compare.Metadata.RecordedTimezone))
                        {
                            local.Metadata.CopyRecorded(Remote.Metadata);
                        }
                        compare.Metadata.CopyRecorded(Remote.Metadata);
                    }
                    break;

                case "AnalysisInfo":
                    if (Remote.AnalysisInfo != compare.AnalysisInfo)
                    {
                        if (IsFavourRemote || local.AnalysisInfo == compare.AnalysisInfo)
                        {
                            local.AnalysisInfo = Remote.AnalysisInfo;
                        }
                        compare.AnalysisInfo = Remote.AnalysisInfo;
                    }
                    break;

                case "AnalysedBy":
                    if (Remote.AnalysedBy != compare.AnalysedBy)
                    {
                        if (IsFavourRemote || local.AnalysedBy == compare.AnalysedBy)
                        {
                            local.AnalysedBy = Remote.AnalysedBy;
                        }
                        compare.AnalysedBy = Remote.AnalysedBy;
                    }
                    break;

                case "Recording":
                    if (!EntityLink.IsEqualIds(Remote.Recording, compare.Recording))
                    {
                        if (IsFavourRemote || EntityLink.IsEqualIds(local.Recording, compare.Recording))
                        {
                            local.Recording = Remote.Recording;
                        }
                        compare.Recording = Remote.Recording;
                    }
                    break;

                case "Attributes":
                    // Both Local and Compare receive separate deep copies of the remote
                    // attributes. This keeps the two jumps from sharing attribute instances with
                    // Remote or with each other, and null entries stay null.
                    if (!Remote.Attributes.ContentEquals(compare.Attributes, _attributeComparer))
                    {
                        if (IsFavourRemote || local.Attributes.ContentEquals(compare.Attributes, _attributeComparer))
                        {
                            local.SetAttributes(Remote.Attributes.Select(a => a?.DeepCopy()));
                        }
                        compare.SetAttributes(Remote.Attributes.Select(a => a?.DeepCopy()));
                    }
                    break;

                case "Trials":
                    // The change test uses trial ids only, and CopyTrials then copies the remote
                    // trials into each target.
                    if (!Remote.Trials.ContentEquals(compare.Trials, _trialComparer))
                    {
                        if (IsFavourRemote || local.Trials.ContentEquals(compare.Trials, _trialComparer))
                        {
                            local.CopyTrials(Remote);
                        }
                        compare.CopyTrials(Remote);
                    }
                    break;

                case "Info":
                    // Info is compared by reference only, so a replaced Info object counts as a
                    // change even if its contents are the same.
                    if (!Object.ReferenceEquals(Remote.Info, compare.Info))
                    {
                        if (IsFavourRemote || Object.ReferenceEquals(local.Info, compare.Info))
                        {
                            local.Info = Remote.Info;
                        }
                        compare.Info = Remote.Info;
                    }
                    break;
            }
        }

    }
}
