/*
 * Maps one row of dbo.PatientCustomFields, identified by the pair PatientID and CompanyID, to an
 * object whose five free-text columns hold a patient's custom field values. Each mapped property
 * setter runs the same sequence: skip if the value is unchanged, call the Changing hook, raise
 * PropertyChanging, store the value, raise PropertyChanged, then call the Changed hook. FIELD1 to
 * FIELD5 expose the same five columns through ICustomFieldValue. Code that maps definitions to
 * columns by number can therefore read this row the same way it reads office rows.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics.CodeAnalysis;

namespace Encore.DAL.SQLServer.CustomField
{
    [SuppressMessage("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMoreThanCase")]
    [Table(Name="dbo.PatientCustomFields")]
	public partial class PatientCustomField : ICustomFieldValue, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		
		/// <summary>
		/// Backing fields named by the Storage settings of the Column attributes; LINQ to SQL
		/// writes these directly when it loads a row, so loading bypasses the setters and raises no
		/// change events.
		/// </summary>
		private int _PatientID;
		
		private short _CompanyID;
		
		private string _Field1;
		
		private string _Field2;
		
		private string _Field3;
		
		private string _Field4;
		
		private string _Field5;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Hook declarations; a partial method with no body is removed together with every call to it,
    /// so the calls in the constructor and setters cost nothing unless a body is supplied.
    /// </summary>
    partial void OnLoaded();
    partial void OnValidate(ChangeAction action);
    partial void OnCreated();
    partial void OnPatientIDChanging(int value);
    partial void OnPatientIDChanged();
    partial void OnCompanyIDChanging(short value);
    partial void OnCompanyIDChanged();
    partial void OnField1Changing(string value);
    partial void OnField1Changed();
    partial void OnField2Changing(string value);
    partial void OnField2Changed();
    partial void OnField3Changing(string value);
    partial void OnField3Changed();
    partial void OnField4Changing(string value);
    partial void OnField4Changed();
    partial void OnField5Changing(string value);
    partial void OnField5Changed();
    #endregion
		
		/// <summary>
		/// LINQ to SQL builds materialized entities through this parameterless constructor, so
		/// OnCreated runs for loaded rows as well as for rows created in code.
		/// </summary>
		public PatientCustomField()
		{
			OnCreated();
		}

        #region ICustomFieldValue Members
        /// <summary>
        /// Forwards to Field1 rather than to the backing field, so writes through the interface
        /// still raise the change events that the data context uses to track edits.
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
        #endregion
 		
		/// <summary>
		/// PatientID and CompanyID together form the composite primary key, so there is at most one
		/// row per patient within a company.
		/// </summary>
		[Column(Storage="_PatientID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int PatientID
		{
			get
			{
				return this._PatientID;
			}
			set
			{
				// The inequality check keeps a write of the same value from firing hooks or
				// events; setting 5 when the key is already 5 does nothing.
				if ((this._PatientID != value))
				{
					this.OnPatientIDChanging(value);
					this.SendPropertyChanging();
					this._PatientID = value;
					this.SendPropertyChanged("PatientID");
					this.OnPatientIDChanged();
				}
			}
		}
		
		[Column(Storage="_CompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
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
					this.OnCompanyIDChanging(value);
					this.SendPropertyChanging();
					this._CompanyID = value;
					this.SendPropertyChanged("CompanyID");
					this.OnCompanyIDChanged();
				}
			}
		}
		
		[Column(Storage="_Field1", DbType="NVarChar(MAX)")]
		public string Field1
		{
			get
			{
				return this._Field1;
			}
			set
			{
				// String != compares contents, so assigning an equal string, or null over null,
				// raises no events and marks nothing as changed.
				if ((this._Field1 != value))
				{
					this.OnField1Changing(value);
					// Raised before the assignment so that a listener can still read the old value
					// when it is notified.
					this.SendPropertyChanging();
					this._Field1 = value;
					this.SendPropertyChanged("Field1");
					this.OnField1Changed();
				}
			}
		}
		
		[Column(Storage="_Field2", DbType="NVarChar(MAX)")]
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
					this.OnField2Changing(value);
					this.SendPropertyChanging();
					this._Field2 = value;
					this.SendPropertyChanged("Field2");
					this.OnField2Changed();
				}
			}
		}
		
		[Column(Storage="_Field3", DbType="NVarChar(MAX)")]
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
					this.OnField3Changing(value);
					this.SendPropertyChanging();
					this._Field3 = value;
					this.SendPropertyChanged("Field3");
					this.OnField3Changed();
				}
			}
		}
		
		[Column(Storage="_Field4", DbType="NVarChar(MAX)")]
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
					this.OnField4Changing(value);
					this.SendPropertyChanging();
					this._Field4 = value;
					this.SendPropertyChanged("Field4");
					this.OnField4Changed();
				}
			}
		}
		
		[Column(Storage="_Field5", DbType="NVarChar(MAX)")]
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
					this.OnField5Changing(value);
					this.SendPropertyChanging();
					this._Field5 = value;
					this.SendPropertyChanged("Field5");
					this.OnField5Changed();
				}
			}
		}

        #region INotifyPropertyChanging Members

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// One shared instance with an empty property name is passed for every change, so
        /// PropertyChanging handlers learn that the object is about to change but not which
        /// property.
        /// </summary>
        private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Each raise checks for subscribers first because invoking an event with no handlers would
        /// throw a NullReferenceException; virtual lets a derived class change how notifications
        /// are sent.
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
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
	}

}
