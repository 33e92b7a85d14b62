using System.Collections.Generic;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// Defines the scopes that a specific <see cref="Permission"/> applies to.
    /// </summary>
    public static class PermissionScope
    {
        /// <summary>
        /// Determines whether the specified permissions indicate access outside of the provider, rather than only within in it.
        /// </summary>
        /// <param name="permissions">
        /// One or more <see cref="Permission"/> flags to check.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if <paramref name="permissions"/> indicates global scope; otherwise, returns <c>false</c>.
        /// </returns>
        public static bool RequiresGlobalScope( Permission permissions )
        {
            // Holding just one of these flags is enough to require global scope; the other flags
            // in the value make no difference.
            return ( permissions.CheckAnyPermission( Permission.ReadUser | Permission.ManageUser | Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute | Permission.MonitorSystem ) );
        }

        /// <summary>
        /// Determines whether the specified permissions can be specific to attribute scope.
        /// </summary>
        /// <param name="permissions">
        /// One or more <see cref="Permission"/> flags to check.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if <paramref name="permissions"/> allows global or attribute scope; otherwise, returns <c>false</c> to defer attribute scope.
        /// </returns>
        public static bool SupportsAttributeScope( Permission permissions )
        {
            // Holding any one athlete or test flag is enough; attribute, user and monitor flags
            // alone return false.
            return ( permissions.CheckAnyPermission( Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete | Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ) );
        }
    }

    /// <summary>
    /// Provides extended behaviors for <see cref="Permission"/> instances.
    /// </summary>
    public static class PermissionExtensions
    {
        /// <summary>
        /// Determines whether the permission represented by this instance implies the specified permission(s), requiring all <see cref="Permission"/> flags to be set in <paramref name="check"/>.
        /// </summary>
        /// <param name="self">
        /// One or more <see cref="Permission"/> flags to check against.
        /// </param>
        /// <param name="check">
        /// One or more <see cref="Permission"/> flags to check; no flags always returns <c>true</c>.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if <paramref name="self"/> is or implies <paramref name="check"/>; otherwise, returns <c>false</c>.
        /// </returns>
        public static bool CheckPermission( this Permission self, Permission check )
        {
            // Every flag in check must be present. An empty check always returns true, because
            // self & 0 equals 0.
            return ( ( self & check ) == check );
        }

        /// <summary>
        /// Determines whether the permission represented by this instance implies the specified permission(s), requiring at least one <see cref="Permission"/> flag to be set in <paramref name="check"/>.
        /// </summary>
        /// <param name="self">
        /// One or more <see cref="Permission"/> flags to check against.
        /// </param>
        /// <param name="check">
        /// One or more <see cref="Permission"/> flags to check; no flags always returns <c>false</c>.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if <paramref name="self"/> holds any flag in <paramref name="check"/>; otherwise, returns <c>false</c>.
        /// </returns>
        public static bool CheckAnyPermission( this Permission self, Permission check )
        {
            // At least one flag of check must be present. An empty check always returns false.
            return ( ( self & check ) != 0 );
        }

        /// <summary>
        /// Gets a list of descriptions representing the <see cref="Permission"/> flags that are set in the <see cref="Permission"/>.
        /// </summary>
        /// <param name="self">
        /// The <see cref="Permission"/> to describe.
        /// </param>
        /// <param name="show">
        /// The flags to describe; flags of <paramref name="self"/> outside of this mask are ignored. The default value covers the attribute, athlete and test permissions.
        /// </param>
        /// <param name="outerSeparator">
        /// The separator placed between descriptions; the default value is ", ".
        /// </param>
        /// <param name="innerSeparator">
        /// The separator placed between the actions of one permission group; the default value is "|".
        /// </param>
        /// <returns>
        /// The joined descriptions, or "None" if no flag is described.
        /// </returns>
        /// <remarks>
        /// Flags are "set" in the <paramref name="self"/> if they are in the bitmask.
        /// </remarks>
        public static string Name( this Permission self, Permission show = ( Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute | Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete | Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ), string outerSeparator = ", ", string innerSeparator = "|" )
        {
            // Flags outside show are dropped before anything is described. The default mask leaves
            // out ReadUser, ManageUser and MonitorSystem, so the user and monitor lines appear
            // only when the caller widens show.
            var permission = ( self & show );
            var descriptions = new List<string>();

            // This group is listed first, so user access always leads the joined text when it is
            // shown.
            if ( ( ( permission & ( Permission.ReadUser | Permission.ManageUser ) ) != 0 ) )
            {
                var group = new List<string>();

                // Actions are added in a fixed order, so the result does not depend on how the
                // flags were combined, e.g. "Read|Manage users".
                if ( permission.HasFlag( Permission.ReadUser ) )
                    group.Add( "Read" );

                if ( permission.HasFlag( Permission.ManageUser ) )
                    group.Add( "Manage" );

                descriptions.Add( string.Join( innerSeparator, group ) + " users" );
            }

            // When all eleven attribute, athlete and test flags are present, a single
            // "Administrator" replaces the three group descriptions.
            if ( ( permission & ( Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute | Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete | Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ) ) == ( Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute | Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete | Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ) )
            {
                descriptions.Add( "Administrator" );
            }
            else
            {
                // Attribute flags have no read action, so a full set here means create, update and
                // delete.
                if ( ( permission & ( Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute ) ) != 0 )
                {
                    // The full set uses the singular label; a partial set below uses the plural,
                    // e.g. "Create|Delete attributes".
                    if ( ( permission & ( Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute ) ) == ( Permission.CreateAttribute | Permission.UpdateAttribute | Permission.DeleteAttribute ) )
                    {
                        descriptions.Add( "Full " + ModelResources.EntityType.Attribute.Lower + " access" );
                    }
                    else
                    {
                        var group = new List<string>();

                        if ( permission.HasFlag( Permission.CreateAttribute ) )
                            group.Add( "Create" );

                        if ( permission.HasFlag( Permission.UpdateAttribute ) )
                            group.Add( "Update" );

                        if ( permission.HasFlag( Permission.DeleteAttribute ) )
                            group.Add( "Delete" );

                        descriptions.Add( string.Join( innerSeparator, group ) + " " + ModelResources.PluralEntityType.Attribute.Lower );
                    }
                }

                if ( ( permission & ( Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete ) ) != 0 )
                {
                    // Athlete flags without ReadAthlete are labelled inaccessible, whatever
                    // create, update or delete flags are present.
                    if ( !permission.HasFlag( Permission.ReadAthlete ) )
                    {
                        descriptions.Add( "Inaccessible " + ModelResources.EntityType.Athlete.Lower + " access" );
                    }
                    else if ( ( permission & ( Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete ) ) == ( Permission.ReadAthlete | Permission.CreateAthlete | Permission.UpdateAthlete | Permission.DeleteAthlete ) )
                    {
                        descriptions.Add( "Full " + ModelResources.EntityType.Athlete.Lower + " access" );
                    }
                    else
                    {
                        // For example, ReadAthlete | UpdateAthlete gives "Read|Update athletes".
                        var group = new List<string>();

                        if ( permission.HasFlag( Permission.ReadAthlete ) )
                            group.Add( "Read" );

                        if ( permission.HasFlag( Permission.CreateAthlete ) )
                            group.Add( "Create" );

                        if ( permission.HasFlag( Permission.UpdateAthlete ) )
                            group.Add( "Update" );

                        if ( permission.HasFlag( Permission.DeleteAthlete ) )
                            group.Add( "Delete" );

                        descriptions.Add( string.Join( innerSeparator, group ) + " " + ModelResources.PluralEntityType.Athlete.Lower );
                    }
                }

                if ( ( permission & ( Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ) ) != 0 )
                {
                    if ( !permission.HasFlag( Permission.ReadTest ) )
                    {
                        descriptions.Add( "Inaccessible " + ModelResources.EntityType.Test.Lower + " access" );
                    }
                    else if ( ( permission & ( Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ) ) == ( Permission.ReadTest | Permission.CreateTest | Permission.UpdateTest | Permission.DeleteTest ) )
                    {
                        descriptions.Add( "Full " + ModelResources.EntityType.Test.Lower + " access" );
                    }
                    else
                    {
                        var group = new List<string>();

                        if ( permission.HasFlag( Permission.ReadTest ) )
                            group.Add( "Read" );

                        if ( permission.HasFlag( Permission.CreateTest ) )
                            group.Add( "Create" );

                        if ( permission.HasFlag( Permission.UpdateTest ) )
                            group.Add( "Update" );

                        if ( permission.HasFlag( Permission.DeleteTest ) )
                            group.Add( "Delete" );

                        descriptions.Add( string.Join( innerSeparator, group ) + " " + ModelResources.PluralEntityType.Test.Lower );
                    }
                }
            }

            // Monitor is checked outside the administrator branch, so it is appended even after
            // "Administrator" and always comes last.
            if ( permission.HasFlag( Permission.MonitorSystem ) )
            {
                descriptions.Add( "Monitor system" );
            }

            // When nothing survives the mask, the result is "None" rather than an empty string.
            return ( ( descriptions.Count > 0 ) ? string.Join( outerSeparator, descriptions ) : "None" );
        }
    }
}
