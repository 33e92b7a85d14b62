/*
 * Athlete picking state. It holds a search type with its value choices, free-text search, the
 * resulting athlete list, the selected athlete with its scroll index, and clearing of the
 * selection.
 */
using JumpDemoPlus.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
	public interface IAthleteSelectService : INotifyPropertyChanged, IDisposable
	{
		bool AthleteSelectTrial { get; set; }

		List<AthleteSearchType> SearchTypes { get; }
		AthleteSearchType SearchType { get; set; }

		List<AthleteSearchValue> SearchValues { get; }
		AthleteSearchValue SearchValue { get; set; }

		List<ELTENOR.Model.Athlete> Athletes { get; }

		String Search { get; set; }

		ELTENOR.Model.Athlete SelectedAthlete { get; set; }

		int ScrolledAthleteIndex { get; set; }

		bool IsClearable { get; }

		void ClearSelection();
	}
}
