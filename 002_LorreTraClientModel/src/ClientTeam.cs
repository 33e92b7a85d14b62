/*
 * A team identified by its id together with its region code. Equality and hashing use those two
 * fields, while sorting uses the name. DeepCopy returns a new instance with the same three values.
 */
using System;
using System.Runtime.Serialization;

using ELTENOR.Library;

namespace LorreTra.ClientModel
{
    public class ClientTeam : IDeepCopyable<ClientTeam>, IComparable<ClientTeam>
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string RegionCode { get; set; }

        [IgnoreDataMember]
        public bool IsValid { get => (IsValidId && !String.IsNullOrWhiteSpace(Name)
            && !String.IsNullOrWhiteSpace(RegionCode)); }
        [IgnoreDataMember]
        public bool IsValidId { get => (Id != Guid.Empty); }
        [IgnoreDataMember]
        public bool IsValidIdAndName { get => (IsValidId && !String.IsNullOrWhiteSpace(Name)); }

        public ClientTeam()
        { }
        public ClientTeam(Guid id, string name, string regionCode) 
        { 
            Id = id;
            Name = name;
            // Only this constructor upper-cases the region. The setter and DeepCopy keep it as
            // given, and equality compares it case-sensitively, so "eu" and "EU" teams are not
            // equal.
            RegionCode = regionCode?.ToUpperInvariant();
        }

        public int CompareTo(ClientTeam other)
        {
            // A null team sorts before any team.
            if (other == null)
                return 1;
            return String.Compare(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ClientTeam other)) return false; 
            else if (other == this) return true;

            // The name is not part of equality, so renaming a team keeps it equal to its old copy.
            return ((Id == other.Id)  && (RegionCode == other.RegionCode));
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ (RegionCode?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return $"{(IsValid ? "" : "Invalid ")}Team '{Name}' ({Id})";
        }

        public ClientTeam DeepCopy()
        {
            return new ClientTeam { Id = Id, Name = Name, RegionCode = RegionCode };
        }
    }
}
