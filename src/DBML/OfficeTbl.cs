/*
 * Maps one row of dbo.Office to a LINQ to SQL entity keyed by CompanyID plus a database-generated
 * OfficeID. Each scalar setter skips an unchanged value; otherwise it calls the Changing hook,
 * raises PropertyChanging, stores the value, raises PropertyChanged and calls the Changed hook.
 * The office owns two sets of patient-detail rows matched on CompanyID and OfficeID, and it holds
 * a foreign-key reference to one ContactInformationTbl. That reference and the
 * ContactInformationID column are kept in step. Assigning the reference rewrites the ID, while a
 * direct write to the ID is refused once the reference has been loaded or assigned.
 */
#pragma warning disable 1591

namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Office")]
	public partial class OfficeTbl : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// All PropertyChanging raises share this one argument object with an empty property name,
		/// so listeners are told the entity is changing but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _CompanyID;
		
		private int _OfficeID;
		
		private int _ContactInformationID;
		
		private byte _OfficeTypeID;
		
		private short _TimeZoneID;
		
		private System.Guid _OfficeGUID;
		
		private string _OfficeName;
		
		private string _ContactName;
		
		private System.Data.Linq.Binary _Logo;
		
		private System.DateTime _LastUpdateTime;
		
		private bool _Registered;
		
		private bool _Deleted;
		
		private bool _DSTObserved;
		
		private string _ExternalID;
		
		/// <summary>
		/// These two sets hold the patient-detail rows sharing this office's CompanyID and
		/// OfficeID. They are built once in the constructor and refilled only through Assign.
		/// </summary>
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
		
		/// <summary>
		/// This reference to the owning contact record is loaded on demand. Its
		/// HasLoadedOrAssignedValue flag decides whether ContactInformationID may still be written
		/// directly.
		/// </summary>
		private EntityRef<ContactInformationTbl> _ContactInformationTbl;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Another part of this partial class may define these hooks; if none does, the calls do
    /// nothing. A Changing hook sees the incoming value before the field is overwritten.
    /// </summary>
    partial void OnCreated();
    partial void OnCompanyIDChanging(short value);
    partial void OnCompanyIDChanged();
    partial void OnOfficeIDChanging(int value);
    partial void OnOfficeIDChanged();
    partial void OnContactInformationIDChanging(int value);
    partial void OnContactInformationIDChanged();
    partial void OnOfficeTypeIDChanging(byte value);
    partial void OnOfficeTypeIDChanged();
    partial void OnTimeZoneIDChanging(short value);
    partial void OnTimeZoneIDChanged();
    partial void OnOfficeGUIDChanging(System.Guid value);
    partial void OnOfficeGUIDChanged();
    partial void OnOfficeNameChanging(string value);
    partial void OnOfficeNameChanged();
    partial void OnContactNameChanging(string value);
    partial void OnContactNameChanged();
    partial void OnLogoChanging(System.Data.Linq.Binary value);
    partial void OnLogoChanged();
    partial void OnLastUpdateTimeChanging(System.DateTime value);
    partial void OnLastUpdateTimeChanged();
    partial void OnRegisteredChanging(bool value);
    partial void OnRegisteredChanged();
    partial void OnDeletedChanging(bool value);
    partial void OnDeletedChanged();
    partial void OnDSTObservedChanging(bool value);
    partial void OnDSTObservedChanged();
    partial void OnExternalIDChanging(string value);
    partial void OnExternalIDChanged();
    #endregion

		public OfficeTbl()
		{
			// default(EntityRef) starts the reference empty and not loaded, so
			// ContactInformationID can be set freely until the reference is loaded or assigned.
			// OnCreated runs after all three members exist.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
			this._ContactInformationTbl = default(EntityRef<ContactInformationTbl>);
			OnCreated();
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
					this.OnCompanyIDChanging(value);
					this.SendPropertyChanging();
					this._CompanyID = value;
					this.SendPropertyChanged("CompanyID");
					this.OnCompanyIDChanged();
				}
			}
		}
		
		/// <summary>
		/// This is an identity column: the database picks the value on insert, and
		/// AutoSync.OnInsert copies it back here once SubmitChanges has inserted the row. A new
		/// office therefore holds 0 unless set. Together with CompanyID it forms the key that both
		/// patient-detail associations join on.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int OfficeID
		{
			get
			{
				return this._OfficeID;
			}
			set
			{
				if ((this._OfficeID != value))
				{
					this.OnOfficeIDChanging(value);
					this.SendPropertyChanging();
					this._OfficeID = value;
					this.SendPropertyChanged("OfficeID");
					this.OnOfficeIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContactInformationID", DbType="Int NOT NULL")]
		public int ContactInformationID
		{
			get
			{
				return this._ContactInformationID;
			}
			set
			{
				if ((this._ContactInformationID != value))
				{
					// The ID can be written only while the reference is neither loaded nor
					// assigned. Otherwise the exception is thrown before any hook or event runs,
					// leaving the object unchanged, and the contact must be changed through
					// ContactInformationTbl instead.
					if (this._ContactInformationTbl.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnContactInformationIDChanging(value);
					this.SendPropertyChanging();
					this._ContactInformationID = value;
					this.SendPropertyChanged("ContactInformationID");
					this.OnContactInformationIDChanged();
				}
			}
		}
		
		/// <summary>
		/// This is a TinyInt column, so its values run from 0 to 255, matching the byte type.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeTypeID", DbType="TinyInt NOT NULL")]
		public byte OfficeTypeID
		{
			get
			{
				return this._OfficeTypeID;
			}
			set
			{
				if ((this._OfficeTypeID != value))
				{
					this.OnOfficeTypeIDChanging(value);
					this.SendPropertyChanging();
					this._OfficeTypeID = value;
					this.SendPropertyChanged("OfficeTypeID");
					this.OnOfficeTypeIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeZoneID", DbType="SmallInt NOT NULL")]
		public short TimeZoneID
		{
			get
			{
				return this._TimeZoneID;
			}
			set
			{
				if ((this._TimeZoneID != value))
				{
					this.OnTimeZoneIDChanging(value);
					this.SendPropertyChanging();
					this._TimeZoneID = value;
					this.SendPropertyChanged("TimeZoneID");
					this.OnTimeZoneIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeGUID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid OfficeGUID
		{
			get
			{
				return this._OfficeGUID;
			}
			set
			{
				if ((this._OfficeGUID != value))
				{
					this.OnOfficeGUIDChanging(value);
					this.SendPropertyChanging();
					this._OfficeGUID = value;
					this.SendPropertyChanged("OfficeGUID");
					this.OnOfficeGUIDChanged();
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false matches the NOT NULL column, but this setter does not check for null, so
		/// a null name is stopped only when changes are written to the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string OfficeName
		{
			get
			{
				return this._OfficeName;
			}
			set
			{
				if ((this._OfficeName != value))
				{
					this.OnOfficeNameChanging(value);
					this.SendPropertyChanging();
					this._OfficeName = value;
					this.SendPropertyChanged("OfficeName");
					this.OnOfficeNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContactName", DbType="NVarChar(100)")]
		public string ContactName
		{
			get
			{
				return this._ContactName;
			}
			set
			{
				if ((this._ContactName != value))
				{
					this.OnContactNameChanging(value);
					this.SendPropertyChanging();
					this._ContactName = value;
					this.SendPropertyChanged("ContactName");
					this.OnContactNameChanged();
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never leaves the logo out of the optimistic-concurrency comparison on
		/// update, so a logo changed elsewhere after loading causes no conflict. The setter
		/// compares Binary values with the type's != operator before storing.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Logo", DbType="VarBinary(MAX)", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Logo
		{
			get
			{
				return this._Logo;
			}
			set
			{
				if ((this._Logo != value))
				{
					this.OnLogoChanging(value);
					this.SendPropertyChanging();
					this._Logo = value;
					this.SendPropertyChanged("Logo");
					this.OnLogoChanged();
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime keeps whole minutes only, so a stored time is rounded. For example,
		/// 10:15:40 is saved as 10:16, and that rounded value is what a later read returns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastUpdateTime", DbType="SmallDateTime NOT NULL")]
		public System.DateTime LastUpdateTime
		{
			get
			{
				return this._LastUpdateTime;
			}
			set
			{
				if ((this._LastUpdateTime != value))
				{
					this.OnLastUpdateTimeChanging(value);
					this.SendPropertyChanging();
					this._LastUpdateTime = value;
					this.SendPropertyChanged("LastUpdateTime");
					this.OnLastUpdateTimeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Registered", DbType="Bit NOT NULL")]
		public bool Registered
		{
			get
			{
				return this._Registered;
			}
			set
			{
				if ((this._Registered != value))
				{
					this.OnRegisteredChanging(value);
					this.SendPropertyChanging();
					this._Registered = value;
					this.SendPropertyChanged("Registered");
					this.OnRegisteredChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Deleted", DbType="Bit NOT NULL")]
		public bool Deleted
		{
			get
			{
				return this._Deleted;
			}
			set
			{
				if ((this._Deleted != value))
				{
					this.OnDeletedChanging(value);
					this.SendPropertyChanging();
					this._Deleted = value;
					this.SendPropertyChanged("Deleted");
					this.OnDeletedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DSTObserved", DbType="Bit NOT NULL")]
		public bool DSTObserved
		{
			get
			{
				return this._DSTObserved;
			}
			set
			{
				if ((this._DSTObserved != value))
				{
					this.OnDSTObservedChanging(value);
					this.SendPropertyChanging();
					this._DSTObserved = value;
					this.SendPropertyChanged("DSTObserved");
					this.OnDSTObservedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalID", DbType="NVarChar(50)")]
		public string ExternalID
		{
			get
			{
				return this._ExternalID;
			}
			set
			{
				if ((this._ExternalID != value))
				{
					this.OnExternalIDChanging(value);
					this.SendPropertyChanging();
					this._ExternalID = value;
					this.SendPropertyChanged("ExternalID");
					this.OnExternalIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Both association sets join on CompanyID and OfficeID. The setter copies rows into the
		/// existing set with Assign, so the callbacks wired in the constructor stay attached.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeTbl_vPatientDetail", Storage="_vPatientDetails", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				this._vPatientDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeTbl_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID")]
		public EntitySet<vPatientDetail_ExternalOnly> vPatientDetail_ExternalOnlies
		{
			get
			{
				return this._vPatientDetail_ExternalOnlies;
			}
			set
			{
				this._vPatientDetail_ExternalOnlies.Assign(value);
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this side as the one holding the key, so this office's
		/// ContactInformationID must equal the ContactInformationID of the referenced contact
		/// record.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ContactInformationTbl_OfficeTbl", Storage="_ContactInformationTbl", ThisKey="ContactInformationID", OtherKey="ContactInformationID", IsForeignKey=true)]
		public ContactInformationTbl ContactInformationTbl
		{
			get
			{
				return this._ContactInformationTbl.Entity;
			}
			set
			{
				ContactInformationTbl previousValue = this._ContactInformationTbl.Entity;
				// The body also runs when the same value is assigned to a reference that was never
				// loaded or assigned, so the first assignment always takes effect.
				if (((previousValue != value) 
							|| (this._ContactInformationTbl.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The old contact is cleared from the reference before this office leaves that
					// contact's OfficeTbls, so neither side still points at the other.
					if ((previousValue != null))
					{
						this._ContactInformationTbl.Entity = null;
						previousValue.OfficeTbls.Remove(this);
					}
					this._ContactInformationTbl.Entity = value;
					// The code writes the backing field rather than the ContactInformationID
					// property, which would throw now that the reference is assigned. For example,
					// assigning a contact whose ContactInformationID is 42 sets this office's ID
					// to 42, and assigning null sets it to 0. Neither path calls
					// OnContactInformationIDChanging.
					if ((value != null))
					{
						value.OfficeTbls.Add(this);
						this._ContactInformationID = value.ContactInformationID;
					}
					else
					{
						this._ContactInformationID = default(int);
					}
					// Only ContactInformationTbl is announced as changed; no separate
					// PropertyChanged is raised for ContactInformationID.
					this.SendPropertyChanged("ContactInformationTbl");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before any state changes by every setter and by every attach or detach callback;
		/// with no subscribers it does nothing.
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
		/// Runs when a row is added to vPatientDetails. It raises the changing notice, then points
		/// the row's OfficeTbl at this office; the matching detach callback sets it to null.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.OfficeTbl = this;
		}
		
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.OfficeTbl = null;
		}
		
		/// <summary>
		/// Keeps the ExternalOnly set in step the same way, through the row's OfficeTbl reference.
		/// </summary>
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.OfficeTbl = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.OfficeTbl = null;
		}
	}
}
#pragma warning restore 1591
