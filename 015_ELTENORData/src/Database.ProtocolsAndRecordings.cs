/*
 * Maps database rows for athlete protocols, protocol jumps and recordings into model objects, and
 * keeps athlete-protocol status in step with jump counts. Both status overloads derive the status
 * the same way: zero or fewer jumps is Empty, a count equal to the protocol's jump list is
 * Complete, and anything else is Incomplete. A row is written only when its status actually
 * changes. GetRecordingById first looks for a stored Recording row. If there is none, it builds a
 * generated recording from a Jump row with the same id, and the flags set through SetCsvOptions
 * decide whether that recording comes from a found recording file or from data extracted from the
 * jump.
 */
using System;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using ELTENOR.ImportExport;
using RecordingData = ELTENOR.Model.RecordingData;
using ELTENOR.Library.Events;

namespace ELTENOR.Data
{
	public partial class Database : IDisposable
	{
		/// <summary>
		/// Clearing first means attributes removed from the model jump also disappear from the
		/// database jump, and every kept attribute gets a new row id. Model attributes whose
		/// ValueId is Guid.Empty are skipped, so unset values are never stored.
		/// </summary>
		private void _UpdateProtocolJumpAttributes(ELTENOR.Model.ProtocolJump modelJump, ProtocolJump dbJump)
		{
			dbJump.ProtocolJumpAttributes.Clear();

			foreach (var ma in modelJump.Attributes)
			{
				if (ma.ValueId != Guid.Empty)
				{
					var dbpja = new ProtocolJumpAttribute
					{
						Id = Guid.NewGuid(),
						AttributeValueId = ma.ValueId
					};

					dbJump.ProtocolJumpAttributes.Add(dbpja);
				}
			}
		}

		/// <summary>
		/// A missing athlete or protocol throws DatabaseException instead of returning a partly
		/// linked object; the updateCache parameter is not read in this body.
		/// </summary>
		private ELTENOR.Model.AthleteProtocol _FillAthleteProtocolDataInternal(AthleteProtocol dbProtocol, bool updateCache = false)
		{
			var athlete = GetAthleteById(dbProtocol.AthleteId);

            if (athlete == null)
            {
                throw new DatabaseException($"Database inconsistency - Unable to link AthleteProtocol to {ModelResources.EntityType.Athlete.Lower} record!");
            }

			var protocol = GetProtocol(dbProtocol.ProtocolId, true);

            if (protocol == null)
            {
                throw new DatabaseException($"Database inconsistency - Unable to link AthleteProtocol to Protocol record!");
            }

            var athleteProtocol = new ELTENOR.Model.AthleteProtocol(dbProtocol.Id, athlete, protocol)
            {
                ProtocolDate = dbProtocol.ProtocolDate, 
                Comments = dbProtocol.Comments, 
                Status = (AthleteProtocolStatus)dbProtocol.Status
			};

			return athleteProtocol;
		}

		/// <summary>
		/// The jump count read from DB.Jumps is shifted by one for the jump being added or removed
		/// before the status is chosen. For example, with 3 protocol jumps and 2 stored jumps,
		/// jumpAdded true gives 3 and Complete, while false gives 1 and Incomplete. Returns false
		/// when no row has this id.
		/// </summary>
		private bool _UpdateAthleteProtocolStatus(Guid athleteProtocolId, bool jumpAdded)
		{
			var dbPrtocol = DB.AthleteProtocols.Where(ap => ap.Id == athleteProtocolId).FirstOrDefault();
			if (dbPrtocol == null)
			{
				return false;
			}

			var protocol = GetProtocol(dbPrtocol.ProtocolId, true);

			var jumpCount = DB.Jumps.Count(pj => pj.AthleteProtocolId == athleteProtocolId);

			if (jumpAdded)
			{
				jumpCount++;
			}
			else
			{
				jumpCount--;
            }

			AthleteProtocolStatus status;

            // Removing a jump when none are stored gives -1, which the <= 0 test also maps to
            // Empty.
            if (jumpCount <= 0)
            {
                status = AthleteProtocolStatus.Empty;
            }
            else if (jumpCount == protocol.ProtocolJumps.Count)
            {
                status = AthleteProtocolStatus.Complete;
            }
            else
            {
                status = AthleteProtocolStatus.Incomplete;
			}

            // Only the tracked row's property is set here; nothing submits changes, so the caller
            // must persist them.
            if (dbPrtocol.Status != (int)status)
            {
				dbPrtocol.Status = (Byte)status;
                return true;
            }

			return false;
		}

