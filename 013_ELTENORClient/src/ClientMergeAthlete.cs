/*
 * Keeps a local Athlete in step with its remotely updated copy, handling one property for each
 * PropertyChanged event raised by Remote. Properties are compared in different ways: plain values
 * with ==, Photo through EntityLink.IsEqualIds, Attributes through _attributeComparer, and Info by
 * object reference. Property names with no matching case fall through the switch and change
 * nothing.
 */
using System.ComponentModel;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client {
	/// <summary>
	/// Local merging for remote athlete entity data.
	/// </summary>
	public class ClientMergeAthlete : ClientMerge<Athlete> {
		/// <inheritdoc/>
		public ClientMergeAthlete(IClientRegister service, bool isFavourRemote = true) : base(service, isFavourRemote) { }

		// Compare Attribute instances
		private static bool _attributeComparer(Attribute x, Attribute y) => x.ValueId == y.ValueId;

		///<inheritdoc/>
		protected override void Remote_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Each case follows one rule. Skip when Remote matches the last seen value; otherwise
			// update Local if remote wins, or if Local still matches the old Compare. Then record
			// the value in Compare.
			switch (e.PropertyName) {
			case nameof(Athlete.Id): // Common Cached Properties
				if (Remote.Id == Compare.Id) break;
				// Example with IsFavourRemote false: if Compare, Local and Remote hold a, a and b,
				// Local becomes b. If Local had been edited to c, it keeps c, but Compare still
				// becomes b, so the same remote value is not offered again.
				if (IsFavourRemote || Local.Id == Compare.Id) Local.Id = Remote.Id;
				Compare.Id = Remote.Id;
				break;
			case nameof(Athlete.GivenName): // Common Cached Properties
				if (Remote.GivenName == Compare.GivenName) break;
				if (IsFavourRemote || Local.GivenName == Compare.GivenName) Local.GivenName = Remote.GivenName;
				Compare.GivenName = Remote.GivenName;
				break;
			case nameof(Athlete.FamilyName): // Common Cached Properties
				if (Remote.FamilyName == Compare.FamilyName) break;
				if (IsFavourRemote || Local.FamilyName == Compare.FamilyName) Local.FamilyName = Remote.FamilyName;
				Compare.FamilyName = Remote.FamilyName;
				break;
			case nameof(Athlete.DateOfBirth): // Common Cached Properties
				if (Remote.DateOfBirth == Compare.DateOfBirth) break;
				if (IsFavourRemote || Local.DateOfBirth == Compare.DateOfBirth) Local.DateOfBirth = Remote.DateOfBirth;
				Compare.DateOfBirth = Remote.DateOfBirth;
				break;
			case nameof(Athlete.Gender): // Common Cached Properties
				if (Remote.Gender == Compare.Gender) break;
				if (IsFavourRemote || Local.Gender == Compare.Gender) Local.Gender = Remote.Gender;
				Compare.Gender = Remote.Gender;
				break;
			case nameof(Athlete.HeightInCM): // Common Cached Properties
				if (Remote.HeightInCM == Compare.HeightInCM) break;
				if (IsFavourRemote || Local.HeightInCM == Compare.HeightInCM) Local.HeightInCM = Remote.HeightInCM;
				Compare.HeightInCM = Remote.HeightInCM;
				break;
			case nameof(Athlete.ExtId): // Property
				if (Remote.ExtId == Compare.ExtId) break;
				if (IsFavourRemote || Local.ExtId == Compare.ExtId) Local.ExtId = Remote.ExtId;
				Compare.ExtId = Remote.ExtId;
				break;
			case nameof(Athlete.Notes): // Property
				if (Remote.Notes == Compare.Notes) break;
				if (IsFavourRemote || Local.Notes == Compare.Notes) Local.Notes = Remote.Notes;
				Compare.Notes = Remote.Notes;
				break;
			case nameof(Athlete.PhotoAndVideoRecordingAllowed): // Property
				if (Remote.PhotoAndVideoRecordingAllowed == Compare.PhotoAndVideoRecordingAllowed) break;
				if (IsFavourRemote || Local.PhotoAndVideoRecordingAllowed == Compare.PhotoAndVideoRecordingAllowed) Local.PhotoAndVideoRecordingAllowed = Remote.PhotoAndVideoRecordingAllowed;
				Compare.PhotoAndVideoRecordingAllowed = Remote.PhotoAndVideoRecordingAllowed;
				break;
			case nameof(Athlete.Photo): // Relation
				// Links are compared with EntityLink.IsEqualIds rather than by reference or ==.
				if (EntityLink.IsEqualIds(Remote.Photo, Compare.Photo)) break;
				if (IsFavourRemote || EntityLink.IsEqualIds(Local.Photo, Compare.Photo)) Local.Photo = Remote.Photo;
				Compare.Photo = Remote.Photo;
				break;
			case nameof(Athlete.Attributes): // Relations
				// The lists are compared through ContentEquals with _attributeComparer, which
				// looks only at ValueId, so an attribute that differs only in other fields does
				// not trigger a merge.
				if (Remote.Attributes.ContentEquals(Compare.Attributes, _attributeComparer)) break;
				// Local and Compare each get their own deep copies of the remote attributes, so
				// later edits to one list's objects do not alter the others. Null entries stay
				// null.
				if (IsFavourRemote || Local.Attributes.ContentEquals(Compare.Attributes, _attributeComparer)) Local.SetAttributes(Remote.Attributes.Select(a => a?.DeepCopy()));
				Compare.SetAttributes(Remote.Attributes.Select(a => a?.DeepCopy()));
				break;
			case nameof(Athlete.Info): // Properties
				// Info merges only when Remote gets a different Info object, and Local then shares
				// that same object with Remote and Compare.
				if (!ReferenceEquals(Remote.Info, Compare.Info)) {
					if (IsFavourRemote || ReferenceEquals(Local.Info, Compare.Info))
						Local.Info = Remote.Info;
					Compare.Info = Remote.Info;
				}
				break;
			}
		}
	}
}
