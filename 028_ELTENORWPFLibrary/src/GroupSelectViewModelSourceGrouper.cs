/*
 * Adapts a GroupSelectViewModel for a WPF collection view, acting as group description, filter
 * predicate and IComparer, all delegating to the view model. Items that are not T are filtered
 * out, get a null group, and compare equal.
 */
using ELTENOR.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ELTENOR.WPFLibrary
{
    public class GroupSelectViewModelSourceGrouper<T, G>
        : GroupDescription, IComparer
            where T : class
    {
        private GroupSelectViewModel<T, G> ViewModel { get; }

        public GroupSelectViewModelSourceGrouper(GroupSelectViewModel<T, G> viewModel)
        {
            ViewModel = viewModel;
        }

        /// <summary>
        /// With search off, or blank text according to IsEmptyOrWhiteSpace, every T passes.
        /// Otherwise FilterItem receives the text trimmed and lowercased, so "  Ab " arrives as
        /// "ab".
        /// </summary>
        public bool Filter(object item)
        {
            T textItem = item as T;

            if (textItem == null)
                return false;

            if (!ViewModel.IsSearch)
                return true;

            string filter = ViewModel.SearchText;

            if (filter.IsEmptyOrWhiteSpace())
                return true;

            return ViewModel.FilterItem(textItem, filter.Trim().ToLower());
        }

        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            T textItem = item as T;

            if (textItem == null)
                return null;

            return ViewModel.ItemToGroup(textItem);
        }

        /// <summary>
        /// When grouped, group order decides first and CompareItem only breaks ties within one
        /// group; ungrouped, CompareItem alone decides.
        /// </summary>
        public int Compare(object x, object y)
        {
            T textX = x as T;
            T textY = y as T;

            if (textX == null || textY == null)
                return 0;

            if (ViewModel.IsGrouped)
            {
                G groupX = ViewModel.ItemToGroup(textX);
                G groupY = ViewModel.ItemToGroup(textY);

                int groupResult = ViewModel.CompareGroup(groupX, groupY);

                if (groupResult != 0)
                    return groupResult;
            }

            return ViewModel.CompareItem(textX, textY);
        }
    }
}
