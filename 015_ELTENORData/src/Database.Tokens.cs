/*
 * Stores token sets as KeyValue rows marked with the Tokens key type, keeping the name in KeyName
 * and the JSON in ValueStr, and turns rows back into Tokens through _ConvertTokens. Each write
 * runs under ProtectDB and a transaction guard, records a data update entry (created, modified or
 * removed) for the same id, and then submits through SubmitChanges with that guard.
 * GetDataUpdateTokens joins those update entries to the token rows to list changes in update
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model;

namespace ELTENOR.Data
{
	public partial class Database
	{
		public IEnumerable<Tokens> GetTokens()
		{
			// The query is lazy, so rows are read and converted only when the caller enumerates
			// the result.
			return DB.KeyValues.Where(a => a.KeyType == (int)KeyType.Tokens).Select(a => _ConvertTokens(a));
		}

		public Tokens GetTokensById(Guid id)
		{
			// When no row matches, null is handed to _ConvertTokens.
			return _ConvertTokens(DB.KeyValues.Where(a => a.KeyType == (int)KeyType.Tokens && a.Id == id).FirstOrDefault());
		}

		public IEnumerable<Tokens> GetTokensByName(string name)
		{
			return DB.KeyValues.Where(a => a.KeyType == (int)KeyType.Tokens && a.KeyName == name).Select(a => _ConvertTokens(a));
		}

		private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateTokens(DatabaseEntityQueryInput input)
		{
			IEnumerable<Tuple<DataUpdate, KeyValue>> databaseUpdates;
			if (input.IsNone)
				return Enumerable.Empty<DataUpdateEntitiesResult>();

			// Any athlete, test, remote or local id filter gives an empty result for tokens.
			if (input.AthleteIds != null || input.TestIds != null || input.RemoteIds != null || input.LocalIds != null)
				return Enumerable.Empty<DataUpdateEntitiesResult>();

			// A negative AfterOrder lists every entry; with AfterOrder 5, only entries with
			// UpdateOrder 6 and up are returned.
			if (input.AfterOrder >= 0)
			{
				databaseUpdates = from u in DB.DataUpdates
								  join e in DB.KeyValues on u.Id equals e.Id
								  where u.UpdateOrder > input.AfterOrder && u.Table == (int)EntityType.Tokens && e.KeyType == (int)KeyType.Tokens
								  orderby u.UpdateOrder, u.DateOfUpdate
								  select Tuple.Create(u, e);
			}
			else
			{
				databaseUpdates = from u in DB.DataUpdates
								  join e in DB.KeyValues on u.Id equals e.Id
								  where u.Table == (int)EntityType.Tokens && e.KeyType == (int)KeyType.Tokens
								  orderby u.UpdateOrder, u.DateOfUpdate
								  select Tuple.Create(u, e);
			}

			// ToList runs the query here, so the cancel check is made once per row inside this
			// call.
			return databaseUpdates.Select(u =>
			{
				input.Cancel?.Check("GetDataUpdateTokens");
				var tokens = _ConvertTokens(u.Item2, _ConvertDataUpdateToEntityInfo(u.Item1, true));
				return new DataUpdateEntitiesResult(u.Item1, tokens);
			}).ToList();
		}

		public Guid AddTokens(Tokens tokens, ISync sync = null)
		{
			using (ProtectDB(false))
			using (var totcp = ProtectTransaction())
			{
				if (sync != null)
					ThrowOnDuplicateSync(sync);
				var t = new KeyValue
				{
					Id = Guid.NewGuid(),
					KeyType = (int)KeyType.Tokens,
					KeyName = tokens.Name,
					ValueStr = tokens.ValueJson,
				};
				DB.KeyValues.InsertOnSubmit(t);
				// The created entry uses the same new id as the row, and both are submitted
				// together below.
				SetDataUpdateValue(t.Id, tokens, UpdateType.Created, sync, EntityParts.All);
				SubmitChanges(EntityType.Tokens, totcp);
				return t.Id;
			}
		}

		public void UpdateTokens(Guid id, Tokens tokens, ISync sync = null)
		{
			if (id == Guid.Empty || tokens == null)
				return;

			using (ProtectDB(false))
			using (var totcp = ProtectTransaction())
			{
				var k = DB.KeyValues.Where(a => a.Id == id && a.KeyType == (int)KeyType.Tokens).FirstOrDefault();
				// An unknown id, or one that is not a token row, returns without writing anything.
				if (k == null)
					return;
				k.KeyName = tokens.Name;
				k.ValueStr = tokens.ValueJson;
				SetDataUpdateValue(id, tokens, UpdateType.Modified, sync, EntityParts.All);
				SubmitChanges(EntityType.Tokens, totcp);
			}
		}

		public void DeleteTokens(Guid id, Tokens tokens, ISync sync = null)
		{
			if (id == Guid.Empty)
				return;

			using (ProtectDB(false))
			using (var totcp = ProtectTransaction())
			{
				var k = DB.KeyValues.Where(a => a.Id == id && a.KeyType == (int)KeyType.Tokens).FirstOrDefault();
				if (k == null)
					return;

				DB.KeyValues.DeleteOnSubmit(k);
				SetDataUpdateRemoved(EntityType.Tokens, id, sync, tokens);
				SubmitChanges(EntityType.Tokens, totcp);
			}
		}
	}
}
