/*
 * Maps one row of the dbo.vPatientDetailExternal view to a change-tracked object for LINQ to SQL,
 * keyed by the pair CompanyID and PatientID. Every scalar property follows one setter path: if the
 * value is equal it returns; otherwise it calls the partial Changing hook, raises
 * PropertyChanging, stores the field, raises PropertyChanged with the property name, and then
 * calls the partial Changed hook. Eleven EntityRef fields link the row to related objects. Their
 * setters keep both sides in step by moving this object between the related objects'
 * vPatientDetail_ExternalOnlies collections and copying key values straight into the backing
 * fields. Key columns that feed a loaded or assigned association refuse any real change through
 * their own setter, so a key cannot drift away from the object it found. CompanyID is shared by
 * seven of these associations, so assigning any one of them rewrites a key the others also read.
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vPatientDetailExternal")]
	public partial class vPatientDetail_ExternalOnly : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Every PropertyChanging raise in this class uses this one instance. The empty property
		/// name tells listeners only that something is about to change, not what, and reusing a
		/// static instance avoids an allocation on each setter call. LINQ to SQL's change tracker
		/// listens for this event so it can copy the original values before the first edit.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// First half of the composite primary key. Seven associations use it in their ThisKey. The
		/// CompanyID setter therefore checks all seven before allowing a change, and any of those
		/// association setters may overwrite this field directly.
		/// </summary>
		private short _CompanyID;
		
		/// <summary>
		/// Second half of the primary key. Five associations pair it with CompanyID: external
		/// company patient, sleep physician, PCP physician, clinician and sleep lab. Their setters
		/// write it directly, and the PatientID setter checks each of them.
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
		
		/// <summary>
		/// Key read by the vGenderTranslation association. That association's setter writes here
		/// directly, and the GenderID setter refuses real changes once the association holds a
		/// value.
		/// </summary>
		private byte _GenderID;
		
		/// <summary>
		/// Paired with CompanyID to reach both OfficeCustomField and OfficeTbl, so either of those
		/// association setters can rewrite it.
		/// </summary>
		private int _OfficeID;
		
		private System.Nullable<byte> _MaritalStatusID;
		
		private System.Nullable<int> _HumidifierID;
		
		private string _PatientReference;
		
		/// <summary>
		/// This id, the next two and _PCPID are not keys of any association declared in this class.
		/// The sleep lab, sleep physician, clinician and PCP views are reached through CompanyID
		/// and PatientID instead, so the setters for these four ids carry no foreign-key guard.
		/// </summary>
		private int _SleepLabID;
		
		private int _SleepDrId;
		
		private int _ClinicianID;
		
		private System.Nullable<int> _InsuranceProviderID2;
		
		private string _DeviceMode;
		
		/// <summary>
		/// A Decimal(5,1) column holds at most four digits before the point and one after, so
		/// 9999.9 is the largest value that fits. The setter neither rounds nor range-checks, so
		/// 12.34 is kept as 12.34 in the object.
		/// </summary>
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
		
		/// <summary>
		/// Key for the UnitModeTranslations association. That association's setter writes it
		/// directly, and its own setter is locked once the association is loaded or assigned.
		/// </summary>
		private short _UnitModeID;
		
		/// <summary>
		/// Backs the public NullableCompanyID property, which has a different name. Together with
		/// _ExternalPatientID it forms the key of the CompanyModem association, and both fields are
		/// reset to null when CompanyModem is set to null.
		/// </summary>
		private System.Nullable<short> _ExternalCompanyID;
		
		/// <summary>
		/// Backs NullablePatientID. The CompanyModem setter copies the modem's PatientID here.
		/// </summary>
		private System.Nullable<int> _ExternalPatientID;
		
		private bool _PCMLink;
		
		/// <summary>
		/// Key for DeviceTranslations. It uses the same guard and direct-write pattern as the other
		/// single-column keys.
		/// </summary>
		private short _DeviceID;
		
		private System.Nullable<System.DateTime> _CMSComplianceDate;
		
		private string _CMSCompliance;
		
		/// <summary>
		/// Each EntityRef stays empty until LINQ to SQL loads the related row or code assigns an
		/// object. HasLoadedOrAssignedValue turns true at that point, and that flag is what the key
		/// setters test before allowing a change.
		/// </summary>
		private EntityRef<vExternalCompanyPatient> _vExternalCompanyPatient;
		
		private EntityRef<vGenderTranslation> _vGenderTranslation;
		
		private EntityRef<OfficeCustomField> _OfficeCustomField;
		
		private EntityRef<vPatientSleepPhysician> _vPatientSleepPhysician;
		
		private EntityRef<vPatientPcpPhysician> _vPatientPcpPhysician;
		
		private EntityRef<vPatientClinician> _vPatientClinician;
		
		private EntityRef<OfficeTbl> _OfficeTbl;
		
		private EntityRef<vPatientSleepLab> _vPatientSleepLab;
		
		private EntityRef<UnitModeTranslations> _UnitModeTranslations;
		
		private EntityRef<CompanyModem> _CompanyModem;
		
		private EntityRef<DeviceTranslations> _DeviceTranslations;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// None of these partial hooks has a body here, and C# removes calls to any hook that no other
    /// part of the class implements. Each Changing hook sees the proposed value while the field
    /// still holds the old one. An exception thrown from a Changing hook stops the setter before
    /// any event is raised or the field is written.
    /// </summary>
    partial void OnCreated();
    partial void OnCompanyIDChanging(short value);
    partial void OnCompanyIDChanged();
    partial void OnPatientIDChanging(int value);
    partial void OnPatientIDChanged();
    partial void OnCompanyTypeIDChanging(byte value);
    partial void OnCompanyTypeIDChanged();
    partial void OnPatientFirstNameChanging(string value);
    partial void OnPatientFirstNameChanged();
    partial void OnPatientMiddleNameChanging(string value);
    partial void OnPatientMiddleNameChanged();
    partial void OnPatientLastNameChanging(string value);
    partial void OnPatientLastNameChanged();
    partial void OnSetupDateChanging(System.DateTime value);
    partial void OnSetupDateChanged();
    partial void OnActiveChanging(bool value);
    partial void OnActiveChanged();
    partial void OnAddress1Changing(string value);
    partial void OnAddress1Changed();
    partial void OnAddress2Changing(string value);
    partial void OnAddress2Changed();
    partial void OnCityChanging(string value);
    partial void OnCityChanged();
    partial void OnStateChanging(string value);
    partial void OnStateChanged();
    partial void OnPostalCodeChanging(string value);
    partial void OnPostalCodeChanged();
    partial void OnCountryChanging(string value);
    partial void OnCountryChanged();
    partial void OnHomePhoneChanging(string value);
    partial void OnHomePhoneChanged();
    partial void OnAlternatePhoneChanging(string value);
    partial void OnAlternatePhoneChanged();
    partial void OnWorkPhoneChanging(string value);
    partial void OnWorkPhoneChanged();
    partial void OnEMailChanging(string value);
    partial void OnEMailChanged();
    partial void OnBestTimeToContactChanging(string value);
    partial void OnBestTimeToContactChanged();
    partial void OnBirthDateChanging(System.Nullable<System.DateTime> value);
    partial void OnBirthDateChanged();
    partial void OnGenderIDChanging(byte value);
    partial void OnGenderIDChanged();
    partial void OnOfficeIDChanging(int value);
    partial void OnOfficeIDChanged();
    partial void OnMaritalStatusIDChanging(System.Nullable<byte> value);
    partial void OnMaritalStatusIDChanged();
    partial void OnHumidifierIDChanging(System.Nullable<int> value);
    partial void OnHumidifierIDChanged();
    partial void OnPatientReferenceChanging(string value);
    partial void OnPatientReferenceChanged();
    partial void OnSleepLabIDChanging(int value);
    partial void OnSleepLabIDChanged();
    partial void OnSleepDrIdChanging(int value);
    partial void OnSleepDrIdChanged();
    partial void OnClinicianIDChanging(int value);
    partial void OnClinicianIDChanged();
    partial void OnInsuranceProviderID2Changing(System.Nullable<int> value);
    partial void OnInsuranceProviderID2Changed();
    partial void OnDeviceModeChanging(string value);
    partial void OnDeviceModeChanged();
    partial void OnPressureMinChanging(System.Nullable<decimal> value);
    partial void OnPressureMinChanged();
    partial void OnDeviceChanging(string value);
    partial void OnDeviceChanged();
    partial void OnPressureMaxChanging(System.Nullable<decimal> value);
    partial void OnPressureMaxChanged();
    partial void OnMaskChanging(string value);
    partial void OnMaskChanged();
    partial void OnPCPIDChanging(int value);
    partial void OnPCPIDChanged();
    partial void OnPrimaryInsuranceProviderNameChanging(string value);
    partial void OnPrimaryInsuranceProviderNameChanged();
    partial void OnPrimaryInsurancePlanNameChanging(string value);
    partial void OnPrimaryInsurancePlanNameChanged();
    partial void OnCompanyNameChanging(string value);
    partial void OnCompanyNameChanged();
    partial void OnEDIEntityJobStatusIDChanging(System.Nullable<byte> value);
    partial void OnEDIEntityJobStatusIDChanged();
    partial void OnUsageAsOfDateChanging(System.Nullable<System.DateTime> value);
    partial void OnUsageAsOfDateChanged();
    partial void OnCompanyGUIDChanging(System.Nullable<System.Guid> value);
    partial void OnCompanyGUIDChanged();
    partial void OnPersonGUIDChanging(System.Guid value);
    partial void OnPersonGUIDChanged();
    partial void OnPatientUUIDChanging(string value);
    partial void OnPatientUUIDChanged();
    partial void OnUsagePercentageChanging(System.Nullable<byte> value);
    partial void OnUsagePercentageChanged();
    partial void OnUsageDaysChanging(System.Nullable<byte> value);
    partial void OnUsageDaysChanged();
    partial void OnBiLevelTrialCandidateChanging(System.Nullable<bool> value);
    partial void OnBiLevelTrialCandidateChanged();
    partial void OnDeviceSerialNumberChanging(string value);
    partial void OnDeviceSerialNumberChanged();
    partial void OnHasModemChanging(bool value);
    partial void OnHasModemChanged();
    partial void OnHasPhotoChanging(bool value);
    partial void OnHasPhotoChanged();
    partial void OnQuickScoreChanging(byte value);
    partial void OnQuickScoreChanged();
    partial void OnUnitModeIDChanging(short value);
    partial void OnUnitModeIDChanged();
    /// <summary>
    /// These hooks are named after the public properties NullableCompanyID and NullablePatientID,
    /// not after the _ExternalCompanyID and _ExternalPatientID fields behind them.
    /// </summary>
    partial void OnNullableCompanyIDChanging(System.Nullable<short> value);
    partial void OnNullableCompanyIDChanged();
    partial void OnNullablePatientIDChanging(System.Nullable<int> value);
    partial void OnNullablePatientIDChanged();
    partial void OnPCMLinkChanging(bool value);
    partial void OnPCMLinkChanged();
    partial void OnDeviceIDChanging(short value);
    partial void OnDeviceIDChanged();
    partial void OnCMSComplianceDateChanging(System.Nullable<System.DateTime> value);
    partial void OnCMSComplianceDateChanged();
    partial void OnCMSComplianceChanging(string value);
    partial void OnCMSComplianceChanged();
    #endregion
		
		/// <summary>
		/// Starts every association empty and unloaded, so HasLoadedOrAssignedValue is false for
		/// all eleven. Every key setter can therefore run freely until an association is loaded or
		/// assigned.
		/// </summary>
		public vPatientDetail_ExternalOnly()
		{
			this._vExternalCompanyPatient = default(EntityRef<vExternalCompanyPatient>);
			this._vGenderTranslation = default(EntityRef<vGenderTranslation>);
			this._OfficeCustomField = default(EntityRef<OfficeCustomField>);
			this._vPatientSleepPhysician = default(EntityRef<vPatientSleepPhysician>);
			this._vPatientPcpPhysician = default(EntityRef<vPatientPcpPhysician>);
			this._vPatientClinician = default(EntityRef<vPatientClinician>);
			this._OfficeTbl = default(EntityRef<OfficeTbl>);
			this._vPatientSleepLab = default(EntityRef<vPatientSleepLab>);
			this._UnitModeTranslations = default(EntityRef<UnitModeTranslations>);
			this._CompanyModem = default(EntityRef<CompanyModem>);
			this._DeviceTranslations = default(EntityRef<DeviceTranslations>);
			// Runs after the references are reset. An OnCreated implementation can assign
			// associations here without them being cleared again afterwards.
			OnCreated();
		}
		
		/// <summary>
		/// Storage names the backing field, so LINQ to SQL fills _CompanyID directly when it reads
		/// a row; none of the guards or events below run during loading. IsPrimaryKey on this
		/// column and on PatientID makes the pair the identity the DataContext uses to recognise
		/// the same row when it is read twice.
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
				// An equal value skips the whole block, so reassigning the current key never
				// throws, even with associations loaded. Only a real change reaches the guards.
				if ((this._CompanyID != value))
				{
					// Each guard below throws if an association built on CompanyID already holds
					// an object, because changing the key would leave that object belonging to a
					// different row. To relink the row, assign the association instead, since its
					// setter rewrites the key. Example: with vPatientSleepLab loaded and CompanyID
					// 3, setting CompanyID to 7 throws, while setting it to 3 does nothing.
					if (this._vExternalCompanyPatient.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._OfficeCustomField.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientSleepPhysician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientPcpPhysician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientClinician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._OfficeTbl.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientSleepLab.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// The order matters. The hook sees the new value first, PropertyChanging fires
					// while the old value is still in place so a tracker can copy it, and
					// PropertyChanged fires only after the write.
					this.OnCompanyIDChanging(value);
					this.SendPropertyChanging();
					this._CompanyID = value;
					this.SendPropertyChanged("CompanyID");
					this.OnCompanyIDChanged();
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
				// Only the five associations keyed on PatientID are checked. OfficeCustomField and
				// OfficeTbl join on OfficeID instead, so they do not block a PatientID change.
				if ((this._PatientID != value))
				{
					if (this._vExternalCompanyPatient.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientSleepPhysician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientPcpPhysician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientClinician.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._vPatientSleepLab.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnPatientIDChanging(value);
					this.SendPropertyChanging();
					this._PatientID = value;
					this.SendPropertyChanged("PatientID");
					this.OnPatientIDChanged();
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
					this.OnCompanyTypeIDChanging(value);
					this.SendPropertyChanging();
					this._CompanyTypeID = value;
					this.SendPropertyChanged("CompanyTypeID");
					this.OnCompanyTypeIDChanged();
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false marks the column as required, but this setter still accepts null. It
		/// does not check the NVarChar(25) length either.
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
				// String != compares contents ordinally, so assigning an equal string raises no
				// events. A null and an empty string count as different values.
				if ((this._PatientFirstName != value))
				{
					this.OnPatientFirstNameChanging(value);
					this.SendPropertyChanging();
					this._PatientFirstName = value;
					this.SendPropertyChanged("PatientFirstName");
					this.OnPatientFirstNameChanged();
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
					this.OnPatientMiddleNameChanging(value);
					this.SendPropertyChanging();
					this._PatientMiddleName = value;
					this.SendPropertyChanged("PatientMiddleName");
					this.OnPatientMiddleNameChanged();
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
					this.OnPatientLastNameChanging(value);
					this.SendPropertyChanging();
					this._PatientLastName = value;
					this.SendPropertyChanged("PatientLastName");
					this.OnPatientLastNameChanged();
				}
			}
		}
		
		/// <summary>
		/// SmallDateTime has a narrower range than System.DateTime and keeps whole minutes only.
		/// Seconds set here do not survive a round trip through the column, and the setter checks
		/// neither range nor precision.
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
					this.OnSetupDateChanging(value);
					this.SendPropertyChanging();
					this._SetupDate = value;
					this.SendPropertyChanged("SetupDate");
					this.OnSetupDateChanged();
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
					this.OnActiveChanging(value);
					this.SendPropertyChanging();
					this._Active = value;
					this.SendPropertyChanged("Active");
					this.OnActiveChanged();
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
					this.OnAddress1Changing(value);
					this.SendPropertyChanging();
					this._Address1 = value;
					this.SendPropertyChanged("Address1");
					this.OnAddress1Changed();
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
					this.OnAddress2Changing(value);
					this.SendPropertyChanging();
					this._Address2 = value;
					this.SendPropertyChanged("Address2");
					this.OnAddress2Changed();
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
					this.OnCityChanging(value);
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
					this.OnCityChanged();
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
					this.OnStateChanging(value);
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
					this.OnStateChanged();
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
					this.OnPostalCodeChanging(value);
					this.SendPropertyChanging();
					this._PostalCode = value;
					this.SendPropertyChanged("PostalCode");
					this.OnPostalCodeChanged();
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
					this.OnCountryChanging(value);
					this.SendPropertyChanging();
					this._Country = value;
					this.SendPropertyChanged("Country");
					this.OnCountryChanged();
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
					this.OnHomePhoneChanging(value);
					this.SendPropertyChanging();
					this._HomePhone = value;
					this.SendPropertyChanged("HomePhone");
					this.OnHomePhoneChanged();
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
					this.OnAlternatePhoneChanging(value);
					this.SendPropertyChanging();
					this._AlternatePhone = value;
					this.SendPropertyChanged("AlternatePhone");
					this.OnAlternatePhoneChanged();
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
					this.OnWorkPhoneChanging(value);
					this.SendPropertyChanging();
					this._WorkPhone = value;
					this.SendPropertyChanged("WorkPhone");
					this.OnWorkPhoneChanged();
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
					this.OnEMailChanging(value);
					this.SendPropertyChanging();
					this._EMail = value;
					this.SendPropertyChanged("EMail");
					this.OnEMailChanged();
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
					this.OnBestTimeToContactChanging(value);
					this.SendPropertyChanging();
					this._BestTimeToContact = value;
					this.SendPropertyChanged("BestTimeToContact");
					this.OnBestTimeToContactChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BirthDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> BirthDate
		{
			get
			{
				return this._BirthDate;
			}
			set
			{
				// The lifted != treats two nulls as equal and a null against a date as different.
				// Clearing a set date raises both events, but clearing an already null one raises
				// nothing.
				if ((this._BirthDate != value))
				{
					this.OnBirthDateChanging(value);
					this.SendPropertyChanging();
					this._BirthDate = value;
					this.SendPropertyChanged("BirthDate");
					this.OnBirthDateChanged();
				}
			}
		}
		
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
					// Blocks the change once vGenderTranslation is loaded or assigned, because
					// that object was found by the old GenderID.
					if (this._vGenderTranslation.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnGenderIDChanging(value);
					this.SendPropertyChanging();
					this._GenderID = value;
					this.SendPropertyChanged("GenderID");
					this.OnGenderIDChanged();
				}
			}
		}
		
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
					// OfficeCustomField and OfficeTbl both join on CompanyID plus OfficeID, so
					// either one holding a value locks the office key.
					if (this._OfficeCustomField.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					if (this._OfficeTbl.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnOfficeIDChanging(value);
					this.SendPropertyChanging();
					this._OfficeID = value;
					this.SendPropertyChanged("OfficeID");
					this.OnOfficeIDChanged();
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
					this.OnMaritalStatusIDChanging(value);
					this.SendPropertyChanging();
					this._MaritalStatusID = value;
					this.SendPropertyChanged("MaritalStatusID");
					this.OnMaritalStatusIDChanged();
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
					this.OnHumidifierIDChanging(value);
					this.SendPropertyChanging();
					this._HumidifierID = value;
					this.SendPropertyChanged("HumidifierID");
					this.OnHumidifierIDChanged();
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
					this.OnPatientReferenceChanging(value);
					this.SendPropertyChanging();
					this._PatientReference = value;
					this.SendPropertyChanged("PatientReference");
					this.OnPatientReferenceChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SleepLabID", DbType="Int NOT NULL")]
		public int SleepLabID
		{
			get
			{
				return this._SleepLabID;
			}
			set
			{
				// There is no guard here because vPatientSleepLab is reached through CompanyID and
				// PatientID. Changing this id cannot disagree with a loaded sleep lab object.
				if ((this._SleepLabID != value))
				{
					this.OnSleepLabIDChanging(value);
					this.SendPropertyChanging();
					this._SleepLabID = value;
					this.SendPropertyChanged("SleepLabID");
					this.OnSleepLabIDChanged();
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
					this.OnSleepDrIdChanging(value);
					this.SendPropertyChanging();
					this._SleepDrId = value;
					this.SendPropertyChanged("SleepDrId");
					this.OnSleepDrIdChanged();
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
					this.OnClinicianIDChanging(value);
					this.SendPropertyChanging();
					this._ClinicianID = value;
					this.SendPropertyChanged("ClinicianID");
					this.OnClinicianIDChanged();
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
					this.OnInsuranceProviderID2Changing(value);
					this.SendPropertyChanging();
					this._InsuranceProviderID2 = value;
					this.SendPropertyChanged("InsuranceProviderID2");
					this.OnInsuranceProviderID2Changed();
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
					this.OnDeviceModeChanging(value);
					this.SendPropertyChanging();
					this._DeviceMode = value;
					this.SendPropertyChanged("DeviceMode");
					this.OnDeviceModeChanged();
				}
			}
		}
		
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
					this.OnPressureMinChanging(value);
					this.SendPropertyChanging();
					this._PressureMin = value;
					this.SendPropertyChanged("PressureMin");
					this.OnPressureMinChanged();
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
					this.OnDeviceChanging(value);
					this.SendPropertyChanging();
					this._Device = value;
					this.SendPropertyChanged("Device");
					this.OnDeviceChanged();
				}
			}
		}
		
		/// <summary>
		/// Has the same Decimal(5,1) limits as PressureMin. This class does not compare the two
		/// pressures with each other.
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
					this.OnPressureMaxChanging(value);
					this.SendPropertyChanging();
					this._PressureMax = value;
					this.SendPropertyChanged("PressureMax");
					this.OnPressureMaxChanged();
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
					this.OnMaskChanging(value);
					this.SendPropertyChanging();
					this._Mask = value;
					this.SendPropertyChanged("Mask");
					this.OnMaskChanged();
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
					this.OnPCPIDChanging(value);
					this.SendPropertyChanging();
					this._PCPID = value;
					this.SendPropertyChanged("PCPID");
					this.OnPCPIDChanged();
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
					this.OnPrimaryInsuranceProviderNameChanging(value);
					this.SendPropertyChanging();
					this._PrimaryInsuranceProviderName = value;
					this.SendPropertyChanged("PrimaryInsuranceProviderName");
					this.OnPrimaryInsuranceProviderNameChanged();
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
					this.OnPrimaryInsurancePlanNameChanging(value);
					this.SendPropertyChanging();
					this._PrimaryInsurancePlanName = value;
					this.SendPropertyChanged("PrimaryInsurancePlanName");
					this.OnPrimaryInsurancePlanNameChanged();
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
					this.OnCompanyNameChanging(value);
					this.SendPropertyChanging();
					this._CompanyName = value;
					this.SendPropertyChanged("CompanyName");
					this.OnCompanyNameChanged();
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
					this.OnEDIEntityJobStatusIDChanging(value);
					this.SendPropertyChanging();
					this._EDIEntityJobStatusID = value;
					this.SendPropertyChanged("EDIEntityJobStatusID");
					this.OnEDIEntityJobStatusIDChanged();
				}
			}
		}
		
		/// <summary>
		/// The Date column has no time of day, so only the calendar part of a value set here has a
		/// place in the column.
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
					this.OnUsageAsOfDateChanging(value);
					this.SendPropertyChanging();
					this._UsageAsOfDate = value;
					this.SendPropertyChanged("UsageAsOfDate");
					this.OnUsageAsOfDateChanged();
				}
			}
		}
		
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
					this.OnCompanyGUIDChanging(value);
					this.SendPropertyChanging();
					this._CompanyGUID = value;
					this.SendPropertyChanged("CompanyGUID");
					this.OnCompanyGUIDChanged();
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
					this.OnPersonGUIDChanging(value);
					this.SendPropertyChanging();
					this._PersonGUID = value;
					this.SendPropertyChanged("PersonGUID");
					this.OnPersonGUIDChanged();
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
					this.OnPatientUUIDChanging(value);
					this.SendPropertyChanging();
					this._PatientUUID = value;
					this.SendPropertyChanged("PatientUUID");
					this.OnPatientUUIDChanged();
				}
			}
		}
		
		/// <summary>
		/// A byte holds 0 through 255. Under the lifted comparison null is distinct from 0, so
		/// switching between them raises events.
		/// </summary>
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
					this.OnUsagePercentageChanging(value);
					this.SendPropertyChanging();
					this._UsagePercentage = value;
					this.SendPropertyChanged("UsagePercentage");
					this.OnUsagePercentageChanged();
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
					this.OnUsageDaysChanging(value);
					this.SendPropertyChanging();
					this._UsageDays = value;
					this.SendPropertyChanged("UsageDays");
					this.OnUsageDaysChanged();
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
				if ((this._BiLevelTrialCandidate != value))
				{
					this.OnBiLevelTrialCandidateChanging(value);
					this.SendPropertyChanging();
					this._BiLevelTrialCandidate = value;
					this.SendPropertyChanged("BiLevelTrialCandidate");
					this.OnBiLevelTrialCandidateChanged();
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
					this.OnDeviceSerialNumberChanging(value);
					this.SendPropertyChanging();
					this._DeviceSerialNumber = value;
					this.SendPropertyChanged("DeviceSerialNumber");
					this.OnDeviceSerialNumberChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasModem", DbType="Bit NOT NULL")]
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
					this.OnHasModemChanging(value);
					this.SendPropertyChanging();
					this._HasModem = value;
					this.SendPropertyChanged("HasModem");
					this.OnHasModemChanged();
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
					this.OnHasPhotoChanging(value);
					this.SendPropertyChanging();
					this._HasPhoto = value;
					this.SendPropertyChanged("HasPhoto");
					this.OnHasPhotoChanged();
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
					this.OnQuickScoreChanging(value);
					this.SendPropertyChanging();
					this._QuickScore = value;
					this.SendPropertyChanged("QuickScore");
					this.OnQuickScoreChanged();
				}
			}
		}
		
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
					// Locked once UnitModeTranslations is loaded or assigned, like the other
					// single-column key guards.
					if (this._UnitModeTranslations.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnUnitModeIDChanging(value);
					this.SendPropertyChanging();
					this._UnitModeID = value;
					this.SendPropertyChanged("UnitModeID");
					this.OnUnitModeIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Storage points at _ExternalCompanyID while the property is named NullableCompanyID. The
		/// CompanyModem association's ThisKey uses the property names, so renaming either side also
		/// means updating that attribute.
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
					// Guarded by CompanyModem alone, the only association in this class that uses
					// this column.
					if (this._CompanyModem.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnNullableCompanyIDChanging(value);
					this.SendPropertyChanging();
					this._ExternalCompanyID = value;
					// The notification carries the property name rather than the field name, so
					// listeners must watch for NullableCompanyID.
					this.SendPropertyChanged("NullableCompanyID");
					this.OnNullableCompanyIDChanged();
				}
			}
		}
		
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
					// Like NullableCompanyID, this column is locked only by CompanyModem, since
					// that is the only link keyed on it.
					if (this._CompanyModem.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnNullablePatientIDChanging(value);
					this.SendPropertyChanging();
					this._ExternalPatientID = value;
					this.SendPropertyChanged("NullablePatientID");
					this.OnNullablePatientIDChanged();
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
					this.OnPCMLinkChanging(value);
					this.SendPropertyChanging();
					this._PCMLink = value;
					this.SendPropertyChanged("PCMLink");
					this.OnPCMLinkChanged();
				}
			}
		}
		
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
					// Locked once DeviceTranslations is loaded or assigned, because the linked
					// translation was found by the current DeviceID.
					if (this._DeviceTranslations.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnDeviceIDChanging(value);
					this.SendPropertyChanging();
					this._DeviceID = value;
					this.SendPropertyChanged("DeviceID");
					this.OnDeviceIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Has the same whole-minute SmallDateTime precision as SetupDate, but is nullable, so a
		/// null comparison behaves as described for BirthDate.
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
					this.OnCMSComplianceDateChanging(value);
					this.SendPropertyChanging();
					this._CMSComplianceDate = value;
					this.SendPropertyChanged("CMSComplianceDate");
					this.OnCMSComplianceDateChanged();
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
					this.OnCMSComplianceChanging(value);
					this.SendPropertyChanging();
					this._CMSCompliance = value;
					this.SendPropertyChanged("CMSCompliance");
					this.OnCMSComplianceChanged();
				}
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this side as the one holding the key. ThisKey and OtherKey pair
		/// CompanyID with CompanyID and PatientID with PatientID in order, so the linked row must
		/// match on both.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vExternalCompanyPatient_vPatientDetail_ExternalOnly", Storage="_vExternalCompanyPatient", ThisKey="CompanyID,PatientID", OtherKey="CompanyID,PatientID", IsForeignKey=true)]
		public vExternalCompanyPatient vExternalCompanyPatient
		{
			get
			{
				return this._vExternalCompanyPatient.Entity;
			}
			set
			{
				// Captures the old object before anything changes, so it can be detached from that
				// object's collection afterwards.
				vExternalCompanyPatient previousValue = this._vExternalCompanyPatient.Entity;
				// Runs when the object differs, and also when the reference has never been loaded
				// or assigned, so even assigning null to a fresh reference goes through. Example:
				// on a new object with CompanyID 5 and PatientID 9, setting this to null sets both
				// fields to 0. It also marks the reference as assigned, which from then on makes
				// the CompanyID and PatientID setters throw on any real change.
				if (((previousValue != value) 
							|| (this._vExternalCompanyPatient.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The field is cleared before the old object's collection is told. If that
						// collection calls back into this setter, the call sees null against null
						// with the reference already assigned and stops instead of looping.
						this._vExternalCompanyPatient.Entity = null;
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					// Stored before Add for the same reason. A call back from the new object's
					// collection finds previousValue equal to value and does nothing.
					this._vExternalCompanyPatient.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
						// Keys are written to the fields, not through the properties. This skips
						// the foreign-key guards, which would now throw because the reference is
						// assigned, and raises no CompanyID or PatientID notifications. Only the
						// association name is announced below.
						this._CompanyID = value.CompanyID;
						this._PatientID = value.PatientID;
					}
					else
					{
						// Clearing the link sets both key fields to their defaults rather than
						// keeping the old ids.
						this._CompanyID = default(short);
						this._PatientID = default(int);
					}
					this.SendPropertyChanged("vExternalCompanyPatient");
				}
			}
		}
		
		/// <summary>
		/// A single-column link on GenderID that goes through the same detach, store, attach and
		/// key-copy steps as vExternalCompanyPatient.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vGenderTranslation_vPatientDetail_ExternalOnly", Storage="_vGenderTranslation", ThisKey="GenderID", OtherKey="GenderID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._vGenderTranslation.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// Writes CompanyID, which the six other CompanyID-based links also read. Those links keep
		/// whatever objects they already held.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeCustomField_vPatientDetail_ExternalOnly", Storage="_OfficeCustomField", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._OfficeCustomField.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// OtherKey names SleepPhysCompanyID, so the physician row's own company id is matched
		/// against this row's CompanyID and copied into it on assignment.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepPhysician_vPatientDetail_ExternalOnly", Storage="_vPatientSleepPhysician", ThisKey="CompanyID,PatientID", OtherKey="SleepPhysCompanyID,PatientID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._vPatientSleepPhysician.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// Matches on PCPCompanyID. Assigning a PCP row therefore sets this row's CompanyID to that
		/// row's PCP company id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientPcpPhysician_vPatientDetail_ExternalOnly", Storage="_vPatientPcpPhysician", ThisKey="CompanyID,PatientID", OtherKey="PCPCompanyID,PatientID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._vPatientPcpPhysician.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// Matches on ClinCompanyID, which is copied into _CompanyID on assignment in the same way
		/// as the other patient-keyed links.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientClinician_vPatientDetail_ExternalOnly", Storage="_vPatientClinician", ThisKey="CompanyID,PatientID", OtherKey="ClinCompanyID,PatientID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._vPatientClinician.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// Uses the same CompanyID and OfficeID pair as OfficeCustomField. Assigning either one
		/// overwrites the key fields the other was found by.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeTbl_vPatientDetail_ExternalOnly", Storage="_OfficeTbl", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID", IsForeignKey=true)]
		public OfficeTbl OfficeTbl
		{
			get
			{
				return this._OfficeTbl.Entity;
			}
			set
			{
				OfficeTbl previousValue = this._OfficeTbl.Entity;
				if (((previousValue != value) 
							|| (this._OfficeTbl.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._OfficeTbl.Entity = null;
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._OfficeTbl.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
						this._CompanyID = value.CompanyID;
						this._OfficeID = value.OfficeID;
					}
					else
					{
						this._CompanyID = default(short);
						this._OfficeID = default(int);
					}
					this.SendPropertyChanged("OfficeTbl");
				}
			}
		}
		
		/// <summary>
		/// Matches on SleepLabCompanyID. The sleep lab row's company id becomes this row's
		/// CompanyID when assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepLab_vPatientDetail_ExternalOnly", Storage="_vPatientSleepLab", ThisKey="CompanyID,PatientID", OtherKey="SleepLabCompanyID,PatientID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._vPatientSleepLab.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// A single-column link on UnitModeID. Its setter writes _UnitModeID directly and zeroes it
		/// when set to null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UnitModeTranslations_vPatientDetail_ExternalOnly", Storage="_UnitModeTranslations", ThisKey="UnitModeID", OtherKey="UnitModeID", IsForeignKey=true)]
		public UnitModeTranslations UnitModeTranslations
		{
			get
			{
				return this._UnitModeTranslations.Entity;
			}
			set
			{
				UnitModeTranslations previousValue = this._UnitModeTranslations.Entity;
				if (((previousValue != value) 
							|| (this._UnitModeTranslations.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._UnitModeTranslations.Entity = null;
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._UnitModeTranslations.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// ThisKey names the nullable properties, so this link does not touch the primary key. The
		/// modem's CompanyID and PatientID are copied into _ExternalCompanyID and
		/// _ExternalPatientID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CompanyModem_vPatientDetail_ExternalOnly", Storage="_CompanyModem", ThisKey="NullableCompanyID,NullablePatientID", OtherKey="CompanyID,PatientID", IsForeignKey=true)]
		public CompanyModem CompanyModem
		{
			get
			{
				return this._CompanyModem.Entity;
			}
			set
			{
				CompanyModem previousValue = this._CompanyModem.Entity;
				if (((previousValue != value) 
							|| (this._CompanyModem.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._CompanyModem.Entity = null;
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._CompanyModem.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
						this._ExternalCompanyID = value.CompanyID;
						this._ExternalPatientID = value.PatientID;
					}
					else
					{
						// Clearing sets both external key fields to null rather than 0, unlike the
						// non-nullable keys of the other links.
						this._ExternalCompanyID = default(Nullable<short>);
						this._ExternalPatientID = default(Nullable<int>);
					}
					this.SendPropertyChanged("CompanyModem");
				}
			}
		}
		
		/// <summary>
		/// A single-column link on DeviceID. Its setter writes _DeviceID directly and zeroes it
		/// when set to null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DeviceTranslations_vPatientDetail_ExternalOnly", Storage="_DeviceTranslations", ThisKey="DeviceID", OtherKey="DeviceID", IsForeignKey=true)]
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
						previousValue.vPatientDetail_ExternalOnlies.Remove(this);
					}
					this._DeviceTranslations.Entity = value;
					if ((value != null))
					{
						value.vPatientDetail_ExternalOnlies.Add(this);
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
		/// Raised with the shared empty-name arguments before any field write, by both scalar and
		/// association setters.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised after the write with the changed property's name. Association setters send only
		/// the association name, not the names of the key fields they rewrote.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so a subclass can add its own work. It checks for subscribers first, because
		/// invoking a null delegate would throw.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Allocates new arguments on each call because each one carries a property name, unlike
		/// the single shared changing arguments.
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
#pragma warning restore 1591