		/// <summary>
		/// Recomputes every athlete protocol that uses the given protocol, using each row's own
		/// Jumps count with no adjustment, and returns true if any row changed.
		/// </summary>
		private bool _UpdateAthleteProtocolStatus(ELTENOR.Model.Protocol protocol)
		{
			var protocols = DB.AthleteProtocols.Where(ap => ap.ProtocolId == protocol.DatabaseId);

            bool updated = false;

			foreach (var aprotocol in protocols)
			{
                int jumpCount = aprotocol.Jumps.Count;

                AthleteProtocolStatus status;

                if (jumpCount <= 0)
                {
                    status = AthleteProtocolStatus.Empty;
                }
                else if (jumpCount == protocol.ProtocolJumps.Count)
                {
                    status = AthleteProtocolStatus.Complete;
                }
                else
                {
                    status = AthleteProtocolStatus.Incomplete;
                }

                if (aprotocol.Status != (int)status)
                {
                    aprotocol.Status = (Byte)status;
                    updated = true;
                }
            }

            return updated;
		}

		/// <summary>
		/// Both properties are null-checked where they are used below, so either one may be absent.
		/// </summary>
		private IRecordingFinder RecordingFinder { get; }
		private IRecordingStore RecordingStore { get; }

        public bool IsCsvRecordings { get; private set; }
		public bool IsGeneratedRecordings { get; private set; }

        /// <summary>
        /// IsCsvRecordings makes generated recordings try RecordingFinder before falling back to
        /// jump data; IsGeneratedRecordings forces that fallback on, overriding the caller's
        /// isFallbackExtractedData.
        /// </summary>
        public void SetCsvOptions(bool isCsvRecordings, bool isGeneratedRecordings)
        {
            IsCsvRecordings = isCsvRecordings;
			IsGeneratedRecordings = isGeneratedRecordings;
        }

