/*
 * Decides whether an item passes each of three import filters: by entity type, by selection, and
 * by result type. Each method returns false only when the filter holds one of the values it checks
 * and the item fails that check; any other filter value shows everything.
 */
using System;

using ELTENOR.Model;
using LorreTra.ClientModel;


namespace ELTENOR.Client
{
    // ClientImportFilter Helpers for filtering ClientImporterViewModel.

    public static class ClientImportFilterExtensions
    {
        public static bool IsShown(this ClientImportFilterEntity self, EntityType entity)
        {
            // Each named filter value admits only its own entity types, and falling out of the
            // switch means the item is shown.
            switch (self)
            {
                case ClientImportFilterEntity.Athletes:
                    if (entity != EntityType.Athlete) return false;
                    break;
     
                case ClientImportFilterEntity.Recordings:
                    if (entity != EntityType.Recording) return false;
                    break;

                case ClientImportFilterEntity.Tests:
                    if (entity != EntityType.Test) return false;
                    break;

                case ClientImportFilterEntity.Attributes:
                    if (entity != EntityType.AttributeValue &&
                        entity != EntityType.AttributeValue) return false;
                    break;

#pragma warning disable CS0618 // Type or member is obsolete
                // The media filter admits both test and athlete media types, which are marked
                // obsolete, hence the suppressed warning around this case.
                case ClientImportFilterEntity.Media:
                    if (entity != EntityType.TestMedia &&
                        entity != EntityType.AthleteMedia) return false;
                    break;
#pragma warning restore CS0618 // Type or member is obsolete
            }
            return true;
        }

        /// <summary>
        /// Selected shows only selected items and Unselected only unselected ones.
        /// </summary>
        public static bool IsShown(this ClientImportFilterSelected self, bool isSelected)
        {
            switch (self)
            {
                case ClientImportFilterSelected.Selected:
                    if (!isSelected) return false;
                    break;

                case ClientImportFilterSelected.Unselected:
                    if (isSelected) return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// result is dereferenced for the Error, Warning and Success filters.
        /// </summary>
        public static bool IsShown(this ClientImportFilterResultType self, ClientActionResult result)
        {
            switch (self)
            {
                case ClientImportFilterResultType.Error:
                    if (!result.IsError) return false;
                    break;

                case ClientImportFilterResultType.Warning:
                    if (!result.IsWarning) return false;
                    break;

                case ClientImportFilterResultType.Success:
                    // Success means neither error nor warning, so a result with a warning is
                    // hidden under Success.
                    if (result.IsError || result.IsWarning) return false;
                    break;
            }
            return true;
        }
    }
}
