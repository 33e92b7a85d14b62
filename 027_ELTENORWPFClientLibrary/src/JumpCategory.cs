/*
 * Groups and orders jump types for a grouped selection list. JumpCategory turns a jump type's
 * TestClass into an upper-case id, then uses that id to look up a display name and a sort order in
 * the string resources. JumpTypeSelectViewModel gives the base selector id conversion, group and
 * item ordering, grouping by category and text filtering.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using ELTENOR.WPFLibrary;
using ELTENOR.WPFClientLibrary.Properties;

namespace ELTENOR.WPFClientLibrary
{
    /// <summary>
    /// JumpCategory is a wrapper around either the stock JumpCategory strings (ie <see cref="TestClass"/> or
    /// a string literal used to group results in the ViewModel.
    /// </summary>
    public class JumpCategory
    {
        /// <summary>
        /// Shared category for jump types that are null or Unclassified. Its resource keys are
        /// built from the id SELECT.
        /// </summary>
        public static readonly JumpCategory Select = new JumpCategory("SELECT");

        // Properties
        public string CategoryId { get; }
        public string CategoryName
        {
            get
            {
                try
                {
                    // The key is the fixed prefix plus the id, for example
                    // JUMP_CATEGORY_NAME_SELECT for Select. If the lookup throws, the raw id is
                    // returned instead.
                    return Resources.ResourceManager.GetString("JUMP_CATEGORY_NAME_" + CategoryId, Resources.Culture);
                }
                catch (Exception)
                {
                    return CategoryId;
                }
            }
        }
        public string CategoryNameAndId => $"{CategoryName} ({CategoryId})";
        public int CategoryOrder
        {
            get
            {
                try
                {
                    // A missing or non-numeric resource makes int.Parse throw, so that category
                    // gets order -1 and sorts before any category with a defined order.
                    return int.Parse(Resources.ResourceManager.GetString("JUMP_CATEGORY_ORDER_" + CategoryId, Resources.Culture));
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        // Constructor
        private JumpCategory(string id)
        {
            CategoryId = id;
        }

        private JumpCategory(TestClass testClass)
        {
            // A TestClass value whose name is Abc gives the id ABC, so resource keys use the
            // upper-case enum name.
            CategoryId = testClass.ToString().ToUpperInvariant();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is JumpCategory category)) return false;
            if (ReferenceEquals(category, this)) return true;
            // Equality and hashing use only CategoryId, so a category made by FromJumpType equals
            // any other with the same id and groups with it.
            return CategoryId == category.CategoryId;
        }

        public override int GetHashCode()
        {
            return CategoryId.GetHashCode();
        }

        public override string ToString()
        {
            return CategoryNameAndId;
        }

        // Static methods
        public static JumpCategory FromJumpType(JumpType jumpType)
        {
            // A null jumpType falls to Unclassified, so Select is returned before
            // jumpType.TestClass is read.
            return (jumpType?.TestClass ?? TestClass.Unclassified) == TestClass.Unclassified ? Select : new JumpCategory(jumpType.TestClass);
        }
    }
    public class JumpTypeSelectViewModel : GroupSelectIdViewModel<JumpType, string, JumpCategory>
    {
        // Properties
        public bool IsJumpTypeOrder { get; set; } = true;

        // Constructor
        public JumpTypeSelectViewModel(IEnumerable<JumpType> source = null, JumpType selectedItem = null, bool isGrouped = true, JumpType forcedItem = null, bool hasCommands = false) 
            : base(source ?? JumpTypeFactory.JumpTypesList, selectedItem, isGrouped, forcedItem, hasCommands, JumpType.Unknown)
        {
        }

        // JumpTypeId implementation
        protected override string IdFromItem(JumpType item)
        {
            // A null item maps to the id ERROR.
            return item?.TypeId ?? "ERROR";
        }
        protected override JumpType ItemFromId(string id)
        {
            return JumpTypeFactory.CreateJumpType(id);
        }

        // GroupSelectIdViewModel implementation
        public override int CompareGroup(JumpCategory left, JumpCategory right)
        {
            // Order using defined order
            int leftOrder = left.CategoryOrder;
            int rightOrder = right.CategoryOrder;

            if (leftOrder != rightOrder)
            {
                // Equal orders compare as 0, and this includes two categories that both have order
                // -1.
                return leftOrder < rightOrder ? -1 : 1;
            }
            return 0;
        }
        public override int CompareItem(JumpType left, JumpType right)
        {
            // Order using jump type order
            if (IsJumpTypeOrder)
            { 
                int leftOrder = left.TypeOrder();
                int rightOrder = right.TypeOrder();
                // Type order is used only when both items have a non-negative TypeOrder. If either
                // one lacks it, the pair is compared by TypeName, even with IsJumpTypeOrder set.
                if (leftOrder >= 0 && rightOrder >= 0) 
                { 
                    if (leftOrder != rightOrder)
                    {
                        return leftOrder < rightOrder ? -1 : 1;
                    }
                    return 0;
                }
            }

            // Order using default string ordering
            return string.Compare(left.TypeName, right.TypeName);
        }

        // GroupSelectionViewModel implementation
        public override JumpCategory ItemToGroup(JumpType item)
        {
            return JumpCategory.FromJumpType(item);
        }
        public override bool FilterItem(JumpType item, string searchText)
        {
            // searchText is matched as given against the lower-cased name and id, so it can match
            // only when it is itself lower case.
            return item.TypeName.ToLower().Contains(searchText) || item.TypeId.ToLower().Contains(searchText);
        }
    }
}
