/*
 * Part of the Database class: a repair pass that finds athlete and jump attribute rows whose
 * stored type id differs from the type of their attribute value, realigns them and saves once. It
 * also holds helper types. TransactionProtector marks the current context stale if disposed before
 * being flagged complete. Context pairs a data context with a thread id, staleness and a
 * protection count, and releases the context and its connection. The rest carry leaderboard query
 * rows, recording timing and update ordering.
 */
using System;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
namespace ELTENOR.Data
{
	public partial class Database : IDisposable
	{
		private void FixupIssues(IProgressUpdater updater)
		{
			try
			{
				updater?.Update("Checking for issues");
				var athleteAttributes = DB.AthleteAttributes
					.Where(a => a.AttributeValue.TypeId != a.AttributeTypeId)
					.ToList();
				var jumpAttributes = DB.JumpAttributes
					.Where(a => a.AttributeValue.TypeId != a.AttributeTypeId)
					.ToList();
				// With nothing to repair, the method reports and returns without submitting
				// anything.
				if (athleteAttributes.Count == 0 && jumpAttributes.Count == 0)
				{
					updater?.Value("No issues found", 1);
					return;
				}
				var sQty = athleteAttributes.Count + jumpAttributes.Count;
				athleteAttributes.ForEach(dbAttr =>
				{
					// Used only for the message; if the old type id matches no type, the raw id is
					// printed instead.
					var currentAttrType = DB.AttributeTypes.FirstOrDefault(at => at.Id == dbAttr.AttributeTypeId);
					updater?.Information($"Fixed {ModelResources.EntityType.Athlete.Lower} '{dbAttr.Athlete.Name}' {ModelResources.EntityType.Category.Lower} '{currentAttrType?.Name ?? dbAttr.AttributeTypeId.ToString()}' -> '{dbAttr.AttributeValue.AttributeType.Name}' for {ModelResources.EntityType.Group.Lower} '{dbAttr.AttributeValue.Name}'");
					// The value's type is taken as correct, so the row's type id is overwritten to
					// match it.
					dbAttr.AttributeTypeId = dbAttr.AttributeValue.TypeId;
				});
				jumpAttributes.ForEach(dbAttr =>
				{
					var currentAttrType = DB.AttributeTypes.FirstOrDefault(at => at.Id == dbAttr.AttributeTypeId);
					updater?.Information(
						$"Fixed {ModelResources.EntityType.Test.Lower} '{dbAttr.JumpId}' {ModelResources.EntityType.TagType.Lower} '{currentAttrType?.Name ?? dbAttr.AttributeTypeId.ToString()}' -> '{dbAttr.AttributeValue.AttributeType.Name}' for {ModelResources.EntityType.TagValue.Lower} '{dbAttr.AttributeValue.Name}'");
					dbAttr.AttributeTypeId = dbAttr.AttributeValue.TypeId;
				});
				// All corrections from both lists are saved in a single submit. An exception
				// before this point leaves nothing saved.
				DB.SubmitChanges();
				// For example, 1 fix gives "Fixed 1 issue" and 3 give "Fixed 3 issues".
				updater?.Warning($"Fixed {sQty} issue{(sQty == 1 ? "" : "s")}");
			}
			catch (Exception e)
			{
				// Errors are reported to the updater and not rethrown.
				updater?.ExceptionValue("Fixup issues", e);
			}
		}

		internal class TransactionProtector : IDisposable
		{
			internal TransactionProtector( Database db )
			{
				Db = db ?? throw new ArgumentNullException( nameof( db ) );
			}

			public bool IsComplete { get; set; }

			public void Dispose()
			{
				// Disposing without setting IsComplete first marks the live context stale, if one
				// exists.
				if ( IsComplete == false )
				{
					var db = Db._DB( false, false );
					if ( db != null ) db.IsStale = true;
				}
				// Setting this makes any later Dispose call do nothing.
				IsComplete = true;
			}

			private Database Db;
		}

		internal class Context : IDisposable
		{
			public MelvoZoDataContext DB { get; private set; }

			public int ThreadID { get; }

			public bool IsStale { get; set; }

			public int ProtectedCount { get; set; }
			public bool IsProtected => ProtectedCount > 0;

			public Context( MelvoZoDataContext db, int threadID )
			{
				DB = db;
				ThreadID = threadID;
			}

			public bool IsDisposed { get; private set; }

			public void Dispose()
			{
				// Repeated Dispose calls return here.
				if ( IsDisposed ) return;

				IsDisposed = true;
				// The connection is captured first so it can still be disposed after DB is
				// cleared.
				var connection = DB.Connection;
				// The using statement keeps the original context object, so it is disposed even
				// though the property is set to null.
				using ( DB )
					DB = null;
				using ( connection )
				{
				}
			}

			public override string ToString()
			{
				return string.Format( "Context {0}{1}{2}{3}",
				                      ThreadID,
				                      IsProtected ? $" - Protected ({ProtectedCount})" : "",
				                      IsStale ? " - Stale" : "",
				                      IsDisposed ? " - Disposed" : "" );
			}
		}

		private class _LeaderboardSubQuery
		{
			public Jump Jump;
			public ELTENOR.Data.Trial Trial;
			public TrialResult TrialResult;
		}

		private class GeneratedRecordingMeta
		{
			public RecordingType RecordingType { get; set; }
			public RecordingOutput RecordingOutput { get; set; }
			public double StartTime { get; set; }
			public double EndTime { get; set; }
			/// <summary>
			/// For example, StartTime 2.5 and EndTime 7.0 give a Duration of 4.5.
			/// </summary>
			public double Duration => EndTime - StartTime;
		}

		private class DataUpdateEntitiesResult
		{
			public long UpdateOrder { get; }
			public DateTime DateOfUpdate { get; }
			public IEntity Item { get; }

			public DataUpdateEntitiesResult( DataUpdate update, IEntity item )
			{
				UpdateOrder = update.UpdateOrder;
				DateOfUpdate = update.DateOfUpdate;
				Item = item;
			}

			public override string ToString()
			{
				return $"{UpdateOrder} - {Item}";
			}
		}
	}
}
