/*
 * Maps one row of the dbo.OfficeCustomFields table for LINQ to SQL, identified by an office and
 * company pair and carrying five free-text columns. Each column property writes its private
 * backing field, named in the Column attribute's Storage setting, but only when the value really
 * differs; it raises PropertyChanging first, then stores, then raises PropertyChanged with the
 * property name. The upper-case FIELD1 to FIELD5 properties hold no state and forward to Field1 to
 * Field5, so writes through either name raise the same events. The class also implements
 * ICustomFieldValue.
 */
using System;
using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.CustomField
{
    /// <summary>
    /// CA1708 is suppressed because FIELD1 to FIELD5 differ from Field1 to Field5 only by letter
    /// case.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMoreThanCase")]
    [Table(Name = "dbo.OfficeCustomFields")]
    public class OfficeCustomField : ICustomFieldValue, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        public OfficeCustomField() { }

        private int _OfficeID;
        /// <summary>
        /// OfficeID and CompanyID are both marked IsPrimaryKey, so a row is identified by the pair,
        /// not by either value alone.
        /// </summary>
        [Column(Storage = "_OfficeID", DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int OfficeID
        {
            get
            {
                return this._OfficeID;
            }
            set
            {
                // Assigning the value the field already holds returns without raising either
                // event.
                if ((this._OfficeID != value))
                {
                    // Changing is raised before the store, so a listener can still read the old
                    // value; Changed follows the store, so a listener reads the new one.
                    this.SendPropertyChanging();
                    this._OfficeID = value;
                    this.SendPropertyChanged("OfficeID");
                }
            }
        }

        private short _CompanyID;
        [Column(Storage = "_CompanyID", DbType = "SmallInt NOT NULL", IsPrimaryKey = true)]
        public short CompanyID
        {
            get
            {
                return this._CompanyID;
            }
            set
            {
                if ((this._CompanyID != value))
                {
                    this.SendPropertyChanging();
                    this._CompanyID = value;
                    this.SendPropertyChanged("CompanyID");
                }
            }
        }

        private string _Field1;
        /// <summary>
        /// With no NOT NULL in the DbType, the column accepts null. The string inequality in the
        /// setter compares contents, so a change from null to an empty string counts as a change
        /// and raises both events.
        /// </summary>
        [Column(Storage = "_Field1", DbType = "NVarChar(MAX)")]
        public string Field1
        {
            get
            {
                return this._Field1;
            }
            set
            {
                if ((this._Field1 != value))
                {
                    this.SendPropertyChanging();
                    this._Field1 = value;
                    this.SendPropertyChanged("Field1");
                }
            }
        }

        private string _Field2;
        [Column(Storage = "_Field2", DbType = "NVarChar(MAX)")]
        public string Field2
        {
            get
            {
                return this._Field2;
            }
            set
            {
                if ((this._Field2 != value))
                {
                    this.SendPropertyChanging();
                    this._Field2 = value;
                    this.SendPropertyChanged("Field2");
                }
            }
        }

        private string _Field3;
        [Column(Storage = "_Field3", DbType = "NVarChar(MAX)")]
        public string Field3
        {
            get
            {
                return this._Field3;
            }
            set
            {
                if ((this._Field3 != value))
                {
                    this.SendPropertyChanging();
                    this._Field3 = value;
                    this.SendPropertyChanged("Field3");
                }
            }
        }

        private string _Field4;
        [Column(Storage = "_Field4", DbType = "NVarChar(MAX)")]
        public string Field4
        {
            get
            {
                return this._Field4;
            }
            set
            {
                if ((this._Field4 != value))
                {
                    this.SendPropertyChanging();
                    this._Field4 = value;
                    this.SendPropertyChanged("Field4");
                }
            }
        }

        private string _Field5;
        [Column(Storage = "_Field5", DbType = "NVarChar(MAX)")]
        public string Field5
        {
            get
            {
                return this._Field5;
            }
            set
            {
                if ((this._Field5 != value))
                {
                    this.SendPropertyChanging();
                    this._Field5 = value;
                    this.SendPropertyChanged("Field5");
                }
            }
        }

        /// <summary>
        /// Has no backing field and no Column attribute, so LINQ to SQL maps only Field1. A write
        /// here goes through Field1's setter and its equality check.
        /// </summary>
        public string FIELD1
        {
            get
            {
                return this.Field1;
            }
            set
            {
                this.Field1 = value;
            }
        }

        public string FIELD2
        {
            get
            {
                return this.Field2;
            }
            set
            {
                this.Field2 = value;
            }
        }

        public string FIELD3
        {
            get
            {
                return this.Field3;
            }
            set
            {
                this.Field3 = value;
            }
        }

        public string FIELD4
        {
            get
            {
                return this.Field4;
            }
            set
            {
                this.Field4 = value;
            }
        }

        public string FIELD5
        {
            get
            {
                return this.Field5;
            }
            set
            {
                this.Field5 = value;
            }
        }

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every property passes the same shared args object, whose property name is empty, so a
        /// listener to this event cannot tell which property is about to change.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        /// <summary>
        /// Unlike the changing event, a new args object is built on each call, carrying the name
        /// each setter passes in, such as "Field3".
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Static, so a single instance is created once for the type and reused by every
        /// OfficeCustomField object.
        /// </summary>
        private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);
    }
}
