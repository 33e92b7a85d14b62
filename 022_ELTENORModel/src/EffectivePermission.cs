/*
 * Permission grants that apply either globally or to a single attribute value, combined into one
 * effective set. An EffectivePermission with a non-empty attribute-value id has attribute scope;
 * otherwise it is global. EffectivePermissions applies a stream of entries through Update. Each
 * entry replaces the earlier entry of the same scope (global, or the same attribute id), and a
 * None entry only removes it. Three views are kept in step: the ordered list, the dictionary by
 * attribute id, and GlobalPermission. The Check methods answer queries, and a global grant is
 * consulted before any attribute grant.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model {
    public class EffectivePermission {

        public Permission Permission { get; }

        public bool IsNone => Permission == Permission.None;

        public bool IsRequiresGlobalScope => PermissionScope.RequiresGlobalScope(Permission);

        public bool IsSupportsAttributeScope => PermissionScope.SupportsAttributeScope(Permission);

        public Guid? AttributeValueId { get; }

        /// <summary>
        /// A null id and Guid.Empty both count as global scope.
        /// </summary>
        public bool IsAttributeScope => AttributeValueId is Guid guid && guid != Guid.Empty;

        public bool IsGlobalScope => !IsAttributeScope;

        public DateTime LastModified { get; }

        public EffectivePermission(Permission permission, Guid? attributeValueId, DateTime lastModified) {
            Permission = permission;
            AttributeValueId = attributeValueId;
            LastModified = lastModified;
        }

        /// <summary>
        /// The modification time is appended only when IsRecent holds for LastModified.
        /// </summary>
        public override string ToString() => (IsAttributeScope ? $"Attribute {AttributeValueId.Value} - " : "Global - ")
            + Permission.Name()
            + (LastModified.IsRecent() ? $" - {LastModified.ToCompactString()}" : "");

        public override bool Equals(object obj) {
            EffectivePermission p = obj as EffectivePermission;
            if (p is null) {
                return false;
            }
            if (ReferenceEquals(p, this)) {
                return true;
            }
            // LastModified is left out of equality, so two entries that differ only in time
            // compare equal. GetHashCode leaves it out as well.
            return Equals(p.Permission, Permission) && Equals(p.AttributeValueId, AttributeValueId);
        }

        /// <summary>
        /// A null attribute id contributes 0 to the XOR.
        /// </summary>
        public override int GetHashCode() => Permission.GetHashCode() ^ (AttributeValueId?.GetHashCode() ?? 0);
    }//end of class

    public class EffectivePermissions : IDeepCopyable<EffectivePermissions> {

        //--Fields--

        private Dictionary<Guid, EffectivePermission> _AttributePermissions = new Dictionary<Guid, EffectivePermission>();
        /// <summary>
        /// Holds the global entry at index 0 when there is one, then the attribute entries in the
        /// order they were applied. It contains exactly GlobalPermission plus the dictionary
        /// values.
        /// </summary>
        private List<EffectivePermission> _Permissions = new List<EffectivePermission>();


        //--Constructors--

        public EffectivePermissions() { }


        //--Properties--

        public EffectivePermission GlobalPermission { get; private set; }

        public IReadOnlyDictionary<Guid, EffectivePermission> AttributePermissions => _AttributePermissions;

        public IReadOnlyList<EffectivePermission> Permissions => _Permissions;

        /// <summary>
        /// True once at least one entry other than None is held.
        /// </summary>
        public bool IsValid => _Permissions.Count > 0;


        public bool IsGlobal => GlobalPermission != null;

        public bool IsAttribute => _AttributePermissions.Count > 0;


        //--Methods--

        public void Update(IEnumerable<EffectivePermission> permissions) {
            if (permissions == null) {
                return;
            }

            foreach (EffectivePermission permission in permissions) {
                if (permission == null) {
                    continue;
                }

                // IsGlobalScope is the negation of IsAttributeScope, so each entry takes exactly
                // one of the two branches.
                if (permission.IsGlobalScope) {
                    // ToList takes a snapshot first. Removing items from _Permissions while Where
                    // is still enumerating it would throw InvalidOperationException.
                    _Permissions.Where(p => p.IsGlobalScope).ToList().ForEach(p => { _Permissions.Remove(p); });
                    GlobalPermission = null;
                    // A global None entry clears the global grant and adds nothing back.
                    if (permission.IsNone) {
                        continue;
                    }
                    GlobalPermission = permission;
                    // Inserting at 0 keeps the global entry first, which DeepCopy depends on to
                    // reproduce the same order.
                    _Permissions.Insert(0, permission);
                }

                if (permission.IsAttributeScope) {
                    // The snapshot is needed for the same reason as the global branch: removing
                    // from _Permissions while enumerating it would throw.
                    _Permissions.Where(p => p.IsAttributeScope && p.AttributeValueId == permission.AttributeValueId).ToList().ForEach(p => { _Permissions.Remove(p); });
                    // The cast cannot fail here, because IsAttributeScope requires a non-null id.
                    _AttributePermissions.Remove((Guid)permission.AttributeValueId);
                    if (!permission.IsNone) {
                        _AttributePermissions[(Guid)permission.AttributeValueId] = permission;
                        _Permissions.Add(permission);
                    }
                }
            }
        }

        public static EffectivePermissions BuildPermissions(
            EffectivePermissions current,
            bool isAbsolute,
            IEnumerable<EffectivePermission> updates
        ) {
            // An absolute update discards current. Otherwise the updates go onto a deep copy, so
            // current itself is never changed; a null current starts from an empty set.
            EffectivePermissions new_ = isAbsolute ? new EffectivePermissions() : current?.DeepCopy() ?? new EffectivePermissions();
            new_.Update(updates);
            return new_;
        }


        public void ResetPermissions() {
            _Permissions.Clear();
            _AttributePermissions.Clear();
            GlobalPermission = null;
        }

        /// <summary>
        /// Replays the list through Update, which re-inserts the global entry first and appends
        /// attribute entries in their old order. The entries themselves are shared, not cloned, and
        /// all their properties are get-only.
        /// </summary>
        public EffectivePermissions DeepCopy() {
            EffectivePermissions dst = new EffectivePermissions();
            dst.Update(_Permissions);
            return dst;
        }

        public override string ToString() => GetInfo(PermissionInfoFlag.All);

        public override bool Equals(object obj) {
            EffectivePermissions eps = obj as EffectivePermissions;
            if (eps is null) {
                return false;
            }
            if (ReferenceEquals(eps, this)) {
                return true;
            }
            return _Permissions.ContentEquals(eps._Permissions);
        }

        public override int GetHashCode() => _Permissions.ContentHash();


        /// <summary>
        /// Builds text parts from the flags and joins them with the separator. For example,
        /// Count|Type with a single global grant gives "1 Permission" and then "Global", joined as
        /// "1 Permission - Global".
        /// </summary>
        public string GetInfo(PermissionInfoFlag flags,
            Func<Guid, string> getAttributeValueName = null,
            string separator = " - "
        ) {
            List<string> items = new List<string>();

            bool showValid = flags.HasFlag(PermissionInfoFlag.Valid);
            bool showGlobal = flags.HasFlag(PermissionInfoFlag.Global);
            bool showAttribute = flags.HasFlag(PermissionInfoFlag.Attribute);



            if (flags.HasFlag(PermissionInfoFlag.Count)) {
                int count = _Permissions.Count;
                // When Valid is also requested and nothing is held, "Invalid permissions" replaces
                // the count.
                items.Add(showValid && !IsValid
                    ? "Invalid permissions"
                    : $"{count} Permission{(count == 1 ? "" : "s")}"
                );
            }
            else if (showValid) {
                items.Add(IsValid ? "Valid permissions" : "Invalid permissions");
            }

            if (flags.HasFlag(PermissionInfoFlag.Type)) {
                // True when no earlier part was added. In that case the type text gets the "
                // permissions" suffix, and "Invalid permissions" is shown even with no grants.
                bool addedPermissions = items.Count == 0;
                if ((IsGlobal || IsAttribute) || addedPermissions) {
                    items.Add(
                        (IsGlobal ? IsAttribute ? "Global and Attribute" : "Global" : IsAttribute ? "Attribute" : "Invalid")
                        + (addedPermissions ? " permissions" : "")
                    );
                }
            }

            if (showGlobal && IsGlobal) {
                // The "Global => " prefix is added only when attribute lines will follow, so the
                // two kinds can be told apart.
                items.Add(showAttribute && IsAttribute
                    ? $"Global => {GlobalPermission.Permission.Name()}"
                    : $"{GlobalPermission.Permission.Name()}"
                );
            }

            if (showAttribute && IsAttribute) {
                foreach (KeyValuePair<Guid, EffectivePermission> kvp in _AttributePermissions) {
                    // Uses the caller's name lookup when one is given; otherwise it prints the raw
                    // Guid.
                    items.Add((showGlobal && IsGlobal ? "Attribute " : "")
                        + (getAttributeValueName == null ? kvp.Key.ToString() : $"'{getAttributeValueName(kvp.Key)}'")
                        + $" => {kvp.Value.Permission.Name()}"
                    );
                }
            }



            if (items.Count > 0) {
                return string.Join(separator, items);
            }
            // This fallback applies when no flag produced any part.
            return IsValid ? "Valid permissions" : "Invalid permissions";
        }


        public bool CheckGlobal(Permission permission) {
            // Asking for None never succeeds.
            if (permission == Permission.None) {
                return false;
            }
            if (GlobalPermission == null) {
                return false;
            }
            return GlobalPermission.Permission.CheckPermission(permission);
        }

        /// <summary>
        /// True if the permission is granted anywhere: globally, or for at least one attribute
        /// value, whichever value that is.
        /// </summary>
        public bool CheckPossible(Permission permission) {
            if (permission == Permission.None) {
                return false;
            }
            if (CheckGlobal(permission)) {
                return true;
            }
            return _AttributePermissions.Values.Any((attributePermission) => attributePermission.Permission.CheckPermission(permission));
        }

        /// <summary>
        /// A global grant is enough on its own. Otherwise at least one of the given ids must have
        /// an attribute entry granting the permission. A null or empty id list gives false.
        /// </summary>
        public bool CheckAttributes(IEnumerable<Guid> attributeValueIds, Permission permission) {
            if (permission == Permission.None) {
                return false;
            }
            if (CheckGlobal(permission)) {
                return true;
            }
            if (attributeValueIds is null) {
                return false;
            }
            return attributeValueIds.Any((id) => {
                // An id with no attribute entry counts as not granted.
                EffectivePermission attributePermission = _AttributePermissions.FindValue(id);
                return attributePermission != null && attributePermission.Permission.CheckPermission(permission);
            });
        }
    }//end of class

    public class EffectivePermissionsEventArgs : EventArgs {

        //--Properties--

        public EffectivePermissions EffectivePermissions { get; }



        //--Constructors--

        public EffectivePermissionsEventArgs(EffectivePermissions effectivePermissions) {
            EffectivePermissions = effectivePermissions;
        }
    }//end of class
}
