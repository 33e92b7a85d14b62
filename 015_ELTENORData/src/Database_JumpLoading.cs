/*
 * Turns stored jump rows into model Jump objects and can also load their trials and evaluation
 * results. GetJumpById reads the row while holding ProtectDB. FillJumpInternal then sets the
 * links, metadata, attributes and notes, and _LoadJumpTrialData adds trials in start-time order,
 * calling LoadTrialResultsForJump when results are asked for. For athlete and recording links, a
 * Direct link request loads the linked entity; any other request builds a link from the id alone.
 * CountMatchingJumps and GetJumps query jumps by athlete.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {

        private ELTENOR.Model.Jump FillJumpInternal(Jump dbJump, EntityLinkRequest linkRequest, EntityInfo info = null)
        {
            // With Direct, the athlete is loaded and its link taken, so an athlete id with no
            // stored athlete gives a null link. Any other request gives an id-only link without a
            // lookup.
            EntityLink<Model.Athlete> athleteLink = linkRequest != EntityLinkRequest.Direct ? EntityLink<Model.Athlete>.FromId(EntityType.Athlete, dbJump.AthleteId) : GetAthleteById(dbJump.AthleteId)?.GetEntityLink();
            EntityLink<Model.Recording> recordingLink;
            Exception recordingError;
            // Outside sync data, a jump with an empty RecordingId gets a recording link built from
            // the jump's own Id rather than from RecordingId.
            if (!IsSyncData && dbJump.RecordingId == Guid.Empty)
                recordingLink = EntityLink<Model.Recording>.FromId(EntityType.Recording, dbJump.Id);
            else
                recordingLink = linkRequest != EntityLinkRequest.Direct ? EntityLink<Model.Recording>.FromId(EntityType.Recording, dbJump.RecordingId) : GetRecordingById(dbJump.RecordingId, false, linkRequest, out recordingError, false, false, false)?.GetEntityLink();
            var result = new ELTENOR.Model.Jump(dbJump.Id)
            {
                JumpTypeId = dbJump.JumpType,
                Athlete = athleteLink,
                Weight = dbJump.BodyWeight,
                Param = dbJump.JumpParam,
                ParamJson = dbJump.ParamJson,
                AnalysisInfo = dbJump.AnalysisInfo,
                Notes = dbJump.Comments,
                Recording = recordingLink,
                DataState = this.GetDataUpdateDataState(EntityType.Test, dbJump.Id),
                Info = info
            };

            if (dbJump.RecordedDate.HasValue)
            {
                // The stored value is marked as UTC without shifting its ticks, then combined with
                // the stored offset and timezone.
                var dt = DateTime.SpecifyKind(dbJump.RecordedDate.Value, DateTimeKind.Utc);
                result.Metadata.SetRecorded(ELTENOR.Library.DateTimeExtensions.UtcToDateTimeOffset(dt, dbJump.RecordedOffset), dbJump.RecordedTimezone);
            }
            if (dbJump.Analysed.HasValue)
            {
                var dt =  DateTime.SpecifyKind(dbJump.Analysed.Value, DateTimeKind.Utc);
                result.Metadata.SetAnalysed(ELTENOR.Library.DateTimeExtensions.UtcToDateTimeOffset(dt, dbJump.AnalysedOffset), dbJump.AnalysedTimezone);
            }

            result.Metadata.DataSourceDescription = dbJump.DataSourceDescription;
            result.Metadata.SamplingFrequency = dbJump.SamplingFrequency;
            result.Metadata.AthleteProtocolId = dbJump.AthleteProtocolId;
            result.Metadata.ProtocolJumpId = dbJump.ProtocolJumpId;

            // Attributes are added in CreateOrder, so result.Attributes keeps the order in which
            // they were created.
            var orderedJumpAttributes = dbJump.JumpAttributes.OrderBy(ja => ja.CreateOrder);

            foreach (var dbJumpAttribute in orderedJumpAttributes)
            {
                Model.AttributeType at = GetAttributeType(dbJumpAttribute.AttributeTypeId, true);
                Model.AttributeValue av = GetAttributeValue(dbJumpAttribute.AttributeValueId, true);
                var attribute = new ELTENOR.Model.Attribute(null, null)
                {
                    Type = at, Value = av
                };
                result.Attributes.Add(attribute);
            }

            //jump notes are only added, when the jump parameter notes are null
            if (result.Notes == null)
            {
                // Stored notes are appended oldest first by DateCreated.
                var jumpNotes = DB.JumpNotes.Where(n => n.JumpId == dbJump.Id).OrderBy(jn => jn.DateCreated);
                foreach (var dbNote in jumpNotes)
                    _appendJumpNote(result, dbNote.Data);
            }
            return result;
        }






        internal int LoadTrialResultsForJump(Model.Jump jump)
        {
            // Fills the result-definition caches that _ResultNameIdToResultTerm reads below.
            _InitResultDefinitionCaches(false);
            var resultsLoaded = 0;

            foreach (var trial in jump.Trials)
            {
                // Clears the container first, so a trial with no stored results, or no stored row,
                // ends up with null rather than older results.
                trial.ResultContainer = null;

                var dbTrial = DB.Trials.Where(t => t.Id == trial.Id).FirstOrDefault();

                if (dbTrial != null && dbTrial.HasTrialResults)
                {
                    int resultsRejected = 0;
                    trial.ResultContainer = new EvaluationResultContainer(jump.Metadata, jump.JumpType, trial.Limb, trial.Id);
                    foreach (var tr in dbTrial.TrialResults)
                    {
                        // A null stored value becomes NaN, so the result is still added.
                        double val = (tr.Value == null ? double.NaN : (double)tr.Value);
                        double time = tr.Time;
                        int? repeat = tr.Repeat;
                        ELTENOR.Model.ResultTerm rn = this._ResultNameIdToResultTerm(tr.NameId);
                        // A result whose name id maps to no term is skipped and counted as neither
                        // loaded nor rejected.
                        if (rn != null)
                        {
                            EvaluationResult er = new EvaluationResult(rn, val, time, repeat);
                            // Results that AddResult refuses are only counted in resultsRejected,
                            // which is not returned. The caller sees only the loaded count.
                            if (trial.ResultContainer.AddResult(er, false))
                                resultsLoaded++;
                            else
                                resultsRejected++;
                        }
                    }
                }
            }
            return resultsLoaded;
        }

        private void _LoadJumpTrialData(Model.Jump jump, bool loadResultData, EntityLinkRequest linkRequest)
        {
            int trialNumber = 0;
            // The inner join with DataUpdates leaves out any trial that has no Trial-table update
            // row, and the row's DataState becomes the trial's state.
            var rawResult = from t in DB.Trials 
                   join u in DB.DataUpdates on t.Id equals u.Id
                   where t.JumpId == jump.Id && u.Table == TableDataUpdate.Trial
                   orderby t.StartTime
                   select new 
                   {
                       t.Id,
                       t.Limb,
                       t.StartTime,
                       t.EndTime,
                       u.DataState
                   };

            //Get fields : Id, Limb, StartTime, EndTime, DataState 
            var jumpLink = linkRequest == EntityLinkRequest.Direct ? jump.GetEntityLink() : EntityLink<Model.Jump>.FromId(jump.EntityId);
            foreach (var trial in rawResult)
            {
                // Trials are numbered from 1 in StartTime order, so three trials get 1, 2 and 3.
                // Null start or end times become 0. Each trial links back to the jump in the same
                // Direct or id-only way as above.
                var trialModel = new Model.Trial(jumpLink, trial.Id)
                {
                    Limb = (Model.ResultLimb)trial.Limb,
                    Number = ++trialNumber,
                    StartTime = trial.StartTime == null ? 0d : (double)trial.StartTime,
                    EndTime = trial.EndTime == null ? 0d : (double)trial.EndTime,
                    DataState = (DataState)trial.DataState
                };

                 jump.AddTrial(trialModel);
            }

            // Results are loaded only after every trial has been added, because
            // LoadTrialResultsForJump walks jump.Trials.
            if (loadResultData)
                this.LoadTrialResultsForJump(jump);
        }

        public ELTENOR.Model.Jump GetJumpById(Guid jumpId, bool loadTrials, bool loadTrialResults, EntityLinkRequest linkRequest)
        {
            // The protection is held for the whole read and released by the using block on every
            // return, including the null one.
            using (ProtectDB(false))
            {
                Jump dbJump = DB.Jumps.Where(j => j.Id == jumpId).FirstOrDefault();
                // An unknown id returns null instead of throwing.
                if (dbJump == null)
                    return null;

                ELTENOR.Model.Jump result = this.FillJumpInternal(dbJump, linkRequest);
                if (loadTrials)
                    _LoadJumpTrialData(result, loadTrialResults, linkRequest);
                return result;
            }
        }






        //returns the number of matching jump, given an athleteId, recordingDate and recordingTypeId
        //it is intended to be used for jump recordings, but could be used for other types too
        public int CountMatchingJumps(Guid athleteId, DateTime recordingDate, string jumpTypeId)
        {
            // Matches on exact DateTime equality with RecordedDate, so the date must equal the
            // stored value exactly.
            return DB.Jumps.Where(j => j.AthleteId == athleteId && j.RecordedDate == recordingDate && j.JumpType == jumpTypeId).Count();

        }
        public IList<ELTENOR.Model.Jump> GetJumps(List<Guid> athleteIds, EntityLinkRequest linkRequest)
        {
            var query = DatabaseEntityQueryInput.BuildAthletes(athleteIds, EntityTypeFlag.Test);
            query.LinkRequest = linkRequest;
            // Items that are not Jump objects become null entries through the as cast.
            return this.GetDataUpdateJumps(query).Select(r => r.Item as ELTENOR.Model.Jump).ToList();
        }





    }
}
