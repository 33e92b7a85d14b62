/*
 * Lists, adds, renames and deletes injury names. The InjuryNames getter copies each stored row
 * into a new ObservableCollection of model Injury objects. Add, update and delete each run inside
 * ProtectDB and ProtectTransaction and finish with SubmitChanges on the open transaction. Delete
 * also removes the athlete-injury links that refer to the name.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database
    {
        public ObservableCollection<Injury> InjuryNames
        {
            get
            {
                var results = new ObservableCollection<Injury>();
                foreach (var injury in DB.InjuryNames)
                {
                    // Each call builds a new collection, so editing it does not change stored
                    // rows; renames have to go through UpdateInjury.
                    results.Add(new Injury {Id = injury.Id,Name = injury.Name });
                }
                return results;
            }
        }

        public void AddInjuryName(string injuryName)
        {
            using (ProtectDB())
            using (var p = ProtectTransaction())
            {
                // Each insert gets a fresh Guid, so adding the same name twice creates two
                // separate rows.
                var inj = new InjuryName() {Id = Guid.NewGuid(),Name = injuryName};
                DB.InjuryNames.InsertOnSubmit(inj);
                SubmitChanges(EntityType.Injury, p);
            }
        }

        public void UpdateInjury(Injury value)
        {
            using (ProtectDB())
            using (var p = ProtectTransaction())
            {
                var injury = DB.InjuryNames.Where( n=>n.Id == value.Id).FirstOrDefault();
                injury.Name = value.Name;
                SubmitChanges(EntityTypeFlag.Injury, p);
            }
        }

        public void DeleteInjury(Injury injuryName)
        {
            using (ProtectDB())
            using (var p = ProtectTransaction())
            {
                // need to remove injury names from athlete.
                DB.AthleteInjuries.DeleteAllOnSubmit(DB.AthleteInjuries.Where(ai=>ai.InjuryNameId==injuryName.Id));
                DB.InjuryNames.DeleteOnSubmit(DB.InjuryNames.Where(i => i.Id == injuryName.Id).FirstOrDefault());
                SubmitChanges(EntityTypeFlag.Injury, p);
            }
        }
    }
}
