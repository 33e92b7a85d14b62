namespace ELTENOR.WPFClientLibrary
{
    public static class ClientDataMigratorPageTypeExtensions
    {
        /// <summary>
        /// The log and support pages open beside the wizard's steps; "last" returns from them.
        /// </summary>
        public static bool IsSidePage(this ClientDataMigratorPageType pageType)
        {
            return pageType == ClientDataMigratorPageType.ClientLog || pageType == ClientDataMigratorPageType.Support;
        }
    }
}
