/*
 * Maps the DatabaseVersion table for LINQ to SQL with two columns held in private fields. Each
 * setter raises PropertyChanging before the write and PropertyChanged after it, so a change
 * tracker sees the old value first and listeners see the new one. Assigning the value already held
 * raises neither event.
 */
namespace ELTENOR.Data
{
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// The single row of DatabaseVersion: the schema version and whether the last upgrade
    /// completed (UpgradeFlag 1).
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="DatabaseVersion")]
    internal partial class DatabaseVersion : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Backs the primary key, which is the row's identity for the data context.
        /// </summary>
        private int _DbVersion;

        private byte _UpgradeFlag;

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DbVersion", DbType="Int NOT NULL", IsPrimaryKey=true)]
        public int DbVersion
        {
            get { return this._DbVersion; }
            set
            {
                // Only a real change raises the events, so writing the same number back leaves the
                // entity unchanged to the tracker.
                if ((this._DbVersion != value))
                {
                    // PropertyChanging must come before the field write, because a listener
                    // copying the entity's state at this point still sees the old value.
                    this.SendPropertyChanging();
                    this._DbVersion = value;
                    this.SendPropertyChanged("DbVersion");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpgradeFlag", DbType="TinyInt NOT NULL")]
        public byte UpgradeFlag
        {
            get { return this._UpgradeFlag; }
            set
            {
                if ((this._UpgradeFlag != value))
                {
                    this.SendPropertyChanging();
                    this._UpgradeFlag = value;
                    this.SendPropertyChanged("UpgradeFlag");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends the shared empty-name args, so a listener learns only that this entity is about to
        /// change, not which property.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// One shared instance serves every changing notice, since its content never varies.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
