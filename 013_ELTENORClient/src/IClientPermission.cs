/*
 * Permission checks for the client. It holds the current effective permissions with an update
 * event, plus validity and count info. Check methods work by permission, attribute values, athlete
 * or entity, and ready-made flags cover common actions.
 */
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ELTENOR.Client
{
    public interface IClientPermission : INotifyPropertyChanged
    {
        EffectivePermissions EffectivePermissions { get; }

        event EventHandler<EffectivePermissionsEventArgs> PermissionsUpdated;

        bool IsPermissionValid { get; }

        int PermissionCount { get; }

        string PermissionInfo { get; }

        /// <summary>
        /// These two read permissions are the only settable properties in this interface.
        /// </summary>
        Permission ReadAthletePermission { get; set; }

        Permission ReadTestPermission { get; set; }

        bool CheckGlobalPermission(Permission permission);

        bool CheckPossiblePermission(Permission permission);

        /// <summary>
        /// Checks a Permission against a set of attribute value ids rather than a single entity.
        /// </summary>
        bool CheckAttributesPermission(IEnumerable<Guid> attributeValueIds, Permission permission);

        bool CheckAthletePermission(Athlete athlete, Permission permission);

        bool IsImportPermission { get; }
        bool IsReadUserPermission { get; }
        bool IsManageUserPermission { get; }

        bool IsCreateAttributePermission { get; }
        bool IsUpdateAttributePermission { get; }
        bool IsDeleteAttributePermission { get; }

        /// <summary>
        /// Flags carrying the Possible suffix share that name with CheckPossiblePermission; the
        /// import, user, attribute and monitor flags have no such suffix.
        /// </summary>
        bool IsReadAthletePossiblePermission { get; }
        bool IsCreateAthletePossiblePermission { get; }
        bool IsUpdateAthletePossiblePermission { get; }
        bool IsDeleteAthletePossiblePermission { get; }
        bool IsImportAthletePossiblePermission { get; }

        bool IsReadTestPossiblePermission { get; }
        bool IsCreateTestPossiblePermission { get; }
        bool IsUpdateTestPossiblePermission { get; }
        bool IsDeleteTestPossiblePermission { get; }
        bool IsMonitorSystemPermission { get; }

        /// <summary>
        /// One read, create, update or delete check per IEntity, each returning a plain bool.
        /// </summary>
        bool CheckEntityReadPermission(IEntity entity);
        bool CheckEntityCreatePermission(IEntity entity);
        bool CheckEntityUpdatePermission(IEntity entity);
        bool CheckEntityDeletePermission(IEntity entity);

    }

}
