/*
 * Filters, groups and orders DashboardSource items for a collection view, reading every setting
 * from an IConfigService. Filter keeps sources of the configured jump type whose name matches the
 * search text. GroupNameFromItem returns headings only while sources are grouped. Compare orders
 * by heading order when grouped and then by result name. With no config service, items are
 * filtered out, left ungrouped and compared as equal.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace JumpDemoPlus.ViewModel
{
    public class DashboardSourceGrouper : GroupDescription, IComparer
    {
        public IConfigService ConfigService { get; }

        public DashboardSourceGrouper(IConfigService configService)
        {
            this.ConfigService = configService;
        }

        public bool Filter(object item)
        {
            if (this.ConfigService == null)
                return false;
            if (!(item is DashboardSource dashboardSource))
                return false;
            if (dashboardSource.JumpTypeId != this.ConfigService.Config.SelectedJumpTypeId)
                return false;
            string sourceSearch = this.ConfigService.SourceSearch;
            // Lowercases both sides so the match ignores case. Empty or whitespace search text
            // keeps every source of the selected jump type.
            return string.IsNullOrWhiteSpace(sourceSearch) || dashboardSource.ResultName.ToLower().Contains(sourceSearch.ToLower());
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (this.ConfigService == null || !this.ConfigService.IsSourceGrouped)
                return null;
            // A null name leaves the item outside any named group; this also happens when grouping
            // is off or the item is not a DashboardSource.
            return item is DashboardSource dashboardSource ? (object)dashboardSource.GroupHeading : null;
        }

        public int Compare(object x, object y)
        {
            if (this.ConfigService == null)
                return 0;
            DashboardSource dashboardSource1 = x as DashboardSource;
            DashboardSource dashboardSource2 = y as DashboardSource;
            // Non-DashboardSource items compare equal, so they do not affect the order of the
            // others.
            if (dashboardSource1 == null || dashboardSource2 == null)
                return 0;
            if (this.ConfigService.IsSourceGrouped)
            {
                int groupHeadingOrder1 = dashboardSource1.GroupHeadingOrder;
                int groupHeadingOrder2 = dashboardSource2.GroupHeadingOrder;
                if (groupHeadingOrder1 != groupHeadingOrder2)
                    return groupHeadingOrder1 < groupHeadingOrder2 ? -1 : 1;
            }
            // Result name breaks ties inside a group, or decides the whole order when ungrouped.
            // This overload of string.Compare is culture-sensitive.
            return string.Compare(dashboardSource1.ResultName, dashboardSource2.ResultName);
        }
    }
}
