/*
 * Converts lists of effective permissions to and from a TokenHolder of named tokens, and remaps
 * attribute-scoped permissions through a translation callback. ToTokenHolder and ToPermissions
 * share the token names Count, P{i}, A{i} and D{i}, so they must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Core;
using ELTENOR.Model;

namespace ELTENOR.Client
{
	public static class PermissionExtensions
	{
		public static TokenHolder ToTokenHolder(this IReadOnlyList<EffectivePermission> permissions)
		{
			TokenHolder holder = new TokenHolder();

			int count = permissions.Count;

			// Two permissions where only the second is attribute-scoped produce Count=2, P0, D0,
			// P1, A1, D1; A{i} is written only for scoped entries.
			holder.AddToken(Token.FromULong("Count", (ulong)count, true));

			for (int i = 0; i < count; i++)
			{
				EffectivePermission p = permissions[i];

				holder.AddToken(Token.FromULong($"P{i}", (ulong)p.Permission, true));

				if (p.IsAttributeScope)
				{
					holder.AddToken(Token.FromGuid($"A{i}", p.AttributeValueId));
				}

				holder.AddToken(Token.FromDateTime($"D{i}", p.LastModified));
			}

			return holder;
		}

		public static List<EffectivePermission> ToPermissions(this TokenHolder holder)
		{
			int count = (int)(holder?.GetToken("Count")?.ULongValue ?? 0);

			// A missing holder or Count token yields 0 and so null; counts above 1000 are rejected
			// as well.
			if (count <= 0 || count > 1000)
			{
				return null;
			}

			List<EffectivePermission> permissions = new List<EffectivePermission>();

			for (int i = 0; i < count; i++)
			{
				Token p = holder.GetToken($"P{i}");

				// Entries without a ulong P token are skipped, so the result can be shorter than
				// Count; a missing A gives no attribute, and a missing D gives the current time.
				if (p == null || !p.IsULong)
				{
					continue;
				}

				Token a = holder.GetToken($"A{i}");

				Token d = holder.GetToken($"D{i}");

				permissions.Add(new EffectivePermission((Permission)p.ULongValue, a?.IsGuid == true ? a?.Guid : null, (d?.DateTime ?? DateTime.Now)));
			}

			return permissions;
		}

		/// <summary>
		/// Drops null entries and scoped entries whose translated id is null; unscoped entries pass
		/// through as the same object, and translated ones keep their permission and LastModified
		/// under the new id.
		/// </summary>
		public static List<EffectivePermission> TranslatePermissions(this IEnumerable<EffectivePermission> permissions, Func<EntityId, LorreTra.ClientModel.IClientTranslate, EntityId> translate)
		{
			return permissions.Select((u) =>
			{
				if (u == null)
				{
					return null;
				}

				if (!u.IsAttributeScope)
				{
					return u;
				}

				EntityId entityId = translate(EntityId.FromValue(EntityType.AttributeValue, u.AttributeValueId), ClientService.TranslatePermission);

				if (entityId == null)
				{
					return null;
				}

				return new EffectivePermission(u.Permission, entityId?.Id, u.LastModified);
			}).Where((u) => { return u != null; })
			  .ToList();
		}
	}
}
