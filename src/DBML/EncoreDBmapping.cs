#pragma warning disable 1591

namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// The Name only labels the database in the mapping; the server and database actually used come
	/// from the connection each constructor passes on.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="EncoreDB")]
	public class EncoreDBDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// Shared by every context built without an explicit mapping source, so all of them use the
		/// same attribute-based model.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Uses the EncoreDBConnectionString2 application setting. The other constructors take a
		/// connection string or an IDbConnection from the caller instead.
		/// </summary>
		public EncoreDBDataContext() : 
				base(global::Encore.DAL.SQLServer.Properties.Settings.Default.EncoreDBConnectionString2, mappingSource)
		{
		}

		public EncoreDBDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}

		public EncoreDBDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// The parameter shadows the static field, so the caller's mapping source is used here, not
		/// the shared one.
		/// </summary>
		public EncoreDBDataContext(string connection, MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		public EncoreDBDataContext(System.Data.IDbConnection connection, MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// Each property calls GetTable on every access, and queries built on the returned table
		/// run only when they are enumerated.
		/// </summary>
		public System.Data.Linq.Table<UserPatient> UserPatients
		{
			get
			{
				return this.GetTable<UserPatient>();
			}
		}

		public System.Data.Linq.Table<vGenderTranslation> vGenderTranslations
		{
			get
			{
				return this.GetTable<vGenderTranslation>();
			}
		}

		public System.Data.Linq.Table<OfficeCustomField> OfficeCustomFields
		{
			get
			{
				return this.GetTable<OfficeCustomField>();
			}
		}

		public System.Data.Linq.Table<PatientCustomField> PatientCustomFields
		{
			get
			{
				return this.GetTable<PatientCustomField>();
			}
		}

		public System.Data.Linq.Table<OfficeTbl> OfficeTbls
		{
			get
			{
				return this.GetTable<OfficeTbl>();
			}
		}

		public System.Data.Linq.Table<vPatientDetail> vPatientDetails
		{
			get
			{
				return this.GetTable<vPatientDetail>();
			}
		}

		public System.Data.Linq.Table<vPatientClinician> vPatientClinicians
		{
			get
			{
				return this.GetTable<vPatientClinician>();
			}
		}

		public System.Data.Linq.Table<vPatientPcpPhysician> vPatientPcpPhysicians
		{
			get
			{
				return this.GetTable<vPatientPcpPhysician>();
			}
		}

		public System.Data.Linq.Table<vPatientSleepLab> vPatientSleepLabs
		{
			get
			{
				return this.GetTable<vPatientSleepLab>();
			}
		}

		public System.Data.Linq.Table<vPatientSleepPhysician> vPatientSleepPhysicians
		{
			get
			{
				return this.GetTable<vPatientSleepPhysician>();
			}
		}

		public System.Data.Linq.Table<vInternalOfficePatient> vInternalOfficePatients
		{
			get
			{
				return this.GetTable<vInternalOfficePatient>();
			}
		}

		public System.Data.Linq.Table<vInternalUserPatient> vInternalUserPatients
		{
			get
			{
				return this.GetTable<vInternalUserPatient>();
			}
		}

		public System.Data.Linq.Table<PatientCustomFieldExternal> PatientCustomFieldExternals
		{
			get
			{
				return this.GetTable<PatientCustomFieldExternal>();
			}
		}

		public System.Data.Linq.Table<vExternalCompanyPatient> vExternalCompanyPatients
		{
			get
			{
				return this.GetTable<vExternalCompanyPatient>();
			}
		}

		public System.Data.Linq.Table<vPatientDetail_ExternalOnly> vPatientDetail_ExternalOnlies
		{
			get
			{
				return this.GetTable<vPatientDetail_ExternalOnly>();
			}
		}

		public System.Data.Linq.Table<UnitModeTranslations> UnitModeTranslations
		{
			get
			{
				return this.GetTable<UnitModeTranslations>();
			}
		}

		public System.Data.Linq.Table<CompanyModem> CompanyModems
		{
			get
			{
				return this.GetTable<CompanyModem>();
			}
		}

		public System.Data.Linq.Table<ContactInformationTbl> ContactInformationTbls
		{
			get
			{
				return this.GetTable<ContactInformationTbl>();
			}
		}

		public System.Data.Linq.Table<UserTbl> UserTbls
		{
			get
			{
				return this.GetTable<UserTbl>();
			}
		}

		public System.Data.Linq.Table<PersonTbl> PersonTbls
		{
			get
			{
				return this.GetTable<PersonTbl>();
			}
		}

		public System.Data.Linq.Table<PersonRole> PersonRoles
		{
			get
			{
				return this.GetTable<PersonRole>();
			}
		}

		public System.Data.Linq.Table<DeviceTranslations> DeviceTranslations
		{
			get
			{
				return this.GetTable<DeviceTranslations>();
			}
		}
		
		/// <summary>
		/// IsComposable marks a table-valued function, so the returned IQueryable can be filtered
		/// or joined further and still run as one SQL statement.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.fnGetSearchPatients", IsComposable=true)]
		public IQueryable<fnGetSearchPatientsResult> fnGetSearchPatients([global::System.Data.Linq.Mapping.ParameterAttribute(Name="SearchType", DbType="VarChar(50)")] string searchType, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="Username", DbType="NVarChar(50)")] string username, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserCompanyID", DbType="SmallInt")] System.Nullable<short> userCompanyID)
		{
			// GetCurrentMethod hands LINQ to SQL this method's own attributes, which supply the
			// function name and each parameter's SQL name and type. A null userCompanyID is sent
			// as SQL NULL.
			return this.CreateMethodCallQuery<fnGetSearchPatientsResult>(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), searchType, username, userCompanyID);
		}
	}

	/// <summary>
	/// Links users and patients. Both columns are marked IsPrimaryKey, so a row is identified by
	/// the pair, for example UserID 5 together with PatientID 12.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UserPatients")]
	public class UserPatient : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name is raised for every change, so
		/// PropertyChanging listeners learn only that something on the object is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _UserID;
		
		private int _PatientID;
		
		public UserPatient()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				// Events fire only when the value actually differs, so assigning the current value
				// again raises nothing and marks no change.
				if ((this._UserID != value))
				{
					// Changing is raised before the field is written, so a listener can see the
					// old state. Changed then names the property after the write.
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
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
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			// With no subscribers the event field is null, so nothing is raised.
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
	}

	/// <summary>
	/// Gender lookup rows keyed by GenderID, each tied through two associations to the patient
	/// detail rows that share that GenderID.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vGenderTranslations")]
	public class vGenderTranslation : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private byte _GenderID;
		
		private short _Culture;
		
		private string _Description;
		
		private EntitySet<vPatientDetail> _vPatientDetails;

		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
		
		public vGenderTranslation()
		{
			// Each EntitySet gets the attach and detach methods below, which run when a row is
			// added to or removed from the set.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GenderID", DbType="TinyInt NOT NULL", IsPrimaryKey=true)]
		public byte GenderID
		{
			get
			{
				return this._GenderID;
			}
			set
			{
				if ((this._GenderID != value))
				{
					this.SendPropertyChanging();
					this._GenderID = value;
					this.SendPropertyChanged("GenderID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Culture", DbType="SmallInt NOT NULL")]
		public short Culture
		{
			get
			{
				return this._Culture;
			}
			set
			{
				if ((this._Culture != value))
				{
					this.SendPropertyChanging();
					this._Culture = value;
					this.SendPropertyChanged("Culture");
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false tells LINQ to SQL the column may not hold NULL, matching the NOT NULL
		/// DbType.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				// String != compares content, so setting an equal string from another instance
				// raises no events.
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vGenderTranslation_vPatientDetail", Storage="_vPatientDetails", ThisKey="GenderID", OtherKey="GenderID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assign replaces the set's contents with those of value instead of swapping the
				// EntitySet itself, so the attach and detach callbacks stay wired in.
				this._vPatientDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vGenderTranslation_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="GenderID", OtherKey="GenderID")]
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
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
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
		/// Signals a change on this object first, then points the added row's reference back here
		/// so both ends agree.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vGenderTranslation = this;
		}
		
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			// Removing a row from the set clears its reference, leaving that row with no gender
			// translation attached.
			entity.vGenderTranslation = null;
		}

		/// <summary>
		/// Same pairing for the external-only detail rows, which hold their own vGenderTranslation
		/// reference.
		/// </summary>
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vGenderTranslation = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vGenderTranslation = null;
		}
	}
}
#pragma warning restore 1591
