/*
 * Four static helpers that each switch on an entity's Entity type and cast it to its concrete
 * class: CheckLinks runs a caller's test over the links an entity depends on, GetLinks collects
 * those links into a list, Compare gives a sort order and ImportEquals decides whether two
 * entities describe the same data. The methods do not call one another and keep no state, so each
 * can be used alone. Placeholders are handled separately by all four: they have no links, sort
 * after real entities of the same type and never count as import-equal.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;

namespace ELTENOR.Client
{
    /// <summary>
    /// Helper methods for entities
    /// </summary>
    public static class EntityHelper
    {
        /// <summary>
        /// Check the entity links satisfy condition
        /// </summary>
        /// <param name="value">entity to check</param>
        /// <param name="test">function to test entity links true/false</param>
        /// <returns></returns>
        public static bool CheckLinks(IEntity value, Func<EntityLink, bool> test)
        {
            // A null entity or a null test is treated as failing the check rather than throwing.
            if (value == null || test == null)
                return false;

            // A placeholder has no link data to test, so it fails the check just as a null entity
            // does.
            if (value is EntityPlaceholder)
                return false;

            // For each type listed, a required link that is missing makes the result false, so the
            // test only runs on links that exist; when the cast fails, the null-conditional makes
            // the result false as well.
            switch (value.Entity)
            {
                case EntityType.Recording:
                    Recording topRecord = value as Recording;
                    return topRecord?.Athlete != null && test(topRecord.Athlete);

                case EntityType.Test:
                    Jump topJump = value as Jump;
                    // A test entity needs both links: it passes only when the athlete and the
                    // recording are each non-null and each pass the test.
                    return topJump?.Athlete != null && test(topJump.Athlete) && topJump?.Recording != null && test(topJump.Recording);

                case EntityType.Trial:
                    Trial topTrial = value as Trial;
                    return topTrial?.Jump != null && test(topTrial.Jump);

                case EntityType.Athlete:
                    Athlete topAthlete = value as Athlete;
                    // The photo is optional here: an athlete with no photo passes without calling
                    // the test, unlike the other cases, where a missing link gives false.
                    return topAthlete?.Photo == null || test(topAthlete.Photo);

                case EntityType.AttributeValue:
                    AttributeValue topAttributev = value as AttributeValue;
                    return topAttributev?.Type != null && test(topAttributev.Type);

                case EntityType.AthleteMedia:
                    AthleteMedia topAthleteMedia = value as AthleteMedia;
                    return topAthleteMedia?.Athlete != null && test(topAthleteMedia.Athlete);

                case EntityType.TestMedia:
                    TestMedia topTestMedia = value as TestMedia;
                    return topTestMedia?.Test != null && test(topTestMedia.Test);

                // Entity types not listed have no links to check, so they always pass.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Return the entity links
        /// </summary>
        /// <param name="value">entity to check</param>
        /// <returns></returns>
        public static IEnumerable<EntityLink> GetLinks(IEntity value)
        {
            // The list is created first so that every exit, including null and placeholder input,
            // returns an empty list rather than null.
            List<EntityLink> result = new List<EntityLink>();

            if (value == null)
                return result;

            if (value is EntityPlaceholder)
                return result;

            switch (value.Entity)
            {
                // A recording lists its athlete, when set, and then every entry in Tests;
                // CheckLinks tests only the athlete for this type.
                case EntityType.Recording:
                    Recording topRecord = value as Recording;
                    if (topRecord != null)
                    {
                        topRecord.Athlete?.AddInto(result);
                        result.AddRange(topRecord.Tests);
                    }
                    return result;

                // Both checks on Athlete and Recording are independent, so a test with only one of
                // them set still returns that one link.
                case EntityType.Test:
                    Jump topJump = value as Jump;
                    if (topJump != null)
                    {
                        topJump?.Athlete?.AddInto(result);
                        topJump?.Recording?.AddInto(result);
                    }
                    return result;

                // For this and the later cases, when the value is not of the expected class the
                // break leads to the final return, which gives the empty list.
                case EntityType.Trial:
                    Trial topTrial = value as Trial;
                    if (!(value is Trial))
                        break;
                    topTrial.Jump?.AddInto(result);
                    return result;

                case EntityType.Athlete:
                    Athlete topAthlete = value as Athlete;
                    if (!(value is Athlete))
                        break;
                    topAthlete.Photo?.AddInto(result);
                    return result;

                case EntityType.AttributeValue:
                    AttributeValue topAttributev = value as AttributeValue;
                    if (!(value is AttributeValue))
                        break;
                    topAttributev.Type?.AddInto(result);
                    return result;

                case EntityType.AthleteMedia:
                    AthleteMedia topAthleteMedia = value as AthleteMedia;
                    if (!(value is AthleteMedia))
                        break;
                    topAthleteMedia.Athlete?.AddInto(result);
                    return result;

                case EntityType.TestMedia:
                    TestMedia topTestMedia = value as TestMedia;
                    if (!(value is TestMedia))
                        break;
                    topTestMedia.Test?.AddInto(result);
                    return result;
            }
            // Reached only after a failed type check or for an entity type with no case; the list
            // is then empty.
            return result;
        }


        /// <summary>
        /// Compare two entities for sort order
        /// </summary>
        /// <param name="x">first entity</param>
        /// <param name="y">second entity</param>
        /// <returns></returns>
        public static int Compare(IEntity x, IEntity y)
        {
            // Null entries sort first: null against non-null gives -1 and two nulls are equal.
            if (x == null)
            {
                if (y != null)
                    return -1;

                return 0;
            }

            if (y == null)
                return 1;

            EntityType entityTypeX = x.Entity;
            EntityType entityTypeY = y.Entity;

            // Entities of different types are ordered by the SortOrder of their types, whatever
            // their other fields hold.
            if (entityTypeX != entityTypeY)
            {
                int orderX = entityTypeX.SortOrder();
                int orderY = entityTypeY.SortOrder();

                if (orderX != orderY)
                {
                    // Only reached when the orders differ, so the result is 1 exactly when orderX
                    // is larger; for example orders 3 and 1 give 1, putting x after y.
                    return orderX >= orderY ? 1 : -1;
                }
                // Two different types with the same sort order compare as equal, so their relative
                // order is left to the sort algorithm.
                return 0;
            }

            // Within one type, real entities come before placeholders, and two placeholders are
            // ordered only by FullName.
            if (x.IsPlaceholder || y.IsPlaceholder)
            {
                if (!x.IsPlaceholder)
                    return -1;

                if (!y.IsPlaceholder)
                    return 1;

                return string.Compare(x.FullName, y.FullName);
            }

            // Each case either returns a nonzero result or breaks, so ties and failed casts all
            // fall through to the FullName comparison at the end.
            switch (entityTypeX)
            {
                case EntityType.Recording:
                    Recording topRecordX = x as Recording;
                    Recording topRecordY = y as Recording;
                    if (topRecordX == null || topRecordY == null)
                        break;

                    // Athlete names are compared ignoring case, with a missing athlete treated as
                    // an empty name, so recordings without an athlete sort before named ones.
                    var compareNameR = string.Compare(topRecordX.Athlete?.FullName ?? "", topRecordY.Athlete?.FullName ?? "", true);
                    if (compareNameR != 0)
                        return compareNameR;

                    // Recordings by the same athlete are then ordered by their local recording
                    // time.
                    var compareDateR = topRecordX.RecordedLocal.CompareWithinMilliseconds(topRecordY.RecordedLocal);
                    if (compareDateR != 0)
                        return compareDateR;

                    break;

                case EntityType.Test:
                    Jump topJumpX = x as Jump;
                    Jump topJumpY = y as Jump;
                    if (topJumpX == null || topJumpY == null)
                        break;

                    var compareNameJ = string.Compare(topJumpX.Athlete?.FullName ?? "", topJumpY.Athlete?.FullName ?? "", true);
                    if (compareNameJ != 0)
                        return compareNameJ;

                    // AnalysedLocal can be null, so a missing value is replaced by
                    // DateTimeExtensions.MinValue before the cast and comparison.
                    var compareDateJ = ((DateTime)(topJumpX.AnalysedLocal ?? DateTimeExtensions.MinValue)).CompareWithinMilliseconds(
                                                 (DateTime)(topJumpY.AnalysedLocal ?? DateTimeExtensions.MinValue));
                    if (compareDateJ != 0)
                        return compareDateJ;

                    break;

                case EntityType.AthleteMedia:
                    AthleteMedia topAthleteMediaX = x as AthleteMedia;
                    AthleteMedia topAthleteMediaY = y as AthleteMedia;
                    if (topAthleteMediaX == null || topAthleteMediaY == null)
                        break;

                    var compareNameA = string.Compare(topAthleteMediaX.Athlete?.FullName ?? "", topAthleteMediaY.Athlete?.FullName ?? "", true);
                    if (compareNameA != 0)
                        return compareNameA;

                    // Within one athlete, media that are not photos sort before photos: if only y
                    // is a photo the result is -1, putting x first.
                    var ispX = topAthleteMediaX.IsPhoto;
                    var ispY = topAthleteMediaY.IsPhoto;
                    if (ispX != ispY)
                    {
                        return ispY ? -1 : 1;
                    }
                    else
                    {
                        // Media of the same kind are then ordered by ContentLength ascending;
                        // equal lengths break to the FullName comparison.
                        var lenX = topAthleteMediaX.ContentLength;
                        var lenY = topAthleteMediaY.ContentLength;

                        if (lenX == lenY)
                            break;

                        return lenX < lenY ? -1 : 1;
                    }

                // Test media are not grouped by test or athlete; non-videos come before videos,
                // then smaller content first.
                case EntityType.TestMedia:
                    TestMedia topTestMediaX = x as TestMedia;
                    TestMedia topTestMediaY = y as TestMedia;
                    if (topTestMediaX == null || topTestMediaY == null)
                        break;

                    var ivX = topTestMediaX.IsVideo;
                    var ivY = topTestMediaY.IsVideo;
                    if (ivX != ivY)
                    {
                        return ivY ? -1 : 1;
                    }
                    else
                    {
                        var lenX = topTestMediaX.ContentLength;
                        var lenY = topTestMediaY.ContentLength;

                        if (lenX == lenY)
                            break;

                        return lenX < lenY ? -1 : 1;
                    }

                // Attribute values are ordered by the scope of their type first and only then by
                // the type's name, ignoring case.
                case EntityType.AttributeValue:
                    AttributeValue topAttributevX = x as AttributeValue;
                    AttributeValue topAttributevY = y as AttributeValue;
                    if (topAttributevX == null || topAttributevY == null)
                        break;

                    var isX = topAttributevX.TypeScope;
                    var isY = topAttributevY.TypeScope;
                    if (isX != isY)
                    {
                        return isX < isY ? -1 : 1;
                    }
                    else
                    {
                        var compareNameP = string.Compare(topAttributevX.Type?.FullName ?? "", topAttributevY.Type?.FullName ?? "", true);
                        if (compareNameP != 0)
                            return compareNameP;
                    }
                    break;

                // Attribute types are ordered by Scope; equal scopes fall through to FullName.
                case EntityType.AttributeType:
                    AttributeType topAttributeX = x as AttributeType;
                    AttributeType topAttributeY = y as AttributeType;
                    if (topAttributeX == null || topAttributeY == null)
                        break;

                    var isSX = topAttributeX.Scope;
                    var isSY = topAttributeY.Scope;
                    if (isSX != isSY)
                        return isSX < isSY ? -1 : 1;

                    break;
            }

            // This last step uses string.Compare without the ignore-case flag, unlike the name
            // comparisons in the cases above.
            return string.Compare(x.FullName, y.FullName);
        }

        /// <summary>
        /// Compare two entities for import equality
        /// </summary>
        /// <param name="x">first entity</param>
        /// <param name="y">second entity</param>
        /// <returns></returns>
        public static bool ImportEquals(IEntity x, IEntity y)
        {
            // Two nulls are equal; null against a non-null entity is not.
            if (x == null)
            {
                return y == null;
            }

            if (y == null)
            {
                return false;
            }

            // Entities of different types can never be import-equal.
            if (x.Entity != y.Entity)
            {
                return false;
            }

            // A placeholder is never import-equal, not even to itself, because it carries none of
            // the fields compared below.
            if (x.IsPlaceholder || y.IsPlaceholder)
            {
                return false;
            }

            // Each case returns false at the first field that differs and breaks only when all its
            // checks pass; the final return then gives true.
            switch (x.Entity)
            {
                case EntityType.Recording:
                    Recording topRecordX = x as Recording;
                    Recording topRecordY = y as Recording;
                    if (topRecordX == null || topRecordY == null)
                        return false;

                    if (topRecordX.SamplingFrequency != topRecordY.SamplingFrequency)
                        return false;

                    // Recording times are compared with CompareWithinMilliseconds given 2000 as an
                    // extra argument, while Compare calls it without one.
                    if (topRecordX.RecordedLocal.CompareWithinMilliseconds(topRecordY.RecordedLocal, 2000) != 0)
                        return false;

                    if (topRecordX.RecordedTimezone != topRecordY.RecordedTimezone)
                        return false;

                    // A recording with no athlete is given an empty name, so two recordings that
                    // both lack an athlete pass this check.
                    var nameR = topRecordX.Athlete?.Name ?? "";
                    var nameRY = topRecordY.Athlete?.Name ?? "";
                    if (nameR.NENoCase(nameRY))
                        return false;

                    break;

                case EntityType.Test:
                    Jump topJumpX = x as Jump;
                    Jump topJumpY = y as Jump;
                    if (topJumpX == null || topJumpY == null)
                        return false;

                    if (topJumpX.JumpTypeId != topJumpY.JumpTypeId)
                        return false;

                    // Tests are matched on the date in their Metadata, not on AnalysedLocal, which
                    // Compare uses for ordering.
                    if (topJumpX.Metadata.DateOfRecording.CompareWithinMilliseconds(topJumpY.Metadata.DateOfRecording, 2000) != 0)
                        return false;

                    var nameJ = topJumpX.Athlete?.Name ?? "";
                    var nameJY = topJumpY.Athlete?.Name ?? "";
                    if (nameJ.NENoCase(nameJY))
                        return false;

                    // The data record of each linked recording is fetched with RegisterType.No; if
                    // either test has no recording or no such record, the tests are not equal.
                    var recDataX = topJumpX.Recording?.GetRecord(EntityPart.Data, RegisterType.No);
                    var recDataY = topJumpY.Recording?.GetRecord(EntityPart.Data, RegisterType.No);

                    if (recDataX == null || recDataY == null)
                        return false;

                    // The same sampling frequency, time and timezone checks as the Recording case
                    // are applied to the two recordings' data.
                    if (recDataX.SamplingFrequency != recDataY.SamplingFrequency)
                        return false;

                    if (recDataX.RecordedLocal.CompareWithinMilliseconds(recDataY.RecordedLocal, 2000) != 0)
                        return false;

                    if (recDataX.RecordedTimezone != recDataY.RecordedTimezone)
                        return false;

                    break;

                // Athletes match on Name alone, judged by NENoCase; a true result from NENoCase
                // means not equal.
                case EntityType.Athlete:
                    Athlete topAthleteX = x as Athlete;
                    Athlete topAthleteY = y as Athlete;
                    if (topAthleteX == null || topAthleteY == null)
                        return false;

                    if (topAthleteX.Name.NENoCase(topAthleteY.Name))
                        return false;

                    break;

                case EntityType.AthleteMedia:
                    AthleteMedia topAthleteMediaX = x as AthleteMedia;
                    AthleteMedia topAthleteMediaY = y as AthleteMedia;
                    if (topAthleteMediaX == null || topAthleteMediaY == null)
                        return false;

                    // Photos never match non-photos, and content lengths must be equal, including
                    // when either is zero.
                    if (topAthleteMediaX.IsPhoto != topAthleteMediaY.IsPhoto)
                        return false;

                    var lenX = topAthleteMediaX.ContentLength;
                    var lenY = topAthleteMediaY.ContentLength;
                    if (lenX != lenY)
                        return false;

                    // A hash is compared only when both sides have one; if either is empty or
                    // whitespace the check is skipped, so a missing hash does not stop a match.
                    var hashX = topAthleteMediaX.ContentHash;
                    var hashY = topAthleteMediaY.ContentHash;
                    if (!hashX.IsEmptyOrWhiteSpace() && !hashY.IsEmptyOrWhiteSpace())
                    {
                        if (hashX != hashY)
                            return false;
                    }
                    // The same rule holds for ContentType, which is compared with NENoCase.
                    var rotX = topAthleteMediaX.ContentType;
                    var rotY = topAthleteMediaY.ContentType;
                    if (!rotX.IsEmptyOrWhiteSpace() && !rotY.IsEmptyOrWhiteSpace())
                    {
                        if (rotX.NENoCase(rotY))
                            return false;
                    }
                    // Width, height, duration and frame rate are compared only when both values
                    // are above zero; for example widths 0 and 1920 pass, while 1280 and 1920
                    // fail.
                    var widX = topAthleteMediaX.Width;
                    var widY = topAthleteMediaY.Width;
                    if (widX > 0 && widY > 0)
                    {
                        if (widX != widY)
                            return false;
                    }
                    var heiX = topAthleteMediaX.Height;
                    var heiY = topAthleteMediaY.Height;
                    if (heiX > 0 && heiY > 0)
                    {
                        if (heiX != heiY)
                            return false;
                    }
                    var durX = topAthleteMediaX.Duration;
                    var durY = topAthleteMediaY.Duration;
                    if (durX > 0 && durY > 0)
                    {
                        if (durX != durY)
                            return false;
                    }
                    var framRX = topAthleteMediaX.FrameRate;
                    var framRY = topAthleteMediaY.FrameRate;
                    if (framRX > 0 && framRY > 0)
                    {
                        if (framRX != framRY)
                            return false;
                    }

                    // The owning athlete's name must also match, with a missing athlete counted as
                    // an empty name.
                    var nameA = topAthleteMediaX.Athlete?.Name ?? "";
                    var nameAY = topAthleteMediaY.Athlete?.Name ?? "";
                    if (nameA.NENoCase(nameAY))
                        return false;

                    break;

                // Test media use the same content checks as athlete media but compare neither
                // IsVideo nor the linked test.
                case EntityType.TestMedia:
                    TestMedia topTestMediaX = x as TestMedia;
                    TestMedia topTestMediaY = y as TestMedia;
                    if (topTestMediaX == null || topTestMediaY == null)
                        return false;

                    var lenxX = topTestMediaX.ContentLength;
                    var lenxY = topTestMediaY.ContentLength;
                    if (lenxX != lenxY)
                        return false;

                    var hashxX = topTestMediaX.ContentHash;
                    var hashxY = topTestMediaY.ContentHash;
                    if (!hashxX.IsEmptyOrWhiteSpace() && !hashxY.IsEmptyOrWhiteSpace())
                    {
                        if (hashxX != hashxY)
                            return false;
                    }
                    var rotxX = topTestMediaX.ContentType;
                    var rotxY = topTestMediaY.ContentType;
                    if (!rotxX.IsEmptyOrWhiteSpace() && !rotxY.IsEmptyOrWhiteSpace())
                    {
                        if (rotxX.NENoCase(rotxY))
                            return false;
                    }
                    var widxX = topTestMediaX.Width;
                    var widxY = topTestMediaY.Width;
                    if (widxX > 0 && widxY > 0)
                    {
                        if (widxX != widxY)
                            return false;
                    }
                    var heixX = topTestMediaX.Height;
                    var heixY = topTestMediaY.Height;
                    if (heixX > 0 && heixY > 0)
                    {
                        if (heixX != heixY)
                            return false;
                    }
                    var durxX = topTestMediaX.Duration;
                    var durxY = topTestMediaY.Duration;
                    if (durxX > 0 && durxY > 0)
                    {
                        if (durxX != durxY)
                            return false;
                    }
                    var framRxX = topTestMediaX.FrameRate;
                    var framRxY = topTestMediaY.FrameRate;
                    if (framRxX > 0 && framRxY > 0)
                    {
                        if (framRxX != framRxY)
                            return false;
                    }

                    break;

                case EntityType.AttributeValue:
                    AttributeValue topAttributevX = x as AttributeValue;
                    AttributeValue topAttributevY = y as AttributeValue;
                    if (topAttributevX == null || topAttributevY == null)
                        return false;

                    // Attribute values match on their own Name and then on their type's record,
                    // which is fetched with EntityPart.Members and RegisterType.No.
                    if (topAttributevX.Name.NENoCase(topAttributevY.Name))
                        return false;

                    var tyX = topAttributevX.Type?.GetRecord(EntityPart.Members, RegisterType.No);
                    var tyY = topAttributevY.Type?.GetRecord(EntityPart.Members, RegisterType.No);

                    // A value whose type or type record is missing never matches.
                    if (tyX == null || tyY == null)
                        return false;

                    // Both the scope and the name of the two types must agree.
                    if (tyX.Scope != tyY.Scope)
                        return false;

                    if (tyX.Name.NENoCase(tyY.Name))
                        return false;

                    break;

                // Attribute types match on Scope and on Name, which NENoCase compares.
                case EntityType.AttributeType:
                    AttributeType topAttributeX = x as AttributeType;
                    AttributeType topAttributeY = y as AttributeType;
                    if (topAttributeX == null || topAttributeY == null)
                        return false;

                    if (topAttributeX.Scope != topAttributeY.Scope)
                        return false;

                    if (topAttributeX.Name.NENoCase(topAttributeY.Name))
                        return false;

                    break;

                // Types without a case, such as trials, are never import-equal, even when both
                // entities are present and of the same type.
                default:
                    return false;
            }

            // Reached only after a case's checks have all passed.
            return true;
        }
    }
}
