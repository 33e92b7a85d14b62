using System;
using System.Diagnostics.CodeAnalysis;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// Attribute type and its associated value
    /// </summary>
    [SuppressMessage( "ReSharper", "IdentifierTypo" )]
    public class Attribute : BindableBase, IDeepCopyable<Attribute>
    {
        /// <summary>
        /// Gets or sets the attribute type
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "ReSharper", "IdentifierTypo" )]
        public AttributeType Type
        {
            get => _type;
            set
            {
                // Replacement happens whenever either side is null or the IDs differ; assigning a
                // different instance with the same Id keeps the current type and value and raises
                // no notification.
                if ( _type == null || value == null || _type.Id != value.Id )
                {
                    _type = value;
                    // Any held value belonged to the old type, so it is dropped rather than left
                    // pointing at a foreign type. The flag is captured first because _value is
                    // cleared before notifications go out.
                    bool isNotNullValue = _value != null;
                    if ( isNotNullValue )
                    {
                        _value = null;
                    }
                    // Type notifications go out first, then value notifications only if a value
                    // was actually cleared, so bound views see the type and value changes as two
                    // batches.
                    OnPropertiesChanged( "Type,TypeScope,TypeId,TypeName" );
                    if ( isNotNullValue )
                    {
                        OnPropertiesChanged( "Value,ValueId,ValueName" );
                    }
                }
            }
        }

        /// <summary>
        /// Backing for <see cref="Type"/>
        /// </summary>
        private AttributeType _type;

        /// <summary>
        /// Gets or sets the attribute value
        /// </summary>
        public AttributeValue Value
        {
            get => _value;
            set
            {
                if ( _value == null || value == null || _value.Id != value.Id )
                {
                    // A value is accepted only if its TypeId equals the current TypeId. With no
                    // type set, TypeId is Guid.Empty, so a non-null value is then accepted only if
                    // its own TypeId is also Guid.Empty.
                    if ( value != null && value.TypeId != TypeId )
                    {
                        // FallbackScope lets the message wording draw on the other object's scope;
                        // the old Value is still in place when the message is built.
                        throw new System.ArgumentException( $"New {ModelResources.EntityType.GetAttributeValueType( value.TypeScope.FallbackScope( TypeScope ) ).Lower} '{value.Type}' does not match expected {ModelResources.EntityType.GetAttributeType( TypeScope.FallbackScope( value.TypeScope ) ).Lower} '{Type?.ToString() ?? "<NULL>"}' for {ModelResources.EntityType.GetAttributeValue( TypeScope.FallbackScope( value.TypeScope ) ).Lower} '{Value?.ToString() ?? "<NULL>"}'" );
                    }
                    _value = value;
                    OnPropertiesChanged( "Value,ValueId,ValueName" );
                }
            }
        }

        /// <summary>
        /// Backing for <see cref="Value"/>
        /// </summary>
        private AttributeValue _value;

        /// <summary>
        /// Gets the type scope
        /// </summary>
        [System.Reflection.Obfuscation( Exclude = true )]
        public AttributeScope TypeScope => _type?.Scope ?? AttributeScope.None;

        /// <summary>
        /// Gets the type ID
        /// </summary>
        [System.Reflection.Obfuscation( Exclude = true )]
        public Guid TypeId => _type?.Id ?? Guid.Empty;

        /// <summary>
        /// Gets the value ID
        /// </summary>
        [System.Reflection.Obfuscation( Exclude = true )]
        public Guid ValueId => _value?.Id ?? Guid.Empty;

        /// <summary>
        /// Gets the type EntityId
        /// </summary>
        [System.Reflection.Obfuscation( Exclude = true )]
        public EntityId TypeEntityId => _type?.EntityId;

        /// <summary>
        /// Gets the value EntityId
        /// </summary>
        [System.Reflection.Obfuscation( Exclude = true )]
        public EntityId ValueEntityId => _value?.EntityId;

        /// <summary>
        /// Gets the type name, or empty if the type is null
        /// </summary>
        public string TypeName => _type?.Name ?? string.Empty;

        /// <summary>
        /// Gets the value name, or empty if the value is null
        /// </summary>
        public string ValueName => _value?.Name ?? string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="Attribute"/> class
        /// </summary>
        public Attribute( AttributeType attribType = null, AttributeValue attribValue = null )
        {
            // The constructor applies the same pairing rule as the setters: a value requires a
            // type, and the value's TypeId must match the type's Id.
            if ( ( attribType == null ) && ( attribValue != null ) )
            {
                throw new System.ArgumentNullException( "attribType", $"{ModelResources.EntityType.GetAttributeType( attribValue.TypeScope ).Capital} must be non-null if {ModelResources.EntityType.GetAttributeValue( attribValue.TypeScope ).Lower} is non-null" );
            }
            if ( ( attribType != null ) && ( attribValue != null ) && ( attribValue.TypeId != attribType.Id ) )
            {
                throw new System.ArgumentException( $"{ModelResources.EntityType.GetAttributeValue( attribValue.TypeScope ).Capital} is not valid for specified {ModelResources.EntityType.GetAttributeType( attribType.Scope ).Lower}" );
            }
            _type = attribType;
            _value = attribValue;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ( Type == null ) ? $"{ValueName}" : $"{Type.FullName} - {ValueName}";
        }

        #region IDeepCopyable<Attribute> Members

        /// <inheritdoc/>
        public Attribute DeepCopy()
        {
            // The copy shares the same AttributeType and AttributeValue references; only the
            // Attribute wrapper is new.
            return new Attribute( Type, Value );
        }

        #endregion
    }
}
