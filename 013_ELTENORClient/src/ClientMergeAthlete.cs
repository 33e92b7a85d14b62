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
			// record it in Compare. Then update Local if remote wins, or if Local still matches
			// the new Compare.
			switch (e.PropertyName) {
			case nameof(Athlete.Id): // Common Cached Properties
				if (Remote.Id == Compare.Id) break;
				Compare.Id = Remote.Id;
				// With IsFavourRemote false a local edit is kept, for example Local "Ann", old
				// Compare "Anne", Remote "Anna" leaves Local as "Ann".
				if (!(IsFavourRemote || Local.Id == Compare.Id)) break;
				Local.Id = Remote.Id;
				break;
			case nameof(Athlete.GivenName): // Common Cached Properties
				if (Remote.GivenName == Compare.GivenName) break;
				Compare.GivenName = Remote.GivenName;
				if (!(IsFavourRemote || Local.GivenName == Compare.GivenName)) break;
				Local.GivenName = Remote.GivenName;
				break;
			case nameof(Athlete.FamilyName): // Common Cached Properties
				if (Remote.FamilyName == Compare.FamilyName) break;
				Compare.FamilyName = Remote.FamilyName;
				if (!(IsFavourRemote || Local.FamilyName == Compare.FamilyName)) break;
				Local.FamilyName = Remote.FamilyName;
				break;
			case nameof(Athlete.DateOfBirth): // Common Cached Properties
				if (Remote.DateOfBirth == Compare.DateOfBirth) break;
				Compare.DateOfBirth = Remote.DateOfBirth;
				if (!(IsFavourRemote || Local.DateOfBirth == Compare.DateOfBirth)) break;
				Local.DateOfBirth = Remote.DateOfBirth;
				break;
			case nameof(Athlete.Gender): // Common Cached Properties
				if (Remote.Gender == Compare.Gender) break;
				Compare.Gender = Remote.Gender;
				if (!(IsFavourRemote || Local.Gender == Compare.Gender)) break;
				Local.Gender = Remote.Gender;
				break;
			case nameof(Athlete.HeightInCM): // Common Cached Properties
				if (Remote.HeightInCM == Compare.HeightInCM) break;
				Compare.HeightInCM = Remote.HeightInCM;
				if (!(IsFavourRemote || Local.HeightInCM == Compare.HeightInCM)) break;
				Local.HeightInCM = Remote.HeightInCM;
				break;
			case nameof(Athlete.ExtId): // Property
				if (Remote.ExtId == Compare.ExtId) break;
				Compare.ExtId = Remote.ExtId;
				if (!(IsFavourRemote || Local.ExtId == Compare.ExtId)) break;
				Local.ExtId = Remote.ExtId;
				break;
			case nameof(Athlete.Notes): // Property
				if (Remote.Notes == Compare.Notes) break;
				Compare.Notes = Remote.Notes;
				if (!(IsFavourRemote || Local.Notes == Compare.Notes)) break;
				Local.Notes = Remote.Notes;
				break;
			case nameof(Athlete.PhotoAndVideoRecordingAllowed): // Property
				if (Remote.PhotoAndVideoRecordingAllowed == Compare.PhotoAndVideoRecordingAllowed) break;
				Compare.PhotoAndVideoRecordingAllowed = Remote.PhotoAndVideoRecordingAllowed;
				if (!(IsFavourRemote || Local.PhotoAndVideoRecordingAllowed == Compare.PhotoAndVideoRecordingAllowed)) break;
				Local.PhotoAndVideoRecordingAllowed = Remote.PhotoAndVideoRecordingAllowed;
				break;
			case nameof(Athlete.Photo): // Relation
				// Related entities are compared by ids, not by reference.
				if (EntityLink.IsEqualIds(Remote.Photo, Compare.Photo)) break;
				Compare.Photo = Remote.Photo;
				if (!(IsFavourRemote || EntityLink.IsEqualIds(Local.Photo, Compare.Photo))) break;
				Local.Photo = Remote.Photo;
				break;
			case nameof(Athlete.Attributes): // Relations
				// Attribute lists are compared by ValueId only.
				if (Remote.Attributes.ContentEquals(Compare.Attributes, _attributeComparer)) break;
				// Deep copies are stored so that Compare and Local never share attribute instances
				// with Remote.
				Compare.SetAttributes(Remote.Attributes.Select(a => a?.DeepCopy()));
				if (!(IsFavourRemote || Local.Attributes.ContentEquals(Compare.Attributes, _attributeComparer))) break;
				Local.SetAttributes(Remote.Attributes.Select(a => a?.DeepCopy()));
				break;
			case nameof(Athlete.Info): // Properties
				// Info is compared by reference, so a new instance with equal contents still
				// counts as a change.
				if (!ReferenceEquals(Remote.Info, Compare.Info)) {
					Compare.Info = Remote.Info;
					if (IsFavourRemote || ReferenceEquals(Local.Info, Compare.Info))
						Local.Info = Remote.Info;
				}
				break;
			}
		}
	}
}
