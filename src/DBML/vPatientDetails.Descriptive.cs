/*
 * Maps a LINQ to SQL entity onto the dbo.vExternalCompanyPatients view, keyed by the pair
 * CompanyID and PatientID, and links each row to an optional external company-patient pair.
 * Setters raise PropertyChanging before writing and PropertyChanged after, so a change tracker can
 * snapshot the old value first. The ExternalCompanyID and ExternalPatientID columns share state
 * with the PatientCustomFieldExternal reference: assigning the reference overwrites both columns,
 * and once it is loaded or assigned the columns cannot be set directly. The child collection calls
 * back into attach and detach handlers to keep each child's back-reference in step.
 */
namespace Encore.DAL.SQLServer.DBML
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Linq.Expressions;

    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vExternalCompanyPatients")]
    public class vExternalCompanyPatient : INotifyPropertyChanging, INotifyPropertyChanged
    {
		/// <summary>
		/// One shared instance with an empty property name is reused for every changing
		/// notification, so no new object is allocated per set.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private short _CompanyID;
		private System.Nullable<short> _ExternalCompanyID;
		private int _PatientID;
		private System.Nullable<int> _ExternalPatientID;
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
		private EntityRef<PatientCustomFieldExternal> _PatientCustomFieldExternal;

		public vExternalCompanyPatient()
		{
			// The two delegates make the set call attach when an item is added and detach when one
			// is removed.
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
			this._PatientCustomFieldExternal = default(EntityRef<PatientCustomFieldExternal>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalCompanyID", DbType="SmallInt NULL")]
		public System.Nullable<short> ExternalCompanyID
		{
			get
			{
				return this._ExternalCompanyID;
			}
			set
			{
				if ((this._ExternalCompanyID != value))
				{
					// Once the reference is loaded or assigned, it owns the key pair; changing a
					// key here would leave it naming a different row than the entity, so this
					// throws instead.
					if (this._PatientCustomFieldExternal.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ExternalCompanyID = value;
					this.SendPropertyChanged("ExternalCompanyID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int PatientID
		{
			get
			{
				return this._PatientID;
			}
			set
			{
				if ((this._PatientID != value))
				{
					this.SendPropertyChanging();
					this._PatientID = value;
					this.SendPropertyChanged("PatientID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalPatientID", DbType="Int NULL")]
		public System.Nullable<int> ExternalPatientID
		{
			get
			{
				return this._ExternalPatientID;
			}
			set
			{
				if ((this._ExternalPatientID != value))
				{
					if (this._PatientCustomFieldExternal.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ExternalPatientID = value;
					this.SendPropertyChanged("ExternalPatientID");
				}
			}
		}
		
		/// <summary>
		/// One-to-many: children whose CompanyID and PatientID match this row's primary key pair.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vExternalCompanyPatient_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="CompanyID,PatientID", OtherKey="CompanyID,PatientID")]
		public EntitySet<vPatientDetail_ExternalOnly> vPatientDetail_ExternalOnlies
		{
			get
			{
				return this._vPatientDetail_ExternalOnlies;
			}
			set
			{
				// Assign replaces the contents of the existing tracked set rather than the set
				// object itself, so the attach and detach handlers stay wired.
				this._vPatientDetail_ExternalOnlies.Assign(value);
			}
		}
		
		/// <summary>
		/// ThisKey pairs with OtherKey by position: ExternalCompanyID to CompanyID,
		/// ExternalPatientID to PatientID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PatientCustomFieldExternal_vExternalCompanyPatient", Storage="_PatientCustomFieldExternal", ThisKey="ExternalCompanyID,ExternalPatientID", OtherKey="CompanyID,PatientID", IsForeignKey=true)]
		public PatientCustomFieldExternal PatientCustomFieldExternal
		{
			get
			{
				return this._PatientCustomFieldExternal.Entity;
			}
			set
			{
				PatientCustomFieldExternal previousValue = this._PatientCustomFieldExternal.Entity;
				// The second test lets assigning null to a never-loaded reference still run, which
				// marks it assigned and clears the keys.
				if (((previousValue != value) 
							|| (this._PatientCustomFieldExternal.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The old link is cleared before the old parent's collection is touched.
						this._PatientCustomFieldExternal.Entity = null;
						previousValue.vExternalCompanyPatients.Remove(this);
					}
					this._PatientCustomFieldExternal.Entity = value;
					if ((value != null))
					{
						value.vExternalCompanyPatients.Add(this);
						// Writes the fields, not the properties, because the property guards would
						// throw now that the reference has a value. A parent with CompanyID 3 and
						// PatientID 40 gives ExternalCompanyID 3 and ExternalPatientID 40.
						this._ExternalCompanyID = value.CompanyID;
						this._ExternalPatientID = value.PatientID;
					}
					else
					{
						// Clearing the reference sets both external keys to null.
						this._ExternalCompanyID = default(Nullable<short>);
						this._ExternalPatientID = default(Nullable<int>);
					}
					this.SendPropertyChanged("PatientCustomFieldExternal");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before a value is written; with no subscribers nothing happens.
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
		/// Marks this row as changing, then points the added child back to this row.
		/// </summary>
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vExternalCompanyPatient = this;
		}
		
		/// <summary>
		/// Marks this row as changing, then clears the removed child's reference to it.
		/// </summary>
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vExternalCompanyPatient = null;
		}
    }
}
