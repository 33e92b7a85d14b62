using System;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.Data
{
	/// <summary>
	/// Contains banks of database entities which can optionally be filtered.
	/// This subset acts as a transparent data layer for the jump load, analysis, results export and
	/// database administration tasks.
	/// </summary>
	public partial class Database
	: IDisposable
	{
	}
}
