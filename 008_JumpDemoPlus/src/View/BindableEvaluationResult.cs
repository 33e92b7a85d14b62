/*
 * Wraps an EvaluationResult so bindings can read its name, description and value-with-unit text.
 * Replacing the wrapped result raises a change notification only for each of those three texts
 * whose value differs.
 */
using System;
using ELTENOR.Library;
using ELTENOR.Model;

namespace JumpDemoPlus.View
{
	public class BindableEvaluationResult : BindableBase
	{
		private EvaluationResult _EvaluationResult;
		public EvaluationResult EvaluationResult
		{
			get { return _EvaluationResult; }
			set 
			{
				if (ReferenceEquals(value, _EvaluationResult)) return;
				// These texts are read before the swap so each can be compared afterwards. The
				// field is never null here, because both the constructor and this setter throw on
				// null.
				var resultName = ResultName;
				var resultDescription = ResultDescription;
				var resultValueWithUnitString = ResultValueWithUnitString;
				_EvaluationResult = value ?? throw new ArgumentNullException("value");
				if (resultName != ResultName) OnPropertyChanged("ResultName");
				if (resultDescription != ResultDescription) OnPropertyChanged("ResultDescription");
				if (resultValueWithUnitString != ResultValueWithUnitString) OnPropertyChanged("ResultValueWithUnitString");
			}
		}

		public string ResultName => _EvaluationResult.ResultName;

		public string ResultDescription => _EvaluationResult.ResultDescription;

		public string ResultValueWithUnitString => _EvaluationResult.ResultValueWithUnitString;
		
		#region Constructor

		public BindableEvaluationResult(EvaluationResult result)
		{
			_EvaluationResult = result ?? throw new ArgumentNullException("result");
		}

		#endregion
	}
}
