/*
 * Filters, groups and sorts athletes by the search settings held in an athlete-select service
 * passed to the constructor. Filter first applies a case-insensitive name match on the search
 * text, then narrows by the chosen search type and value. GroupNameFromItem turns the same search
 * type into a group label for each athlete, and Compare orders athletes by that type's key and
 * then by name. All three read the service's current SearchType on each call, so changing it
 * changes filtering, grouping and order together once the view refreshes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

using ELTENOR.Library;
using ELTENOR.Model;

using JumpDemoPlus.Model;
using JumpDemoPlus.Service;

namespace JumpDemoPlus.ViewModel
{
  public class SelectAthleteGrouper : GroupDescription, IComparer
  {
    public IAthleteSelectService AthleteSelectService { get; }

    public SelectAthleteGrouper(IAthleteSelectService athleteSelectService)
    {
      AthleteSelectService = athleteSelectService;
    }

    public bool Filter(object item)
    {
      // Without a service, every item is rejected rather than shown unfiltered.
      if (AthleteSelectService == null) { return false; }

      if (!(item is Athlete athlete)) { return false; }

      string search = AthleteSelectService?.Search;
      if (!string.IsNullOrWhiteSpace(search) && !athlete.Name.ToLower().Contains(search.ToLower())) { return false; }

      var searchType  = AthleteSelectService.SearchType;
      var searchValue = AthleteSelectService.SearchValue;
      // No type, no value or a None value means only the name match applies.
      if (searchType == null || searchValue == null || searchValue.IsNone) { return true; }

      switch (searchType.Type)
      {
      case AthleteSearchTypeEnum.Attribute:
        if (searchValue.IsAttribute && !athlete.Attributes.ContainsAttributeValue(searchValue.AttributeValue)) { return false; }
        // An empty search value keeps only athletes that have no attribute of the chosen type at
        // all.
        if (searchValue.IsEmpty && athlete.Attributes.ContainsAttributeType(searchType.AttributeType)) { return false; }
        break;
      case AthleteSearchTypeEnum.Gender:
        if (searchValue.Type.Type == AthleteSearchTypeEnum.Gender && searchValue.IsGenderValue && athlete.Gender != searchValue.GenderValue) { return false; }
        break;
      case AthleteSearchTypeEnum.BirthYear:
        // An athlete without a birth date counts as year 0 here, and as month 0 in the next case.
        if (searchValue.Type.Type == AthleteSearchTypeEnum.BirthYear && searchValue.IsIntValue && (athlete.DateOfBirth?.Year ?? 0) != searchValue.IntValue) { return false; }
        break;
      case AthleteSearchTypeEnum.BirthMonth:
        if (searchValue.Type.Type == AthleteSearchTypeEnum.BirthMonth && searchValue.IsIntValue && (athlete.DateOfBirth?.Month ?? 0) != searchValue.IntValue) { return false; }
        break;
      }

      return true;
    }

    public override object GroupNameFromItem(object item, int level, CultureInfo culture)
    {
      if (AthleteSelectService == null) { return null; }

      if (!(item is Athlete athlete)) { return null; }

      var searchType = AthleteSelectService.SearchType;
      if (searchType == null) { return null; }

      switch (searchType.Type)
      {
      case AthleteSearchTypeEnum.Attribute:
        {
          AttributeValue attributeValue = athlete.Attributes.GetFirstAttributeValue(searchType.AttributeType);
          // Athletes lacking the attribute all share one label, built by formatting the
          // EmptyString resource (or the key itself when no resource exists) with the search
          // type's text.
          if (attributeValue == null) { return string.Format(StringUtils.GetResourceString(AthleteSearchValue.EmptyString, AthleteSearchValue.EmptyString), searchType.ToString()); }
          return attributeValue.Name;
        }
      case AthleteSearchTypeEnum.Gender: return athlete.Gender.ToValueString();
      case AthleteSearchTypeEnum.BirthYear: return athlete.DateOfBirth?.Year.ToString() ?? "";
      case AthleteSearchTypeEnum.BirthMonth:
        {
          // The resource key is MonthPreString followed by the month number, e.g. a March birth
          // date gives MonthPreString + "3"; a missing date uses the None key.
          string resourceKey = (athlete.DateOfBirth != null) ? AthleteSearchValue.MonthPreString + athlete.DateOfBirth.Value.Month.ToString() : "AthleteSearchTypeEnum_None";
          return StringUtils.GetResourceString(resourceKey, resourceKey);
        }
      }

      return null;
    }

    public int Compare(object x, object y)
    {
      // Anything that is not an athlete compares as equal.
      if (!(x is Athlete athlete1) || !(y is Athlete athlete2)) { return 0; }

      int dt = 0;

      var searchType = AthleteSelectService.SearchType;
      if (searchType == null) { return 0; }

      switch (searchType.Type)
      {
      case AthleteSearchTypeEnum.Attribute:
        {
          AttributeValue attributeValue1 = athlete1.Attributes.GetFirstAttributeValue(searchType.AttributeType);
          AttributeValue attributeValue2 = athlete2.Attributes.GetFirstAttributeValue(searchType.AttributeType);
          // Athletes lacking the attribute sort after those that have it; when both lack it, dt
          // stays 0 and the name decides.
          if (attributeValue1 == null)
          { if (attributeValue2 != null) { return 1; } }
          else
          {
            if (attributeValue2 == null) { return -1; }
            dt = string.Compare(attributeValue1.Name, attributeValue2.Name);
          }
          break;
        }
      case AthleteSearchTypeEnum.Gender:
        // Equal genders fall through with dt still 0, so the name decides.
        if (athlete1.Gender != athlete2.Gender) { return (athlete1.Gender < athlete2.Gender) ? -1 : 1; }
        break;
      // The full date is compared, so within one birth year earlier dates sort first; a missing
      // date is replaced by DateTimeExtensions.MinValue.
      case AthleteSearchTypeEnum.BirthYear: dt = DateTime.Compare(athlete1.DateOfBirth ?? DateTimeExtensions.MinValue, athlete2.DateOfBirth ?? DateTimeExtensions.MinValue); break;
      case AthleteSearchTypeEnum.BirthMonth:
        {
          int y1 = athlete1.DateOfBirth?.Month ?? 0;
          int y2 = athlete2.DateOfBirth?.Month ?? 0;
          // A missing month counts as 0, so it sorts ahead of January, which is 1.
          if (y1 != y2) { return (y1 < y2) ? -1 : 1; }
          break;
        }
      }

      // Any tie on the grouping key is broken by the athlete names.
      return (dt != 0) ? dt : string.Compare(athlete1.Name, athlete2.Name);
    }
  }
}
