/*
 * Maps each row of dbo.vPatientDetailInternal to a LINQ to SQL entity identified by the pair
 * CompanyID and PatientID, and reports edits through INotifyPropertyChanging and
 * INotifyPropertyChanged. Most column properties follow one pattern: the setter ignores an equal
 * value, otherwise raises the changing event, stores the field and raises the changed event with
 * the property name. Eleven EntityRef fields back association properties to related entities, and
 * the scalar properties that serve as their keys refuse a new value once a related entity has been
 * loaded or assigned. Assigning an association does the reverse: it detaches this object from the
 * old entity's vPatientDetails collection and attaches it to the new one. It then copies the
 * related entity's key values straight into the backing fields, bypassing the guarded setters.
 */
namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	
	/// <summary>
	/// The mapping attribute binds this class to dbo.vPatientDetailInternal, so a DataContext reads
	/// rows of that table into instances and, through the two change interfaces, can track edits
	/// made to them afterwards.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vPatientDetailInternal")]
	public class vPatientDetail : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared argument object with an empty property name is reused for every
		/// PropertyChanging event, so listeners learn that some value is about to change but not
		/// which one; PropertyChanged, by contrast, builds new arguments carrying the name.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// _CompanyID and _PatientID together form the composite primary key; _CompanyID is also
		/// part of the key of seven associations, which is why so many association setters write
		/// it.
		/// </summary>
		private short _CompanyID;
		
		/// <summary>
		/// Second half of the primary key, also shared by the five associations that join on
		/// CompanyID and PatientID.
		/// </summary>
		private int _PatientID;
		
		private byte _CompanyTypeID;
		
		private string _PatientFirstName;
		
		private string _PatientMiddleName;
		
		private string _PatientLastName;
		
		private System.DateTime _SetupDate;
		
		private bool _Active;
		
		private string _Address1;
		
		private string _Address2;
		
		private string _City;
		
		private string _State;
		
		private string _PostalCode;
		
		private string _Country;
		
		private string _HomePhone;
		
		private string _AlternatePhone;
		
		private string _WorkPhone;
		
		private string _EMail;
		
		private string _BestTimeToContact;
		
		private System.Nullable<System.DateTime> _BirthDate;
		
		private byte _GenderID;
		
		private int _OfficeID;
		
		private System.Nullable<byte> _MaritalStatusID;
		
		private System.Nullable<int> _HumidifierID;
		
		private string _PatientReference;
		
		private int _SleepLabID;
		
		private int _SleepDrId;
		
		private int _ClinicianID;
		
		private System.Nullable<int> _InsuranceProviderID2;
		
		private string _DeviceMode;
		
		private System.Nullable<decimal> _PressureMin;
		
		private string _Device;
		
		private System.Nullable<decimal> _PressureMax;
		
		private string _Mask;
		
		private int _PCPID;
		
		private string _PrimaryInsuranceProviderName;
		
		private string _PrimaryInsurancePlanName;
		
		private string _CompanyName;
		
		private System.Nullable<byte> _EDIEntityJobStatusID;
		
		private System.Nullable<System.DateTime> _UsageAsOfDate;
		
		private System.Nullable<System.Guid> _CompanyGUID;
		
		private System.Guid _PersonGUID;
		
		private string _PatientUUID;
		
		private System.Nullable<byte> _UsagePercentage;
		
		private System.Nullable<byte> _UsageDays;
		
		private System.Nullable<bool> _BiLevelTrialCandidate;
		
		private string _DeviceSerialNumber;

        private bool _HasModem;

        private bool _HasPhoto;

        private byte _QuickScore;
		
		private short _UnitModeID;
		
		/// <summary>
		/// _ExternalCompanyID and _ExternalPatientID back the NullableCompanyID and
		/// NullablePatientID properties and are the key of the CompanyModem association only, kept
		/// apart from the primary-key fields.
		/// </summary>
		private System.Nullable<short> _ExternalCompanyID;
		
		private System.Nullable<int> _ExternalPatientID;
		
		private bool _PCMLink;
		
		private short _DeviceID;
		
		private System.Nullable<System.DateTime> _CMSComplianceDate;
		
		private string _CMSCompliance;
		
		/// <summary>
		/// Each EntityRef holds at most one related entity; its HasLoadedOrAssignedValue flag, not
		/// whether Entity is null, decides whether the matching key setters may still change their
		/// columns.
		/// </summary>
		private EntityRef<OfficeTbl> _OfficeTbl;
		
		private EntityRef<vGenderTranslation> _vGenderTranslation;
		
		private EntityRef<PatientCustomField> _PatientCustomField;
		
		private EntityRef<OfficeCustomField> _OfficeCustomField;
		
		private EntityRef<vPatientSleepPhysician> _vPatientSleepPhysician;
		
		private EntityRef<vPatientSleepLab> _vPatientSleepLab;
		
		private EntityRef<vPatientPcpPhysician> _vPatientPcpPhysician;
		
		private EntityRef<vPatientClinician> _vPatientClinician;
		
		/// <summary>
		/// Backing store for the UnitModeTranslations property; the association attribute names
		/// this field as its Storage, so the field and property names must stay in step with that
		/// attribute.
		/// </summary>
		private EntityRef<UnitModeTranslations> _UnitModeTranslation;
		
		/// <summary>
		/// Backing store for the CompanyModem property, named by the association attribute's
		/// Storage value; renaming it without updating the attribute breaks the mapping.
		/// </summary>
		private EntityRef<CompanyModem> _CompanyModem1;
		
		private EntityRef<DeviceTranslations> _DeviceTranslations;

        /// <summary>
        /// A DataContext tracking this object listens to PropertyChanging so it can keep the
        /// original values before the first edit; both events are raised only through the two
        /// protected Send methods at the end of the class.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every association starts as an empty EntityRef with nothing loaded or assigned, so an
        /// object built in code can have its key properties set freely until one of the association
        /// properties is first assigned or read with a loader attached.
        /// </summary>
        public vPatientDetail()
		{
			this._OfficeTbl = default(EntityRef<OfficeTbl>);
			this._vGenderTranslation = default(EntityRef<vGenderTranslation>);
			this._PatientCustomField = default(EntityRef<PatientCustomField>);
			this._OfficeCustomField = default(EntityRef<OfficeCustomField>);
			this._vPatientSleepPhysician = default(EntityRef<vPatientSleepPhysician>);
			this._vPatientSleepLab = default(EntityRef<vPatientSleepLab>);
			this._vPatientPcpPhysician = default(EntityRef<vPatientPcpPhysician>);
			this._vPatientClinician = default(EntityRef<vPatientClinician>);
			this._UnitModeTranslation = default(EntityRef<UnitModeTranslations>);
			this._CompanyModem1 = default(EntityRef<CompanyModem>);
			this._DeviceTranslations = default(EntityRef<DeviceTranslations>);
		}
		
		/// <summary>
		/// IsPrimaryKey marks CompanyID as one half of the identity the DataContext uses for this
		/// row; PatientID is the other half.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short CompanyID
		{
			get
			{
				return this._CompanyID;
			}
			set
			{
				// An equal value returns at once, so writing the current value never throws and
				// never raises events, even while associations are loaded.
				if ((this._CompanyID != value))
				{
					// CompanyID is in the key of seven associations (all but gender, unit mode,
					// modem and device), so once any of them holds an entity the column is frozen;
					// to move it, assign the association instead, which rewrites the field
					// directly.
					if (this._OfficeTbl.HasLoadedOrAssignedValue || this._PatientCustomField.HasLoadedOrAssignedValue || this._OfficeCustomField.HasLoadedOrAssignedValue || this._vPatientSleepPhysician.HasLoadedOrAssignedValue || this._vPatientSleepLab.HasLoadedOrAssignedValue || this._vPatientPcpPhysician.HasLoadedOrAssignedValue || this._vPatientClinician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// Changing is raised before the store and Changed after it, so a listener on
					// the first event still sees the old value; every setter in this class keeps
					// that order.
					this.SendPropertyChanging();
					this._CompanyID = value;
					this.SendPropertyChanged("CompanyID");
				}
			}
		}
		
		/// <summary>
		/// Second key column; together with CompanyID it must match the identity of the row the
		/// object was read from.
		/// </summary>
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
					// Only the five patient-keyed associations are checked; OfficeTbl and
					// OfficeCustomField join on OfficeID, not PatientID, so their state does not
					// block this setter.
					if (this._PatientCustomField.HasLoadedOrAssignedValue || this._vPatientSleepPhysician.HasLoadedOrAssignedValue || this._vPatientSleepLab.HasLoadedOrAssignedValue || this._vPatientPcpPhysician.HasLoadedOrAssignedValue || this._vPatientClinician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._PatientID = value;
					this.SendPropertyChanged("PatientID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyTypeID", DbType="TinyInt NOT NULL")]
		public byte CompanyTypeID
		{
			get
			{
				return this._CompanyTypeID;
			}
			set
			{
				if ((this._CompanyTypeID != value))
				{
					this.SendPropertyChanging();
					this._CompanyTypeID = value;
					this.SendPropertyChanged("CompanyTypeID");
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false marks the column as required in the mapping, but the setter itself
		/// accepts null; the comparison uses string value equality, so assigning an equal copy of
		/// the current name raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientFirstName", DbType="NVarChar(25) NOT NULL", CanBeNull=false)]
		public string PatientFirstName
		{
			get
			{
				return this._PatientFirstName;
			}
			set
			{
				if ((this._PatientFirstName != value))
				{
					this.SendPropertyChanging();
					this._PatientFirstName = value;
					this.SendPropertyChanged("PatientFirstName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientMiddleName", DbType="NVarChar(25)")]
		public string PatientMiddleName
		{
			get
			{
				return this._PatientMiddleName;
			}
			set
			{
				if ((this._PatientMiddleName != value))
				{
					this.SendPropertyChanging();
					this._PatientMiddleName = value;
					this.SendPropertyChanged("PatientMiddleName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientLastName", DbType="NVarChar(25) NOT NULL", CanBeNull=false)]
		public string PatientLastName
		{
			get
			{
				return this._PatientLastName;
			}
			set
			{
				if ((this._PatientLastName != value))
				{
					this.SendPropertyChanging();
					this._PatientLastName = value;
					this.SendPropertyChanged("PatientLastName");
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime keeps only minute precision and a narrower range than System.DateTime, so
		/// seconds set here do not survive a round trip through the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SetupDate", DbType="SmallDateTime NOT NULL")]
		public System.DateTime SetupDate
		{
			get
			{
				return this._SetupDate;
			}
			set
			{
				if ((this._SetupDate != value))
				{
					this.SendPropertyChanging();
					this._SetupDate = value;
					this.SendPropertyChanged("SetupDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Active", DbType="Bit NOT NULL")]
		public bool Active
		{
			get
			{
				return this._Active;
			}
			set
			{
				if ((this._Active != value))
				{
					this.SendPropertyChanging();
					this._Active = value;
					this.SendPropertyChanged("Active");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address1", DbType="NVarChar(100)")]
		public string Address1
		{
			get
			{
				return this._Address1;
			}
			set
			{
				if ((this._Address1 != value))
				{
					this.SendPropertyChanging();
					this._Address1 = value;
					this.SendPropertyChanged("Address1");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Address2", DbType="NVarChar(100)")]
		public string Address2
		{
			get
			{
				return this._Address2;
			}
			set
			{
				if ((this._Address2 != value))
				{
					this.SendPropertyChanging();
					this._Address2 = value;
					this.SendPropertyChanged("Address2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="NVarChar(100)")]
		public string City
		{
			get
			{
				return this._City;
			}
			set
			{
				if ((this._City != value))
				{
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="NVarChar(50)")]
		public string State
		{
			get
			{
				return this._State;
			}
			set
			{
				if ((this._State != value))
				{
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostalCode", DbType="NVarChar(25)")]
		public string PostalCode
		{
			get
			{
				return this._PostalCode;
			}
			set
			{
				if ((this._PostalCode != value))
				{
					this.SendPropertyChanging();
					this._PostalCode = value;
					this.SendPropertyChanged("PostalCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Country", DbType="NVarChar(50)")]
		public string Country
		{
			get
			{
				return this._Country;
			}
			set
			{
				if ((this._Country != value))
				{
					this.SendPropertyChanging();
					this._Country = value;
					this.SendPropertyChanged("Country");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HomePhone", DbType="NVarChar(25)")]
		public string HomePhone
		{
			get
			{
				return this._HomePhone;
			}
			set
			{
				if ((this._HomePhone != value))
				{
					this.SendPropertyChanging();
					this._HomePhone = value;
					this.SendPropertyChanged("HomePhone");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AlternatePhone", DbType="NVarChar(25)")]
		public string AlternatePhone
		{
			get
			{
				return this._AlternatePhone;
			}
			set
			{
				if ((this._AlternatePhone != value))
				{
					this.SendPropertyChanging();
					this._AlternatePhone = value;
					this.SendPropertyChanged("AlternatePhone");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WorkPhone", DbType="NVarChar(25)")]
		public string WorkPhone
		{
			get
			{
				return this._WorkPhone;
			}
			set
			{
				if ((this._WorkPhone != value))
				{
					this.SendPropertyChanging();
					this._WorkPhone = value;
					this.SendPropertyChanged("WorkPhone");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EMail", DbType="NVarChar(100)")]
		public string EMail
		{
			get
			{
				return this._EMail;
			}
			set
			{
				if ((this._EMail != value))
				{
					this.SendPropertyChanging();
					this._EMail = value;
					this.SendPropertyChanged("EMail");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BestTimeToContact", DbType="NVarChar(25)")]
		public string BestTimeToContact
		{
			get
			{
				return this._BestTimeToContact;
			}
			set
			{
				if ((this._BestTimeToContact != value))
				{
					this.SendPropertyChanging();
					this._BestTimeToContact = value;
					this.SendPropertyChanged("BestTimeToContact");
				}
			}
		}
		
		/// <summary>
		/// Nullable comparison treats two nulls as equal, so clearing an already empty birth date
		/// raises nothing, while null against any date counts as a change and raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BirthDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> BirthDate
		{
			get
			{
				return this._BirthDate;
			}
			set
			{
				if ((this._BirthDate != value))
				{
					this.SendPropertyChanging();
					this._BirthDate = value;
					this.SendPropertyChanged("BirthDate");
				}
			}
		}
		
		/// <summary>
		/// GenderID is the sole key of vGenderTranslation; once that translation is loaded or
		/// assigned, only the same value can be written here without an exception.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GenderID", DbType="TinyInt")]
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
					if (this._vGenderTranslation.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._GenderID = value;
					this.SendPropertyChanged("GenderID");
				}
			}
		}
		
		/// <summary>
		/// OfficeID is shared by OfficeTbl and OfficeCustomField, which both join on CompanyID plus
		/// OfficeID, so either one holding an entity freezes this column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeID", DbType="Int NOT NULL")]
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
					// Both office associations are checked because either one's key includes
					// OfficeID; changing it under a loaded reference would leave the reference
					// pointing at a different office than the key says.
					if (this._OfficeTbl.HasLoadedOrAssignedValue || this._OfficeCustomField.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OfficeID = value;
					this.SendPropertyChanged("OfficeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaritalStatusID", DbType="TinyInt")]
		public System.Nullable<byte> MaritalStatusID
		{
			get
			{
				return this._MaritalStatusID;
			}
			set
			{
				if ((this._MaritalStatusID != value))
				{
					this.SendPropertyChanging();
					this._MaritalStatusID = value;
					this.SendPropertyChanged("MaritalStatusID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HumidifierID", DbType="Int")]
		public System.Nullable<int> HumidifierID
		{
			get
			{
				return this._HumidifierID;
			}
			set
			{
				if ((this._HumidifierID != value))
				{
					this.SendPropertyChanging();
					this._HumidifierID = value;
					this.SendPropertyChanged("HumidifierID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientReference", DbType="NVarChar(50)")]
		public string PatientReference
		{
			get
			{
				return this._PatientReference;
			}
			set
			{
				if ((this._PatientReference != value))
				{
					this.SendPropertyChanging();
					this._PatientReference = value;
					this.SendPropertyChanged("PatientReference");
				}
			}
		}
		
		/// <summary>
		/// SleepLabID, SleepDrId, ClinicianID and PCPID appear in no association key here (the lab,
		/// physician and clinician associations join on CompanyID and PatientID), so their setters
		/// carry no foreign-key guard and never throw.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SleepLabID", DbType="Int NOT NULL")]
		public int SleepLabID
		{
			get
			{
				return this._SleepLabID;
			}
			set
			{
				if ((this._SleepLabID != value))
				{
					this.SendPropertyChanging();
					this._SleepLabID = value;
					this.SendPropertyChanged("SleepLabID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SleepDrId", DbType="Int NOT NULL")]
		public int SleepDrId
		{
			get
			{
				return this._SleepDrId;
			}
			set
			{
				if ((this._SleepDrId != value))
				{
					this.SendPropertyChanging();
					this._SleepDrId = value;
					this.SendPropertyChanged("SleepDrId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ClinicianID", DbType="Int NOT NULL")]
		public int ClinicianID
		{
			get
			{
				return this._ClinicianID;
			}
			set
			{
				if ((this._ClinicianID != value))
				{
					this.SendPropertyChanging();
					this._ClinicianID = value;
					this.SendPropertyChanged("ClinicianID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InsuranceProviderID2", DbType="Int")]
		public System.Nullable<int> InsuranceProviderID2
		{
			get
			{
				return this._InsuranceProviderID2;
			}
			set
			{
				if ((this._InsuranceProviderID2 != value))
				{
					this.SendPropertyChanging();
					this._InsuranceProviderID2 = value;
					this.SendPropertyChanged("InsuranceProviderID2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceMode", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string DeviceMode
		{
			get
			{
				return this._DeviceMode;
			}
			set
			{
				if ((this._DeviceMode != value))
				{
					this.SendPropertyChanging();
					this._DeviceMode = value;
					this.SendPropertyChanged("DeviceMode");
				}
			}
		}
		
		/// <summary>
		/// Decimal(5,1) holds up to four digits before the point and one after, for example 12.5;
		/// the setter does no range or scale check of its own.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PressureMin", DbType="Decimal(5,1)")]
		public System.Nullable<decimal> PressureMin
		{
			get
			{
				return this._PressureMin;
			}
			set
			{
				if ((this._PressureMin != value))
				{
					this.SendPropertyChanging();
					this._PressureMin = value;
					this.SendPropertyChanged("PressureMin");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Device", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Device
		{
			get
			{
				return this._Device;
			}
			set
			{
				if ((this._Device != value))
				{
					this.SendPropertyChanging();
					this._Device = value;
					this.SendPropertyChanged("Device");
				}
			}
		}
		
		/// <summary>
		/// Same column type as PressureMin; nothing in this class requires PressureMax to be at
		/// least PressureMin, each setter changes only its own field.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PressureMax", DbType="Decimal(5,1)")]
		public System.Nullable<decimal> PressureMax
		{
			get
			{
				return this._PressureMax;
			}
			set
			{
				if ((this._PressureMax != value))
				{
					this.SendPropertyChanging();
					this._PressureMax = value;
					this.SendPropertyChanged("PressureMax");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Mask", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Mask
		{
			get
			{
				return this._Mask;
			}
			set
			{
				if ((this._Mask != value))
				{
					this.SendPropertyChanging();
					this._Mask = value;
					this.SendPropertyChanged("Mask");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PCPID", DbType="Int NOT NULL")]
		public int PCPID
		{
			get
			{
				return this._PCPID;
			}
			set
			{
				if ((this._PCPID != value))
				{
					this.SendPropertyChanging();
					this._PCPID = value;
					this.SendPropertyChanged("PCPID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrimaryInsuranceProviderName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string PrimaryInsuranceProviderName
		{
			get
			{
				return this._PrimaryInsuranceProviderName;
			}
			set
			{
				if ((this._PrimaryInsuranceProviderName != value))
				{
					this.SendPropertyChanging();
					this._PrimaryInsuranceProviderName = value;
					this.SendPropertyChanged("PrimaryInsuranceProviderName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrimaryInsurancePlanName", DbType="NVarChar(50)")]
		public string PrimaryInsurancePlanName
		{
			get
			{
				return this._PrimaryInsurancePlanName;
			}
			set
			{
				if ((this._PrimaryInsurancePlanName != value))
				{
					this.SendPropertyChanging();
					this._PrimaryInsurancePlanName = value;
					this.SendPropertyChanged("PrimaryInsurancePlanName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string CompanyName
		{
			get
			{
				return this._CompanyName;
			}
			set
			{
				if ((this._CompanyName != value))
				{
					this.SendPropertyChanging();
					this._CompanyName = value;
					this.SendPropertyChanged("CompanyName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EDIEntityJobStatusID", DbType="TinyInt")]
		public System.Nullable<byte> EDIEntityJobStatusID
		{
			get
			{
				return this._EDIEntityJobStatusID;
			}
			set
			{
				if ((this._EDIEntityJobStatusID != value))
				{
					this.SendPropertyChanging();
					this._EDIEntityJobStatusID = value;
					this.SendPropertyChanged("EDIEntityJobStatusID");
				}
			}
		}
		
		/// <summary>
		/// The Date column type stores no time of day, so only the date part of a value set here is
		/// kept in the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UsageAsOfDate", DbType="Date")]
		public System.Nullable<System.DateTime> UsageAsOfDate
		{
			get
			{
				return this._UsageAsOfDate;
			}
			set
			{
				if ((this._UsageAsOfDate != value))
				{
					this.SendPropertyChanging();
					this._UsageAsOfDate = value;
					this.SendPropertyChanged("UsageAsOfDate");
				}
			}
		}
		
		/// <summary>
		/// Nullable, unlike PersonGUID below; the Nullable comparison means null to null is no
		/// change, while null to any Guid raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyGUID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> CompanyGUID
		{
			get
			{
				return this._CompanyGUID;
			}
			set
			{
				if ((this._CompanyGUID != value))
				{
					this.SendPropertyChanging();
					this._CompanyGUID = value;
					this.SendPropertyChanged("CompanyGUID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PersonGUID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid PersonGUID
		{
			get
			{
				return this._PersonGUID;
			}
			set
			{
				if ((this._PersonGUID != value))
				{
					this.SendPropertyChanging();
					this._PersonGUID = value;
					this.SendPropertyChanged("PersonGUID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientUUID", DbType="NVarChar(40) NOT NULL", CanBeNull=false)]
		public string PatientUUID
		{
			get
			{
				return this._PatientUUID;
			}
			set
			{
				if ((this._PatientUUID != value))
				{
					this.SendPropertyChanging();
					this._PatientUUID = value;
					this.SendPropertyChanged("PatientUUID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UsagePercentage", DbType="TinyInt")]
		public System.Nullable<byte> UsagePercentage
		{
			get
			{
				return this._UsagePercentage;
			}
			set
			{
				if ((this._UsagePercentage != value))
				{
					this.SendPropertyChanging();
					this._UsagePercentage = value;
					this.SendPropertyChanged("UsagePercentage");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UsageDays", DbType="TinyInt")]
		public System.Nullable<byte> UsageDays
		{
			get
			{
				return this._UsageDays;
			}
			set
			{
				if ((this._UsageDays != value))
				{
					this.SendPropertyChanging();
					this._UsageDays = value;
					this.SendPropertyChanged("UsageDays");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BiLevelTrialCandidate", DbType="Bit")]
		public System.Nullable<bool> BiLevelTrialCandidate
		{
			get
			{
				return this._BiLevelTrialCandidate;
			}
			set
			{
				// Three states are possible: true, false and null; moving from null to false
				// counts as a change because the Nullable comparison does not treat null as false.
				if ((this._BiLevelTrialCandidate != value))
				{
					this.SendPropertyChanging();
					this._BiLevelTrialCandidate = value;
					this.SendPropertyChanged("BiLevelTrialCandidate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceSerialNumber", DbType="NVarChar(25)")]
		public string DeviceSerialNumber
		{
			get
			{
				return this._DeviceSerialNumber;
			}
			set
			{
				if ((this._DeviceSerialNumber != value))
				{
					this.SendPropertyChanging();
					this._DeviceSerialNumber = value;
					this.SendPropertyChanged("DeviceSerialNumber");
				}
			}
		}

        /// <summary>
        /// Plain Bit column with no association behind it, so the setter only compares, stores and
        /// notifies.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_HasModem", DbType = "Bit NOT NULL")]
        public bool HasModem
        {
            get
            {
                return this._HasModem;
            }
            set
            {
                if ((this._HasModem != value))
                {
                    this.SendPropertyChanging();
                    this._HasModem = value;
                    this.SendPropertyChanged("HasModem");
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasPhoto", DbType="BIT NOT NULL")]
        public bool HasPhoto
		{
			get
			{
				return this._HasPhoto;
			}
			set
			{
				if ((this._HasPhoto != value))
				{
					this.SendPropertyChanging();
					this._HasPhoto = value;
					this.SendPropertyChanged("HasPhoto");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QuickScore", DbType="TinyInt NULL")]
        public byte QuickScore
		{
			get
			{
				return this._QuickScore;
			}
			set
			{
				if ((this._QuickScore != value))
				{
					this.SendPropertyChanging();
					this._QuickScore = value;
					this.SendPropertyChanged("QuickScore");
				}
			}
		}
		
		/// <summary>
		/// UnitModeID is the only key of UnitModeTranslations; after that entity is loaded or
		/// assigned, a different value throws ForeignKeyReferenceAlreadyHasValueException.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UnitModeID", DbType="SmallInt NULL")]
		public short UnitModeID
		{
			get
			{
				return this._UnitModeID;
			}
			set
			{
				if ((this._UnitModeID != value))
				{
					if (this._UnitModeTranslation.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UnitModeID = value;
					this.SendPropertyChanged("UnitModeID");
				}
			}
		}
		
		/// <summary>
		/// The property name differs from its backing field _ExternalCompanyID; the CompanyModem
		/// association refers to it by this property name in ThisKey, and the changed event also
		/// reports NullableCompanyID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalCompanyID", DbType="SmallInt  NULL")]
		public System.Nullable<short> NullableCompanyID
		{
			get
			{
				return this._ExternalCompanyID;
			}
			set
			{
				if ((this._ExternalCompanyID != value))
				{
					// Both halves of the modem key check the same EntityRef, so after CompanyModem
					// is loaded neither half can change alone; reassigning CompanyModem moves both
					// at once.
					if (this._CompanyModem1.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ExternalCompanyID = value;
					this.SendPropertyChanged("NullableCompanyID");
				}
			}
		}
		
		/// <summary>
		/// Second half of the modem key, stored in _ExternalPatientID and independent of the
		/// primary-key field _PatientID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalPatientID", DbType="Int  NULL")]
		public System.Nullable<int> NullablePatientID
		{
			get
			{
				return this._ExternalPatientID;
			}
			set
			{
				if ((this._ExternalPatientID != value))
				{
					if (this._CompanyModem1.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ExternalPatientID = value;
					this.SendPropertyChanged("NullablePatientID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PCMLink", DbType="BIT NOT NULL")]
		public bool PCMLink
		{
			get
			{
				return this._PCMLink;
			}
			set
			{
				if ((this._PCMLink != value))
				{
					this.SendPropertyChanging();
					this._PCMLink = value;
					this.SendPropertyChanged("PCMLink");
				}
			}
		}
		
		/// <summary>
		/// DeviceID is the only key of DeviceTranslations and is guarded by that reference alone.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeviceID", DbType="SmallInt")]
		public short DeviceID
		{
			get
			{
				return this._DeviceID;
			}
			set
			{
				if ((this._DeviceID != value))
				{
					if (this._DeviceTranslations.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._DeviceID = value;
					this.SendPropertyChanged("DeviceID");
				}
			}
		}
		
		/// <summary>
		/// Nullable and stored as SmallDateTime, so a value set here keeps only minute precision.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CMSComplianceDate", DbType="SmallDateTime")]
		public System.Nullable<System.DateTime> CMSComplianceDate
		{
			get
			{
				return this._CMSComplianceDate;
			}
			set
			{
				if ((this._CMSComplianceDate != value))
				{
					this.SendPropertyChanging();
					this._CMSComplianceDate = value;
					this.SendPropertyChanged("CMSComplianceDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CMSCompliance", DbType="NVarChar(50)")]
		public string CMSCompliance
		{
			get
			{
				return this._CMSCompliance;
			}
			set
			{
				if ((this._CMSCompliance != value))
				{
					this.SendPropertyChanging();
					this._CMSCompliance = value;
					this.SendPropertyChanged("CMSCompliance");
				}
			}
		}
		
		/// <summary>
		/// Joins on the pair CompanyID, OfficeID; IsForeignKey=true makes this side own those
		/// columns, so the setter below keeps them equal to the keys of the office it holds.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeTbl_vPatientDetail", Storage="_OfficeTbl", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID", IsForeignKey=true)]
		public OfficeTbl OfficeTbl
		{
			get
			{
				// Reading Entity can trigger a deferred load when a DataContext supplied a loader;
				// after that HasLoadedOrAssignedValue is true and the CompanyID and OfficeID
				// setters reject new values.
				return this._OfficeTbl.Entity;
			}
			set
			{
				// Reading the current entity first also forces any pending deferred load, so
				// previousValue is the office actually related before the replacement.
				OfficeTbl previousValue = this._OfficeTbl.Entity;
				// The second test lets an assignment run even when it equals the current value if
				// nothing was loaded or assigned yet; for example, assigning null to a fresh
				// object still runs, sets CompanyID and OfficeID to 0 and marks the reference as
				// assigned.
				if (((previousValue != value) 
							|| (this._OfficeTbl.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the removal so that, if removing this
						// object from the old office's vPatientDetails collection sets this
						// property back to null, the guard above finds an equal, assigned value
						// and stops instead of recursing.
						this._OfficeTbl.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._OfficeTbl.Entity = value;
					if ((value != null))
					{
						// Adding to the new entity's collection keeps both ends of the
						// relationship in step; if that collection in turn assigns this property,
						// the value already matches and the guard ends the loop.
						value.vPatientDetails.Add(this);
						// Keys go into the fields, not through CompanyID and OfficeID, because
						// those setters would throw now that the reference holds a value; as a
						// result no changed event is raised for the key properties, only for
						// OfficeTbl. Example: an office with CompanyID 3 and OfficeID 12 leaves
						// _CompanyID 3 and _OfficeID 12.
						this._CompanyID = value.CompanyID;
						this._OfficeID = value.OfficeID;
					}
					else
					{
						// Clearing the association resets both keys to 0, which also changes the
						// primary-key field _CompanyID that the other company-keyed associations
						// share.
						this._CompanyID = default(short);
						this._OfficeID = default(int);
					}
					this.SendPropertyChanged("OfficeTbl");
				}
			}
		}
		
		/// <summary>
		/// Joins on GenderID alone, so this is the only association whose setter leaves the
		/// primary-key fields untouched apart from CompanyModem, UnitModeTranslations and
		/// DeviceTranslations.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vGenderTranslation_vPatientDetail", Storage="_vGenderTranslation", ThisKey="GenderID", OtherKey="GenderID", IsForeignKey=true)]
		public vGenderTranslation vGenderTranslation
		{
			get
			{
				return this._vGenderTranslation.Entity;
			}
			set
			{
				vGenderTranslation previousValue = this._vGenderTranslation.Entity;
				if (((previousValue != value) 
							|| (this._vGenderTranslation.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._vGenderTranslation.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._vGenderTranslation.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// Only GenderID follows the gender entity; for example a translation with
						// GenderID 2 sets _GenderID to 2 and leaves every other key as it was.
						this._GenderID = value.GenderID;
					}
					else
					{
						this._GenderID = default(byte);
					}
					this.SendPropertyChanged("vGenderTranslation");
				}
			}
		}
		
		/// <summary>
		/// Joins on the full primary key, CompanyID plus PatientID, with identically named columns
		/// on the custom-field entity.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PatientCustomField_vPatientDetail", Storage="_PatientCustomField", ThisKey="CompanyID,PatientID", OtherKey="CompanyID,PatientID", IsForeignKey=true)]
		public PatientCustomField PatientCustomField
		{
			get
			{
				return this._PatientCustomField.Entity;
			}
			set
			{
				PatientCustomField previousValue = this._PatientCustomField.Entity;
				if (((previousValue != value) 
							|| (this._PatientCustomField.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._PatientCustomField.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._PatientCustomField.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// This association rewrites both primary-key fields in memory, so
						// assigning a custom-field entity for another patient changes the identity
						// values this object carries as well as the reference.
						this._CompanyID = value.CompanyID;
						this._PatientID = value.PatientID;
					}
					else
					{
						this._CompanyID = default(short);
						this._PatientID = default(int);
					}
					this.SendPropertyChanged("PatientCustomField");
				}
			}
		}
		
		/// <summary>
		/// Uses the same CompanyID, OfficeID key as OfficeTbl, so assigning either association
		/// overwrites the key fields the other one relies on.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeCustomField_vPatientDetail", Storage="_OfficeCustomField", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID", IsForeignKey=true)]
		public OfficeCustomField OfficeCustomField
		{
			get
			{
				return this._OfficeCustomField.Entity;
			}
			set
			{
				OfficeCustomField previousValue = this._OfficeCustomField.Entity;
				if (((previousValue != value) 
							|| (this._OfficeCustomField.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._OfficeCustomField.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._OfficeCustomField.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						this._CompanyID = value.CompanyID;
						this._OfficeID = value.OfficeID;
					}
					else
					{
						this._CompanyID = default(short);
						this._OfficeID = default(int);
					}
					this.SendPropertyChanged("OfficeCustomField");
				}
			}
		}
		
		/// <summary>
		/// On the physician entity the company half of the key is SleepPhysCompanyID, so CompanyID
		/// here is matched against that column, not one named CompanyID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepPhysician_vPatientDetail", Storage="_vPatientSleepPhysician", ThisKey="CompanyID,PatientID", OtherKey="SleepPhysCompanyID,PatientID", IsForeignKey=true)]
		public vPatientSleepPhysician vPatientSleepPhysician
		{
			get
			{
				return this._vPatientSleepPhysician.Entity;
			}
			set
			{
				vPatientSleepPhysician previousValue = this._vPatientSleepPhysician.Entity;
				if (((previousValue != value) 
							|| (this._vPatientSleepPhysician.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._vPatientSleepPhysician.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._vPatientSleepPhysician.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// Because _CompanyID is shared, assigning a physician entity with
						// SleepPhysCompanyID 5 sets _CompanyID to 5 even if OfficeTbl was loaded
						// for company 3; this setter does not touch or reload the other
						// references.
						this._CompanyID = value.SleepPhysCompanyID;
						this._PatientID = value.PatientID;
					}
					else
					{
						this._CompanyID = default(short);
						this._PatientID = default(int);
					}
					this.SendPropertyChanged("vPatientSleepPhysician");
				}
			}
		}
		
		/// <summary>
		/// Same shape as the physician link, with the company half named SleepLabCompanyID on the
		/// lab entity; SleepLabID plays no part in this join.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepLab_vPatientDetail", Storage="_vPatientSleepLab", ThisKey="CompanyID,PatientID", OtherKey="SleepLabCompanyID,PatientID", IsForeignKey=true)]
		public vPatientSleepLab vPatientSleepLab
		{
			get
			{
				return this._vPatientSleepLab.Entity;
			}
			set
			{
				vPatientSleepLab previousValue = this._vPatientSleepLab.Entity;
				if (((previousValue != value) 
							|| (this._vPatientSleepLab.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._vPatientSleepLab.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._vPatientSleepLab.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// The lab entity's company column is copied into the shared company key,
						// with the same effect on the other associations as the physician setter
						// above.
						this._CompanyID = value.SleepLabCompanyID;
						this._PatientID = value.PatientID;
					}
					else
					{
						this._CompanyID = default(short);
						this._PatientID = default(int);
					}
					this.SendPropertyChanged("vPatientSleepLab");
				}
			}
		}
		
		/// <summary>
		/// The company half of this key is PCPCompanyID on the other entity; PCPID is not part of
		/// the join.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientPcpPhysician_vPatientDetail", Storage="_vPatientPcpPhysician", ThisKey="CompanyID,PatientID", OtherKey="PCPCompanyID,PatientID", IsForeignKey=true)]
		public vPatientPcpPhysician vPatientPcpPhysician
		{
			get
			{
				return this._vPatientPcpPhysician.Entity;
			}
			set
			{
				vPatientPcpPhysician previousValue = this._vPatientPcpPhysician.Entity;
				if (((previousValue != value) 
							|| (this._vPatientPcpPhysician.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._vPatientPcpPhysician.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._vPatientPcpPhysician.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// Copies PCPCompanyID into the shared company field, again without raising
						// a changed event for CompanyID itself.
						this._CompanyID = value.PCPCompanyID;
						this._PatientID = value.PatientID;
					}
					else
					{
						this._CompanyID = default(short);
						this._PatientID = default(int);
					}
					this.SendPropertyChanged("vPatientPcpPhysician");
				}
			}
		}
		
		/// <summary>
		/// The company half is ClinCompanyID on the clinician entity; ClinicianID is not part of
		/// the join.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientClinician_vPatientDetail", Storage="_vPatientClinician", ThisKey="CompanyID,PatientID", OtherKey="ClinCompanyID,PatientID", IsForeignKey=true)]
		public vPatientClinician vPatientClinician
		{
			get
			{
				return this._vPatientClinician.Entity;
			}
			set
			{
				vPatientClinician previousValue = this._vPatientClinician.Entity;
				if (((previousValue != value) 
							|| (this._vPatientClinician.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._vPatientClinician.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._vPatientClinician.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// Copies ClinCompanyID into the shared company field, so the last of these
						// five associations assigned decides the value _CompanyID holds.
						this._CompanyID = value.ClinCompanyID;
						this._PatientID = value.PatientID;
					}
					else
					{
						this._CompanyID = default(short);
						this._PatientID = default(int);
					}
					this.SendPropertyChanged("vPatientClinician");
				}
			}
		}
		
		/// <summary>
		/// Joins UnitModeID on both sides; the property name is plural while its backing field
		/// _UnitModeTranslation is singular, as the Storage value requires.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UnitModeTranslations_vPatientDetail", Storage="_UnitModeTranslation", ThisKey="UnitModeID", OtherKey="UnitModeID", IsForeignKey=true)]
		public UnitModeTranslations UnitModeTranslations
		{
			get
			{
				return this._UnitModeTranslation.Entity;
			}
			set
			{
				UnitModeTranslations previousValue = this._UnitModeTranslation.Entity;
				if (((previousValue != value) 
							|| (this._UnitModeTranslation.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._UnitModeTranslation.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._UnitModeTranslation.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// UnitModeID is the only key field touched; for a translation with
						// UnitModeID 4, _UnitModeID becomes 4 and clearing the reference resets it
						// to 0.
						this._UnitModeID = value.UnitModeID;
					}
					else
					{
						this._UnitModeID = default(short);
					}
					this.SendPropertyChanged("UnitModeTranslations");
				}
			}
		}
		
		/// <summary>
		/// ThisKey names the properties NullableCompanyID and NullablePatientID, whose storage is
		/// the _External fields, and joins them to CompanyID and PatientID on the modem entity;
		/// this is the only association that does not use the primary-key fields.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CompanyModem_vPatientDetail", Storage="_CompanyModem1", ThisKey="NullableCompanyID,NullablePatientID", OtherKey="CompanyID,PatientID", IsForeignKey=true)]
		public CompanyModem CompanyModem
		{
			get
			{
				return this._CompanyModem1.Entity;
			}
			set
			{
				CompanyModem previousValue = this._CompanyModem1.Entity;
				if (((previousValue != value) 
							|| (this._CompanyModem1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._CompanyModem1.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._CompanyModem1.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// The modem's values go into the nullable fields, leaving the primary-key
						// fields _CompanyID and _PatientID unchanged.
						this._ExternalCompanyID = value.CompanyID;
						this._ExternalPatientID = value.PatientID;
					}
					else
					{
						// Clearing sets both fields to null rather than 0, since they are
						// nullable, so an unlinked object carries no modem key at all.
						this._ExternalCompanyID = default(Nullable<short>);
						this._ExternalPatientID = default(Nullable<int>);
					}
					this.SendPropertyChanged("CompanyModem");
				}
			}
		}
		
		/// <summary>
		/// Joins DeviceID on both sides, guarded by the DeviceID setter's check of this same
		/// EntityRef.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DeviceTranslations_vPatientDetail", Storage="_DeviceTranslations", ThisKey="DeviceID", OtherKey="DeviceID", IsForeignKey=true)]
		public DeviceTranslations DeviceTranslations
		{
			get
			{
				return this._DeviceTranslations.Entity;
			}
			set
			{
				DeviceTranslations previousValue = this._DeviceTranslations.Entity;
				if (((previousValue != value) 
							|| (this._DeviceTranslations.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._DeviceTranslations.Entity = null;
						previousValue.vPatientDetails.Remove(this);
					}
					this._DeviceTranslations.Entity = value;
					if ((value != null))
					{
						value.vPatientDetails.Add(this);
						// Only DeviceID follows the device entity; clearing the reference resets
						// it to 0.
						this._DeviceID = value.DeviceID;
					}
					else
					{
						this._DeviceID = default(short);
					}
					this.SendPropertyChanged("DeviceTranslations");
				}
			}
		}
		
		/// <summary>
		/// Every guarded and plain setter calls this before writing its field, so a tracking
		/// DataContext can copy old values first; an override must keep raising the event before
		/// the write for that to hold.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			// The null test avoids calling an empty delegate when nothing has subscribed to the
			// event.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new argument object carrying the property name is built on each call; association
		/// setters pass the association's name, not the names of the key fields they also rewrite,
		/// so listeners bound to those keys see no change.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