		/// <summary>
		/// Returns null for an empty id or when neither a recording nor a jump matches. The warning
		/// output is set when a file lookup failed but the call still produced a result.
		/// </summary>
		public ELTENOR.Model.Recording GetRecordingById(Guid id, bool loadData, EntityLinkRequest linkRequest, out Exception warning, bool throwDataErrors = false, bool isRawExtractedData = false, bool isFallbackExtractedData = false)
		{
			warning = null;

			if (id == Guid.Empty)
			{
				return null;
			}

			using (ProtectDB(false, false))
			{
				var recording = DB.Recordings.FirstOrDefault(a => a.Id == id);

				if (recording != null)
                {
                    // Direct linking loads the athlete, and the link is null if that athlete is
                    // not found; otherwise a link carrying only the id is made, without a query.
                    var athleteLink = (linkRequest == EntityLinkRequest.Direct) ? GetAthleteById(recording.AthleteId)?.GetEntityLink() : EntityLink<Model.Athlete>.FromId(EntityType.Athlete, recording.AthleteId);

                    ELTENOR.Model.Recording rec = new ELTENOR.Model.Recording(id)
                    {
                        Athlete = athleteLink,
                        RecordingInfo = recording.RecordingInfo,
                        DataSource = recording.DataSource,
						RecordingType = (RecordingType)recording.RecordingType,
						RecordingOutput = (RecordingOutput)recording.RecordingOutput,
                        SamplingFrequency = recording.SamplingFrequency,
						Duration = recording.Duration,
                        DataState = GetDataUpdateDataState(EntityType.Recording, id),
                        IsGenerated = false
                    };

					// SpecifyKind tags the stored value as UTC without changing its ticks, so the
					// stored offset and timezone can then give the recorded local time.
					var recordedDate = DateTime.SpecifyKind(recording.RecordedDate, DateTimeKind.Utc);

                    rec.SetRecorded(recordedDate.UtcToDateTimeOffset(recording.RecordedOffset), recording.RecordedTimezone);

                    if (loadData)
                    {
                        // Raw data kept in the database takes priority; the RecordingStore is
                        // asked only when there is no row or its RawData is null.
                        var recordingData = DB.RecordingRawDatas.FirstOrDefault(rd => rd.RecordingId == id);

                        if (recordingData != null && recordingData.RawData != null)
                        {
                            rec.File = RecordingFile.CreateTempFileFromData(recordingData.RawData.ToArray(), true);
                        }
                        else if (RecordingStore != null)
                        {
                            rec.File = RecordingStore.GetRecordingFile(id);
                        }
                    }

                    return rec;
                }

                // In sync mode only real Recording rows are returned, and jumps are never turned
                // into generated recordings.
                if (IsSyncData)
                {
                    return null;
                }

                // A jump's id also serves as the id of the recording generated from it.
                var jump = DB.Jumps.FirstOrDefault(a => a.Id == id);

				if (jump != null)
				{
                    var athleteLink = (linkRequest == EntityLinkRequest.Direct) ? GetAthleteById(jump.AthleteId)?.GetEntityLink() : EntityLink<Model.Athlete>.FromId(EntityType.Athlete, jump.AthleteId);

                    var rec = new ELTENOR.Model.Recording(id)
					{
                        Athlete = athleteLink,
                        DataSource = jump.DataSourceDescription,
						SamplingFrequency = jump.SamplingFrequency,
                        IsGenerated = true
					};

					if (jump.RecordedDate != null)
                    {
                        var recordedDate = DateTime.SpecifyKind(jump.RecordedDate.Value, DateTimeKind.Utc);

                        rec.SetRecorded(recordedDate.UtcToDateTimeOffset(jump.RecordedOffset), jump.RecordedTimezone);
                    }

                    if (loadData)
					{
						RecordingData recdata = null;
						RecordingFile recfile = null;

                        if (IsCsvRecordings)
                        {
                            // This extraction is passed to the finder and used to decide whether
                            // falling back is acceptable; the data actually used in a fallback
                            // comes from a second call with true.
                            var rawRecDataExtracted = _ExtractGeneratedRecordingData(jump.Id, false);

                            // Uses the link's name when it carries one; otherwise the athlete is
                            // loaded to get the name.
                            var athleteName = (athleteLink != null && ((EntityLink)athleteLink).IsNamed) ? ((EntityLink)athleteLink).Name : GetAthleteById(jump.AthleteId)?.Name;

							if (IsGeneratedRecordings)
							{
                                isFallbackExtractedData = true;
							}

                            if (isRawExtractedData)
                            {
                                recdata = rawRecDataExtracted;
                            }
							else
							{
                                try
                                {
                                    recfile = RecordingFinder?.FindRecordingFile(id, rec.RecordedLocal, jump.AthleteId, athleteName,
                                        jump.JumpType, rawRecDataExtracted, null, out _, null, null);
                                }
                                catch (Exception ex)
                                {
                                    // When throwDataErrors is false, every finder failure becomes
                                    // the warning. When it is true, the failure is swallowed only
                                    // if fallback is allowed and the first extraction is valid;
                                    // otherwise it is rethrown.
                                    if ((throwDataErrors && isFallbackExtractedData && rawRecDataExtracted != null && rawRecDataExtracted.IsValid) || (!throwDataErrors))
                                    {
                                        warning = ex;
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
							}

                            // Falls back to extracted jump data only when no file was found, raw
                            // data was not requested, and fallback is enabled.
                            if (recfile == null && recdata == null && isFallbackExtractedData)
                            {
								recdata = (rawRecDataExtracted != null) ? _ExtractGeneratedRecordingData(jump.Id, true) : null;

								// When errors must be thrown, the earlier finder exception is
								// preferred over the generic extraction message.
								if (throwDataErrors && (recdata == null || !recdata.IsValid))
								{
									if (warning != null)
									{
										throw warning;
									}
									else
									{
										throw new DatabaseException($"Failed to extract {ModelResources.EntityType.Recording.Lower} from {ModelResources.PluralEntityType.Trial.Lower}");
									}
                                }
							}

							// Wraps the warning so its message mentions trial data, keeping the
							// original exception as the inner exception.
							if (warning != null)
							{
								warning = new DatabaseException($"{warning.Message} - using {ModelResources.EntityType.Trial.Lower} data instead", warning);
							}
						}
						else
						{
                            // Outside CSV mode, generated recordings always come from extracted
                            // jump data.
                            recdata = _ExtractGeneratedRecordingData(jump.Id, true);
						}

                        if (recfile != null || recdata != null)
                        {
                            // A found recording file is preferred; otherwise the temporary file is
                            // written from the extracted data.
                            var file = (recfile != null) ? recfile.CreateTempRecordingFile(true) : null;

							if (file == null)
							{
								file = recdata.CreateTempRecordingFile(null, true);
							}

							rec.File = file;
							
							// Type, output and duration come from the extracted data when it
							// exists; otherwise they are read from the found file's stats.
							if (recdata != null)
                            {
								rec.RecordingType = recdata.RecordingType;
								rec.RecordingOutput = recdata.RecordingOutput;
								rec.Duration = recdata.Duration;
							}
							else
							{
								var stats = recfile.ReadStats();

								rec.RecordingType = stats.RecordingType;
								rec.RecordingOutput = stats.RecordingOutput;
								rec.Duration = stats.Duration;
							}

							// DataState is marked available only when a file was produced;
							// otherwise it keeps its default.
							rec.DataState = AvailableDataState;
                        }
                    }
					else
					{
						// Without loadData, only metadata is fetched. When that returns null, the
						// type, output, duration and data state stay at their defaults.
						var meta = _GetGeneratedRecordingMeta(jump.Id);

                        if (meta != null)
                        {
                            rec.RecordingType = meta.RecordingType;
                            rec.RecordingOutput = meta.RecordingOutput;
                            rec.Duration = meta.Duration;
                            rec.DataState = AvailableDataState;
                        }
                    }

					return rec;
				}

                return null;
			}
		}

        /// <summary>
        /// Only Recording rows are considered, not generated jump recordings; an athlete with none
        /// gets default(DateTime).
        /// </summary>
        public DateTime GetAthleteLastRecordedDate(Guid athleteId)
        {
            return DB.Recordings.Where(r => r.AthleteId == athleteId).OrderByDescending(r => r.RecordedDate).Select(r => r.RecordedDate).FirstOrDefault();
        }
	}
}
