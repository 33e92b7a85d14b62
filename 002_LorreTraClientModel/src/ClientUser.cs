/*
 * Holds a user's Id and name, with validity checks that are left out of data-contract
 * serialization.
 */
using ELTENOR.Library;
using System;
using System.Runtime.Serialization;

namespace LorreTra.ClientModel
{
    public class ClientUser : IDeepCopyable<ClientUser>
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        [IgnoreDataMember]
        public bool IsValid => IsValidId && !string.IsNullOrWhiteSpace(Name);
        [IgnoreDataMember]
        public bool IsValidId => Id != Guid.Empty;

        public ClientUser() { }

        public ClientUser(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            // Users with an empty Id or a blank name get an "Invalid " prefix.
            return $"{(IsValid ? "" : "Invalid ")}User '{Name}' ({Id})";
        }

        public ClientUser DeepCopy()
        {
            // Both fields are copied; a string needs no cloning.
            return new ClientUser(Id, Name);
        }
    }
}
