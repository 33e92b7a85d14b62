namespace ELTENOR.Model
{
    /// <summary>
    /// Container for localized resources for entity labels and other terms.
    /// </summary>
    public static class ModelResources
    {
        /// <summary>
        /// Returns the specified type, or plural versions if it matches a plural count.
        /// </summary>
        /// <param name="count">
        /// The number of items.
        /// </param>
        /// <returns>
        /// <see cref="PluralEntityType"/> if <paramref name="count"/> matches a plural count; otherwise <see cref="EntityType"/>.
        /// </returns>
        public static EntityTypeResources CheckPluralEntityType( int count )
        {
            // Any count other than exactly 1 takes the plural labels, so 0 and negative counts
            // read as plural, e.g. "0 athletes".
            return ( count != 1 ) ? PluralEntityType : EntityType;
        }

        /// <summary>
        /// Gets the localized resources for the specified entity type, if it exists; otherwise a type with undefined resources.
        /// </summary>
        /// <param name="prefix">
        /// The entity type prefix.
        /// </param>
        /// <returns>
        /// An instance of <see cref="EntityTypeResources"/> that matches <paramref name="prefix"/>.
        /// </returns>
        /// <remarks>
        /// The <see cref="EntityType"/> (empty prefix) is returned if <paramref name="prefix"/> is <c>null</c> or only white space.
        /// </remarks>
        public static EntityTypeResources GetEntityType( string prefix )
        {
            // A null, empty or white-space prefix maps to the unprefixed labels rather than to a
            // new instance.
            if ( string.IsNullOrWhiteSpace( prefix ) )
                return EntityType;

            // Matching is case-sensitive, so "plural" does not match here and falls through to the
            // default.
            switch ( prefix )
            {
                case "Plural":
                    return PluralEntityType;

                case "Placeholder":
                    return PlaceholderEntityType;

                default:
                    // Each call with an unknown prefix builds a new instance, so its results
                    // cannot be compared by reference with the shared properties.
                    return new EntityTypeResources( prefix );
            }
        }

        /// <summary>
        /// Gets the localized resources for entity types with no prefix.
        /// </summary>
        public static EntityTypeResources EntityType { get; } = new EntityTypeResources( null );

        /// <summary>
        /// Gets the localized resources for entity types in their plural form.
        /// </summary>
        public static EntityTypeResources PluralEntityType { get; } = new EntityTypeResources( "Plural" );

        /// <summary>
        /// Gets the localized resources for placeholder entity types.
        /// </summary>
        public static EntityTypeResources PlaceholderEntityType { get; } = new EntityTypeResources( "Placeholder" );
    }
}
