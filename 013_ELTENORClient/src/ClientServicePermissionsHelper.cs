/*
 * Decides whether a permission set lets the client read an entity by tracing the entity back to
 * its athlete and checking that athlete's attribute value ids against a read permission.
 * GetAthleteAttributeValueIds walks from an athlete, test or recording id to the athlete through
 * the finder. CheckEntityReadPermission picks, for each entity type, the id to resolve, passes it
 * to an attribute-id finder, and tests the ids it gets back with CheckAttributes. Translated
 * permissions take part only when a translate context is given and reports IsTranslated after the
 * lookup.
 */
using LorreTra.ClientModel;
using ELTENOR.Core;
using ELTENOR.Model;
using System;
using System.Collections.Generic;

namespace ELTENOR.Client
{
	internal class ClientServicePermissionsHelper : IPermissionsHelper
	{
		/// <summary>
		/// Returns null for null arguments, for a test or recording the finder cannot resolve, and
		/// for any entity type other than athlete, test or recording, since athlete then stays
		/// null.
		/// </summary>
		public List<Guid> GetAthleteAttributeValueIds(EntityId entityId, IFindEntity finder)
		{
			if (entityId == null || finder == null)
			{
				return null;
			}

			Athlete athlete = null;
			Recording recording = null;

			switch (entityId.Entity)
			{
				case EntityType.Athlete:
					{
						athlete = finder.GetEntity(entityId) as Athlete;
						break;
					}

				case EntityType.Test:
					{
						Jump jump = finder.GetEntity(entityId) as Jump;
						if (jump == null)
						{
							return null;
						}

						// A test with no athlete reference of its own falls back to its
						// recording's athlete: a jump whose Athlete is null but whose Recording is
						// set resolves the recording first, then recording.Athlete.
						if (jump?.Athlete?.EntityId == null)
						{
							recording = finder.GetEntity(jump?.Recording?.EntityId) as Recording;
							if (recording == null)
							{
								return null;
							}

							athlete = finder.GetEntity(recording?.Athlete?.EntityId) as Athlete;
						}
						else
						{
							athlete = finder.GetEntity(jump?.Athlete?.EntityId) as Athlete;
						}

						break;
					}

				case EntityType.Recording:
					{
						recording = finder.GetEntity(entityId) as Recording;
						if (recording == null)
						{
							return null;
						}

						athlete = finder.GetEntity(recording?.Athlete?.EntityId) as Athlete;

						break;
					}
			}

			return athlete?.GetAttributeValueIds();
		}

		/// <summary>
		/// Returns false when entity or finder is null or when no attribute ids are found, but true
		/// when effectivePermissions is null and for any entity type not handled below.
		/// </summary>
		public bool CheckEntityReadPermission(
			EffectivePermissions effectivePermissions,
			IEntity entity,
			IFindAthleteAttributeIds finder,
			IFindAthleteAttributeIdsTranslateContext translate = null,
			EffectivePermissions translatedPermissions = null)
		{
			if (entity == null || finder == null)
			{
				return false;
			}

			if (effectivePermissions == null)
			{
				return true;
			}

			IEnumerable<Guid> attributes = null;

			// Cleared before the lookup, so a flag left set by an earlier call does not by itself
			// select translatedPermissions.
			if (translate != null)
			{
				translate.IsTranslated = false;
			}

			switch (entity.Entity)
			{
				case EntityType.Trial:
					{
						attributes = finder.GetAthleteAttributeValueIds((entity as Trial)?.Jump?.EntityId);

						if (attributes == null)
						{
							return false;
						}

						// translatedPermissions is used only when it and translate are both given
						// and translate.IsTranslated is true; in every other case
						// effectivePermissions is checked.
						return (translatedPermissions == null || translate == null || !translate.IsTranslated ? effectivePermissions : translatedPermissions).CheckAttributes(attributes, ReadTestPermission);
					}

				case EntityType.Test:
					{
						// A test resolves through its athlete id, or through its recording id when
						// it has no athlete.
						attributes = finder.GetAthleteAttributeValueIds((entity as Jump)?.Athlete?.EntityId ?? (entity as Jump)?.Recording?.EntityId);

						if (attributes == null)
						{
							return false;
						}

						return (translatedPermissions == null || translate == null || !translate.IsTranslated ? effectivePermissions : translatedPermissions).CheckAttributes(attributes, ReadTestPermission);
					}

				case EntityType.Recording:
					{
						attributes = finder.GetAthleteAttributeValueIds((entity as Recording)?.Athlete?.EntityId);

						if (attributes == null)
						{
							return false;
						}

						return (translatedPermissions == null || translate == null || !translate.IsTranslated ? effectivePermissions : translatedPermissions).CheckAttributes(attributes, ReadTestPermission);
					}

				case EntityType.Athlete:
					{
						// Athletes are checked on their own attribute ids without the finder, and
						// always against effectivePermissions, never the translated set.
						Athlete athlete = entity as Athlete;
						if (athlete == null)
						{
							return false;
						}

						return effectivePermissions.CheckAttributes(athlete.GetAttributeValueIds(), ReadAthletePermission);

					}

				case EntityType.AthleteMedia:
					{
						attributes = finder.GetAthleteAttributeValueIds((entity as AthleteMedia)?.Athlete?.EntityId);

						if (attributes == null)
						{
							return false;
						}

						return (translatedPermissions == null || translate == null || !translate.IsTranslated ? effectivePermissions : translatedPermissions).CheckAttributes(attributes, ReadAthletePermission);
					}

				case EntityType.TestMedia:
					{
						attributes = finder.GetAthleteAttributeValueIds((entity as TestMedia)?.Test?.EntityId);

						if (attributes == null)
						{
							return false;
						}

						return (translatedPermissions == null || translate == null || !translate.IsTranslated ? effectivePermissions : translatedPermissions).CheckAttributes(attributes, ReadTestPermission);
					}


				default:
					{
						return true;
					}
			}
		}

		/// <summary>
		/// Entities tied to tests are checked against ReadAthlete combined with ReadTest, while
		/// athletes and athlete media use ReadAthlete alone; both can be replaced by callers.
		/// </summary>
		public Permission ReadAthletePermission { get; set; } = Permission.ReadAthlete;

		public Permission ReadTestPermission { get; set; } = Permission.ReadAthlete | Permission.ReadTest;
	}
}
