/*
 * Pairs an EntityType with a Guid as an identifier compared by value. The FromValue factories
 * return null instead of an instance when the Guid is empty or missing, or when the type is None,
 * while NewId always builds one with a fresh Guid. Equals, both operators and GetHashCode all use
 * both parts.
 */
using System;

using ELTENOR.Library;

namespace ELTENOR.Model {
	public sealed class EntityId {
		public EntityType Entity { get; }
		public Guid Id { get; }

		private EntityId( EntityType entity, Guid id ) {
			Entity = entity;
			Id = id;
		}

		public static EntityId FromValue( EntityType entity, Guid id ) {
			if( id != Guid.Empty && entity != EntityType.None ) {
				return new EntityId( entity, id );
			} else {
				return null;
			}
		}

		public static EntityId FromValue( EntityType entity, Guid? id ) {
			if( id != null && id.Value != Guid.Empty && entity != EntityType.None ) {
				return new EntityId( entity, id.Value );
			} else {
				return null;
			}
		}

		public static EntityId NewId( EntityType entity ) {
			return new EntityId( entity, Guid.NewGuid() );
		}

		public bool Equals( EntityId obj ) {
			// The casts to Object force reference comparison, so this check does not call the
			// overloaded == and recurse back into Equals.
			if( (Object) obj == null ) return false;
			if( (Object) obj == (Object) this ) return true;
			return object.Equals( Entity, obj.Entity ) && object.Equals( Id, obj.Id );
		}

		public override bool Equals( object obj ) => Equals( obj as EntityId );

		public static bool operator ==( EntityId x, EntityId y ) {
			if( (Object) x != null )
				return x.Equals( y );
			// When x is null, the two are equal only if y is also null.
			return (Object) y == null;
		}

		public static bool operator !=( EntityId x, EntityId y ) {
			return !( x == y );
		}
		
		public override int GetHashCode() {
			return Entity.GetHashCode() ^ Id.GetHashCode();
		}

		public override string ToString() {
			return $"<{EnumUtils.ToValueString( Entity, "" )} {Id}>";
		}
	}
}
