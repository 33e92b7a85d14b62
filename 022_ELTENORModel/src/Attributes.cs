/*
 * Extension helpers for lists of Attribute, each of which pairs an AttributeType with an
 * AttributeValue. They look attributes up by type, value or value id, render them as text, and
 * clean lists in place. Several of them check or correct each attribute's scope against a
 * requested AttributeScope. Before saving, PreSaveFettleAttributes runs three in-place removals in
 * a fixed order. A set of private content comparers lets two lists count as equal copies even when
 * they hold different object instances. AttributeNameComparer sorts attributes by scope, then type
 * name, then value name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;

using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.Model
{

    public static class AttributeExtensions
    {
        /// <summary>
        /// Returns the position of the first attribute whose TypeId equals the type's Id, counting
        /// from 0 in enumeration order, or -1 when none match or the sequence is empty.
        /// </summary>
        public static Int32 FindAttributeType(this IEnumerable<Attribute> attribs, AttributeType attribType)
        {
            Int32 i = 0;
            foreach (Attribute attrib in attribs)
            {
                if (attrib.TypeId == attribType.Id)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Every Contains helper here is its Find counterpart tested for a non-negative index, so
        /// each one stops at the first match.
        /// </summary>
        public static Boolean ContainsAttributeType(this IEnumerable<Attribute> attribs, AttributeType attribType)
        {
            return attribs.FindAttributeType(attribType) >= 0;
        }

        /// <summary>
        /// A match needs both the type id and the value id, so a value id filed under a different
        /// type is not found.
        /// </summary>
        public static Int32 FindAttributeValue(this IEnumerable<Attribute> attribs, AttributeValue attribValue)
        {
            Int32 i = 0;
            foreach (Attribute attrib in attribs)
            {
                if (attrib.TypeId == attribValue.TypeId &&
                    attrib.ValueId == attribValue.Id)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        public static Boolean ContainsAttributeValue(this IEnumerable<Attribute> attribs, AttributeValue attribValue)
        {
            return attribs.FindAttributeValue(attribValue) >= 0;
        }

        /// <summary>
        /// Unlike FindAttributeValue, this matches on ValueId alone and ignores the type.
        /// </summary>
        public static Int32 FindAttributeValueId(this IEnumerable<Attribute> attribs, Guid attribValueId)
        {
            Int32 i = 0;
            foreach (Attribute attrib in attribs)
            {
                if (attrib.ValueId == attribValueId)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        public static Boolean ContainsAttributeValueId(this IEnumerable<Attribute> attribs, Guid attribValueId)
        {
            return attribs.FindAttributeValueId(attribValueId) >= 0;
        }

        /// <summary>
        /// Collects every value of the given type in enumeration order, so a type that appears
        /// twice yields two entries; the result is an empty list, not null, when nothing matches.
        /// </summary>
        public static List<AttributeValue> GetAttributeValues(this IEnumerable<Attribute> attribs, AttributeType attribType)
        {
            List<AttributeValue> attribValues = new List<AttributeValue>();
            foreach (Attribute attrib in attribs)
            {
                if (attrib.TypeId == attribType.Id)
                {
                    attribValues.Add(attrib.Value);
                }
            }
            return attribValues;
        }

        /// <summary>
        /// Returns null when no attribute has the type, so callers must handle a missing value.
        /// </summary>
        public static AttributeValue GetFirstAttributeValue(this IEnumerable<Attribute> attribs, AttributeType attribType)
        {
            foreach (Attribute attrib in attribs)
            {
                if (attrib.TypeId == attribType.Id)
                {
                    return attrib.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Only Athlete and Test count as valid; None and any other enum value fail.
        /// </summary>
        public static Boolean IsScopeValid(this AttributeScope scope)
        {
            return scope == AttributeScope.Athlete || scope == AttributeScope.Test;
        }

        /// <summary>
        /// Replaces only None. For example, None with fallback Test gives Test, while Athlete stays
        /// Athlete whatever the fallback.
        /// </summary>
        public static AttributeScope FallbackScope(this AttributeScope scope, AttributeScope falback)
        {
            return scope == AttributeScope.None ? falback : scope;
        }

        /// <summary>
        /// A valid attribute must be complete: it needs its type and value objects, non-empty type
        /// and value ids, and a type whose Scope equals the requested scope.
        /// </summary>
        public static Boolean IsAttributeValid(Attribute attr, AttributeScope scope)
        {
            return attr != null && attr.Type != null && attr.TypeId != Guid.Empty && attr.Value != null && attr.ValueId != Guid.Empty && attr.Type.Scope == scope;
        }

        /// <summary>
        /// Brings a list in place to the given scope. It drops incomplete entries and rewrites
        /// entries whose type has another scope. When all entries are already valid, the list is
        /// left untouched.
        /// </summary>
        public static void FixAttributeScope(this IList<Attribute> attribs, AttributeScope scope)
        {
            if (attribs == null || attribs.All(a => IsAttributeValid(a, scope)))
            {
                return;
            }
            // ToArray builds the new contents fully before CopyRange writes them back, so the
            // query never reads the list while it is being changed.
            attribs.CopyRange(attribs.Where(a => a != null && a.Type != null && a.TypeId != Guid.Empty && a.Value != null && a.ValueId != Guid.Empty).Select(a =>
            {
                AttributeType type = a.Type;
                // A mismatched attribute gets a new AttributeType with the same id, name and
                // ShowInOverview but the requested scope; the existing value object is kept, and
                // the original attribute is not modified.
                return type.Scope == scope ? a : new Attribute(new AttributeType(type.Id, scope, type.Name, type.ShowInOverview), a.Value);
            }).ToArray());
        }

        /// <summary>
        /// Lazy filter: it drops incomplete and out-of-scope entries, and it is re-evaluated on
        /// each enumeration.
        /// </summary>
        public static IEnumerable<Attribute> FilterAttributeScope(this IEnumerable<Attribute> attribs, AttributeScope scope)
        {
            return attribs.Where(a => IsAttributeValid(a, scope));
        }

        public static String ToAttributesString(this IEnumerable<Attribute> attribs, IShowAttributes showAttributes = null)
        {
            String attrString = "";
            // showAll is true when no IShowAttributes is given or when its flag is null; only an
            // explicit false limits output to types marked ShowInOverview.
            Boolean showAll = (showAttributes?.IsShowAllAttributesInOverview).GetValueOrDefault(true);
            foreach (Attribute attrib in attribs)
            {
                if (attrib != null &&
                    attrib.Type != null && attrib.Value != null &&
                    (showAll || attrib.Type.ShowInOverview))
                {
                    // The separator goes only between entries, so two shown attributes give "A: x
                    // | B: y" and none give an empty string.
                    if (!String.IsNullOrEmpty(attrString))
                    {
                        attrString += " | ";
                    }
                    attrString += attrib.TypeName + ": " + attrib.ValueName;
                }
            }
            return attrString;
        }


        /// <summary>
        /// Appends each non-null source attribute whose ValueId is not yet in dest. When either
        /// list is null, nothing happens.
        /// </summary>
        public static void MergeAttributes(this IList<Attribute> dest, IEnumerable<Attribute> source, Boolean copy)
        {
            if (dest == null || source == null)
            {
                return;
            }
            // The Where runs lazily while dest grows. With copy false, a later source item with
            // the same ValueId as one just added is therefore skipped.
            foreach (Attribute attr in source.Where(attr => attr != null && !dest.ContainsAttributeValueId(attr.ValueId)))
            {
                dest.Add(copy ? attr.DeepCopy() : attr);
            }
        }

        public static void RemovePartialAttributes(this IList<Attribute> attrs)
        {
            if (attrs == null)
            {
                return;
            }
            // ToList takes a snapshot first, so removing from attrs does not disturb the
            // enumeration.
            foreach (Attribute attribute in attrs.Where(attribute => attribute.ValueId == Guid.Empty).ToList())
            {
                attrs.Remove(attribute);
            }
        }

        public static void RemoveDuplicateAttributes(this IList<Attribute> attrs)
        {
            if (attrs == null)
            {
                return;
            }
            // DistinctBy keeps the first attribute for each ValueId. Every entry not among those
            // kept is then removed.
            var distinctAttributes = attrs.DistinctBy(a => a.ValueId).ToArray();
            foreach (Attribute attribute in attrs.Where(attr => !distinctAttributes.Contains(attr)).ToArray())
            {
                attrs.Remove(attribute);
            }
        }

        public static void RemoveScopedAttributes(this IList<Attribute> attrs, AttributeScope allowedScope)
        {
            if (attrs == null)
            {
                return;
            }
            // Despite the name, this keeps only attributes whose TypeScope equals allowedScope and
            // removes all others.
            foreach (Attribute attribute in attrs.Where(attribute => attribute.TypeScope != allowedScope).ToList())
            {
                attrs.Remove(attribute);
            }
        }

        /// <summary>
        /// Order matters. Partial attributes are removed first; otherwise their empty ValueIds
        /// would form one distinct group, and one of them would survive the duplicate pass. A null
        /// list passes through each step unchanged.
        /// </summary>
        public static void PreSaveFettleAttributes(this IList<Attribute> attrs, AttributeScope scope)
        {
            attrs.RemovePartialAttributes();
            attrs.RemoveDuplicateAttributes();
            attrs.RemoveScopedAttributes(scope);
        }

        /// <summary>
        /// Links count as equal copies when they are the same reference, or when both are non-null,
        /// neither is direct, and their entity id, name and full name match.
        /// </summary>
        private static bool _IsCopyEquals(EntityLink lhs, EntityLink rhs)
        {
            return ReferenceEquals(lhs, rhs)
                   || (Equals(lhs, null) == false
                       && Equals(rhs, null) == false
                       && lhs.EntityId == rhs.EntityId
                       && lhs.IsDirect == false
                       && rhs.IsDirect == false
                       && lhs.Name == rhs.Name
                       && lhs.FullName == rhs.FullName);
        }

        private static bool _IsCopyEquals(AttributeType lhs, AttributeType rhs)
        {
            return ReferenceEquals(lhs, rhs)
                   || (Equals(lhs, null) == false
                       && Equals(rhs, null) == false
                       && lhs.EntityId == rhs.EntityId
                       && lhs.Scope == rhs.Scope
                       && lhs.Name == rhs.Name
                       && lhs.ShowInOverview == rhs.ShowInOverview);
        }

        /// <summary>
        /// The casts make the EntityLink overload compare the value's types, so the types' scope
        /// and ShowInOverview are not compared here.
        /// </summary>
        private static bool _IsCopyEquals(AttributeValue lhs, AttributeValue rhs)
        {
            return ReferenceEquals(lhs, rhs)
                   || (Equals(lhs, null) == false
                       && Equals(rhs, null) == false
                       && lhs.EntityId == rhs.EntityId
                       && _IsCopyEquals((EntityLink)lhs.Type, (EntityLink)rhs.Type)
                       && lhs.Name == rhs.Name);
        }

        private static bool _IsCopyEquals(Attribute lhs, Attribute rhs)
        {
            return ReferenceEquals(lhs, rhs)
                   || (Equals(lhs, null) == false
                       && Equals(rhs, null) == false
                       && _IsCopyEquals(lhs.Type, rhs.Type)
                       && _IsCopyEquals(lhs.Value, rhs.Value));
        }

        /// <summary>
        /// Passes the Attribute overload of _IsCopyEquals to ContentEquals as the element
        /// comparison.
        /// </summary>
        public static bool IsCopyEquals(this IReadOnlyList<Attribute> lhs, IReadOnlyList<Attribute> rhs)
        {
            return lhs.ContentEquals(rhs, _IsCopyEquals);
        }

    }

    /// <summary>
    /// Orders attributes by TypeScope's underlying enum value, then by TypeName, then by ValueName.
    /// Null sorts before any attribute.
    /// </summary>
    public class AttributeNameComparer : IComparer<Attribute>
    {
        public Int32 Compare(Attribute x, Attribute y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (ReferenceEquals(x, null))
            {
                return -1;
            }
            if (ReferenceEquals(y, null))
            {
                return 1;
            }
            if (x.TypeScope != y.TypeScope)
            {
                return x.TypeScope < y.TypeScope ? -1 : 1;
            }
            // String.CompareTo here is culture-sensitive.
            Int32 c = x.TypeName.CompareTo(y.TypeName);
            return c != 0 ? c : x.ValueName.CompareTo(y.ValueName);
        }
    }

}
