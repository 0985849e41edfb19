/*
 * Maps the SQL Server tables dbo.UnitModeTranslations and dbo.CompanyModems to two LINQ to SQL
 * entity classes, each mapping its column attributes to backing fields. Every mapped property
 * setter follows one sequence: compare with the stored value, call a partial Changing hook, raise
 * PropertyChanging, store the value, raise PropertyChanged, then call a partial Changed hook. Each
 * class also holds two EntitySet collections of view rows that point back to it. The attach and
 * detach callbacks passed to those sets keep the back-reference on each view row in step with set
 * membership.
 */
namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UnitModeTranslations")]
	public partial class UnitModeTranslations : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging event, so
		/// change notification allocates nothing; listeners can therefore tell only that some value
		/// on the object is about to change, not which one.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing field named by the Storage setting of the column attribute; LINQ to SQL writes
		/// it directly when loading rows, so materialising skips the setter and its events.
		/// </summary>
		private short _UnitModeID;
		
		private short _Culture;
		
		private string _DescriptionTranslated;
		
		/// <summary>
		/// Filled lazily from rows whose UnitModeID equals this object's UnitModeID, as the
		/// association attribute below declares.
		/// </summary>
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Partial hooks. A call to a partial method that has no body does nothing (a C# language
    /// rule), so another part of this partial class can add validation or side effects here without
    /// editing the property code.
    /// </summary>
    partial void OnLoaded();
    partial void OnValidate(System.Data.Linq.ChangeAction action);
    partial void OnCreated();
    partial void OnUnitModeIDChanging(short value);
    partial void OnUnitModeIDChanged();
    partial void OnCultureChanging(short value);
    partial void OnCultureChanged();
    partial void OnDescriptionTranslatedChanging(string value);
    partial void OnDescriptionTranslatedChanged();
    #endregion
		
		public UnitModeTranslations()
		{
			// Both sets are given their attach and detach callbacks here, before OnCreated runs,
			// so any hook logic that adds rows already sees the back-reference kept in sync.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
			OnCreated();
		}
		
		/// <summary>
		/// The only key column, so within a DataContext this entity's identity rests on UnitModeID
		/// alone; Culture takes no part in identity.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UnitModeID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short UnitModeID
		{
			get
			{
				return this._UnitModeID;
			}
			set
			{
				// Setting the value it already holds raises no events and calls no hooks. For
				// example, setting 5 over 5 does nothing, while setting 6 over 5 runs the full
				// sequence below.
				if ((this._UnitModeID != value))
				{
					this.OnUnitModeIDChanging(value);
					// Raised before the field is written, so a listener still reads the old value;
					// LINQ to SQL's change tracker relies on this to capture original state before
					// the object is modified.
					this.SendPropertyChanging();
					this._UnitModeID = value;
					// The name passed here must match the property name exactly, since
					// PropertyChanged listeners use it to know which value changed.
					this.SendPropertyChanged("UnitModeID");
					this.OnUnitModeIDChanged();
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
					this.OnCultureChanging(value);
					this.SendPropertyChanging();
					this._Culture = value;
					this.SendPropertyChanged("Culture");
					this.OnCultureChanged();
				}
			}
		}
		
		/// <summary>
		/// Nullable column of up to 100 characters. The setter checks neither null nor length, so a
		/// longer string is caught only by SQL Server when changes are submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DescriptionTranslated", DbType="NVarChar(100)")]
		public string DescriptionTranslated
		{
			get
			{
				return this._DescriptionTranslated;
			}
			set
			{
				// String inequality here compares contents, not references, so assigning an equal
				// but separate string raises no events.
				if ((this._DescriptionTranslated != value))
				{
					this.OnDescriptionTranslatedChanging(value);
					this.SendPropertyChanging();
					this._DescriptionTranslated = value;
					this.SendPropertyChanged("DescriptionTranslated");
					this.OnDescriptionTranslatedChanged();
				}
			}
		}
		
		/// <summary>
		/// Rows match when their UnitModeID equals this one's. Assigning a new collection goes
		/// through Assign, which replaces the set's contents rather than the set object, so the
		/// attach and detach callbacks fire for each row added or removed.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UnitModeTranslations_vPatientDetail", Storage="_vPatientDetails", ThisKey="UnitModeID", OtherKey="UnitModeID")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UnitModeTranslations_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="UnitModeID", OtherKey="UnitModeID")]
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
		/// Raised by every mapped setter and by the attach and detach callbacks below, always with
		/// the shared empty-name arguments.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Protected and virtual, so a subclass can change or suppress notification; with no
		/// subscribers the call is a no-op.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new arguments object is built for each call because, unlike the Changing event, this
		/// one carries the property name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when a row is added to vPatientDetails. PropertyChanging is raised first so the
		/// tracker records this object as modified, and the row's reference is then pointed at this
		/// object to match its new set membership.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.UnitModeTranslations = this;
		}
		
		/// <summary>
		/// Runs when a row is removed from the set; clearing the row's reference keeps both sides
		/// of the association consistent.
		/// </summary>
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.UnitModeTranslations = null;
		}
		
		/// <summary>
		/// Same pairing as attach_vPatientDetails, applied to the second view's set; each set needs
		/// its own callbacks because the row types differ.
		/// </summary>
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.UnitModeTranslations = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.UnitModeTranslations = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.CompanyModems")]
	public partial class CompanyModem : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// A separate static copy from the one in UnitModeTranslations, since static fields are per
		/// class; it is likewise shared by every CompanyModem instance.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _ModemSerialNumber;
		
		private short _CompanyID;
		
		private string _ModemMaterialNumber;
		
		private string _DeviceSerialNumber;
		
		private string _EncoreID;
		
		private int _PatientID;
		
		/// <summary>
		/// Nullable&lt;DateTime&gt; fields can hold null for the database NULL; the NOT NULL
		/// columns of this table map to plain value types instead.
		/// </summary>
		private System.Nullable<System.DateTime> _NextCall;
		
		private System.Nullable<System.DateTime> _ServiceStartDate;
		
		private System.Nullable<System.DateTime> _ExpirationDate;
		
		private System.Nullable<short> _ServiceDurationInDays;
		
		private short _ScheduleResetCount;
		
		private System.Nullable<byte> _ModemStatusID;
		
		private System.Nullable<byte> _SystemStatusID;
		
		private short _Lifecycle;
		
		private System.Nullable<System.DateTime> _DateCreated;
		
		private bool _Activated;
		
		private System.Nullable<System.DateTime> _LastCall;
		
		private System.Nullable<bool> _LastClearLogsFailed;
		
		/// <summary>
		/// Both collections are linked to this modem through a two-column key, CompanyID and
		/// PatientID, rather than through the primary key; see the association attributes below.
		/// </summary>
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Same hook scheme as the first class, with one Changing and Changed pair for each of the
    /// eighteen mapped columns.
    /// </summary>
    partial void OnLoaded();
    partial void OnValidate(System.Data.Linq.ChangeAction action);
    partial void OnCreated();
    partial void OnModemSerialNumberChanging(string value);
    partial void OnModemSerialNumberChanged();
    partial void OnCompanyIDChanging(short value);
    partial void OnCompanyIDChanged();
    partial void OnModemMaterialNumberChanging(string value);
    partial void OnModemMaterialNumberChanged();
    partial void OnDeviceSerialNumberChanging(string value);
    partial void OnDeviceSerialNumberChanged();
    partial void OnEncoreIDChanging(string value);
    partial void OnEncoreIDChanged();
    partial void OnPatientIDChanging(int value);
    partial void OnPatientIDChanged();
    partial void OnNextCallChanging(System.Nullable<System.DateTime> value);
    partial void OnNextCallChanged();
    partial void OnServiceStartDateChanging(System.Nullable<System.DateTime> value);
    partial void OnServiceStartDateChanged();
    partial void OnExpirationDateChanging(System.Nullable<System.DateTime> value);
    partial void OnExpirationDateChanged();
    partial void OnServiceDurationInDaysChanging(System.Nullable<short> value);
    partial void OnServiceDurationInDaysChanged();
    partial void OnScheduleResetCountChanging(short value);
    partial void OnScheduleResetCountChanged();
    partial void OnModemStatusIDChanging(System.Nullable<byte> value);
    partial void OnModemStatusIDChanged();
    partial void OnSystemStatusIDChanging(System.Nullable<byte> value);
    partial void OnSystemStatusIDChanged();
    partial void OnLifecycleChanging(short value);
    partial void OnLifecycleChanged();
    partial void OnDateCreatedChanging(System.Nullable<System.DateTime> value);
    partial void OnDateCreatedChanged();
    partial void OnActivatedChanging(bool value);
    partial void OnActivatedChanged();
    partial void OnLastCallChanging(System.Nullable<System.DateTime> value);
    partial void OnLastCallChanged();
    partial void OnLastClearLogsFailedChanging(System.Nullable<bool> value);
    partial void OnLastClearLogsFailedChanged();
    #endregion
		
		public CompanyModem()
		{
			// Sets up the collections with their callbacks before OnCreated, matching the order
			// used in the other constructor.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
			OnCreated();
		}
		
		/// <summary>
		/// Primary key. CanBeNull=false tells LINQ to SQL that null is not a valid value for this
		/// string column, and the key value decides the object's identity within a DataContext.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModemSerialNumber", DbType="NVarChar(25) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string ModemSerialNumber
		{
			get
			{
				return this._ModemSerialNumber;
			}
			set
			{
				// A change to a key property still follows the usual event sequence; nothing in
				// this setter stops the key of an already tracked object from being altered.
				if ((this._ModemSerialNumber != value))
				{
					this.OnModemSerialNumberChanging(value);
					this.SendPropertyChanging();
					this._ModemSerialNumber = value;
					this.SendPropertyChanged("ModemSerialNumber");
					this.OnModemSerialNumberChanged();
				}
			}
		}
		
		/// <summary>
		/// Half of the two-column key that joins this modem to its view rows.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyID", DbType="SmallInt")]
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
		/// Required string column; as with the serial number, CanBeNull=false marks null as
		/// invalid, and the 25-character limit is enforced only by the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModemMaterialNumber", DbType="NVarChar(25) NOT NULL", CanBeNull=false)]
		public string ModemMaterialNumber
		{
			get
			{
				return this._ModemMaterialNumber;
			}
			set
			{
				if ((this._ModemMaterialNumber != value))
				{
					this.OnModemMaterialNumberChanging(value);
					this.SendPropertyChanging();
					this._ModemMaterialNumber = value;
					this.SendPropertyChanged("ModemMaterialNumber");
					this.OnModemMaterialNumberChanged();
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EncoreID", DbType="NVarChar(25)")]
		public string EncoreID
		{
			get
			{
				return this._EncoreID;
			}
			set
			{
				if ((this._EncoreID != value))
				{
					this.OnEncoreIDChanging(value);
					this.SendPropertyChanging();
					this._EncoreID = value;
					this.SendPropertyChanged("EncoreID");
					this.OnEncoreIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Second half of the join key; a change to this value alters which view rows the
		/// association matches the next time it is loaded.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientID", DbType="Int")]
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
					this.OnPatientIDChanging(value);
					this.SendPropertyChanging();
					this._PatientID = value;
					this.SendPropertyChanged("PatientID");
					this.OnPatientIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NextCall", DbType="DateTime")]
		public System.Nullable<System.DateTime> NextCall
		{
			get
			{
				return this._NextCall;
			}
			set
			{
				// Comparison of two Nullable values is lifted: null against null counts as equal
				// and raises nothing, while null against any date counts as different and runs the
				// full sequence.
				if ((this._NextCall != value))
				{
					this.OnNextCallChanging(value);
					this.SendPropertyChanging();
					this._NextCall = value;
					this.SendPropertyChanged("NextCall");
					this.OnNextCallChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceStartDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> ServiceStartDate
		{
			get
			{
				return this._ServiceStartDate;
			}
			set
			{
				if ((this._ServiceStartDate != value))
				{
					this.OnServiceStartDateChanging(value);
					this.SendPropertyChanging();
					this._ServiceStartDate = value;
					this.SendPropertyChanged("ServiceStartDate");
					this.OnServiceStartDateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExpirationDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> ExpirationDate
		{
			get
			{
				return this._ExpirationDate;
			}
			set
			{
				if ((this._ExpirationDate != value))
				{
					this.OnExpirationDateChanging(value);
					this.SendPropertyChanging();
					this._ExpirationDate = value;
					this.SendPropertyChanged("ExpirationDate");
					this.OnExpirationDateChanged();
				}
			}
		}
		
		/// <summary>
		/// Nullable short; null is a distinct state here, so clearing a value of 30 to null raises
		/// the events just as changing it to 31 would.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceDurationInDays", DbType="SmallInt")]
		public System.Nullable<short> ServiceDurationInDays
		{
			get
			{
				return this._ServiceDurationInDays;
			}
			set
			{
				if ((this._ServiceDurationInDays != value))
				{
					this.OnServiceDurationInDaysChanging(value);
					this.SendPropertyChanging();
					this._ServiceDurationInDays = value;
					this.SendPropertyChanged("ServiceDurationInDays");
					this.OnServiceDurationInDaysChanged();
				}
			}
		}
		
		/// <summary>
		/// Plain short mapped to a NOT NULL column, so an unset object carries 0 rather than null
		/// into an insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleResetCount", DbType="SmallInt NOT NULL")]
		public short ScheduleResetCount
		{
			get
			{
				return this._ScheduleResetCount;
			}
			set
			{
				if ((this._ScheduleResetCount != value))
				{
					this.OnScheduleResetCountChanging(value);
					this.SendPropertyChanging();
					this._ScheduleResetCount = value;
					this.SendPropertyChanged("ScheduleResetCount");
					this.OnScheduleResetCountChanged();
				}
			}
		}
		
		/// <summary>
		/// TinyInt maps to byte, so values range from 0 to 255, or null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModemStatusID", DbType="TinyInt")]
		public System.Nullable<byte> ModemStatusID
		{
			get
			{
				return this._ModemStatusID;
			}
			set
			{
				if ((this._ModemStatusID != value))
				{
					this.OnModemStatusIDChanging(value);
					this.SendPropertyChanging();
					this._ModemStatusID = value;
					this.SendPropertyChanged("ModemStatusID");
					this.OnModemStatusIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SystemStatusID", DbType="TinyInt")]
		public System.Nullable<byte> SystemStatusID
		{
			get
			{
				return this._SystemStatusID;
			}
			set
			{
				if ((this._SystemStatusID != value))
				{
					this.OnSystemStatusIDChanging(value);
					this.SendPropertyChanging();
					this._SystemStatusID = value;
					this.SendPropertyChanged("SystemStatusID");
					this.OnSystemStatusIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lifecycle", DbType="SmallInt NOT NULL")]
		public short Lifecycle
		{
			get
			{
				return this._Lifecycle;
			}
			set
			{
				if ((this._Lifecycle != value))
				{
					this.OnLifecycleChanging(value);
					this.SendPropertyChanging();
					this._Lifecycle = value;
					this.SendPropertyChanged("Lifecycle");
					this.OnLifecycleChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateCreated
		{
			get
			{
				return this._DateCreated;
			}
			set
			{
				if ((this._DateCreated != value))
				{
					this.OnDateCreatedChanging(value);
					this.SendPropertyChanging();
					this._DateCreated = value;
					this.SendPropertyChanged("DateCreated");
					this.OnDateCreatedChanged();
				}
			}
		}
		
		/// <summary>
		/// Non-nullable bool for a NOT NULL Bit column; a new object starts as false until it is
		/// set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Activated", DbType="Bit NOT NULL")]
		public bool Activated
		{
			get
			{
				return this._Activated;
			}
			set
			{
				if ((this._Activated != value))
				{
					this.OnActivatedChanging(value);
					this.SendPropertyChanging();
					this._Activated = value;
					this.SendPropertyChanged("Activated");
					this.OnActivatedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastCall", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastCall
		{
			get
			{
				return this._LastCall;
			}
			set
			{
				if ((this._LastCall != value))
				{
					this.OnLastCallChanging(value);
					this.SendPropertyChanging();
					this._LastCall = value;
					this.SendPropertyChanged("LastCall");
					this.OnLastCallChanged();
				}
			}
		}
		
		/// <summary>
		/// Nullable bool for a nullable Bit column, giving three states: true, false and null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastClearLogsFailed", DbType="Bit")]
		public System.Nullable<bool> LastClearLogsFailed
		{
			get
			{
				return this._LastClearLogsFailed;
			}
			set
			{
				if ((this._LastClearLogsFailed != value))
				{
					this.OnLastClearLogsFailedChanging(value);
					this.SendPropertyChanging();
					this._LastClearLogsFailed = value;
					this.SendPropertyChanged("LastClearLogsFailed");
					this.OnLastClearLogsFailedChanged();
				}
			}
		}
		
		/// <summary>
		/// Composite association: a view row belongs to this modem when its NullableCompanyID and
		/// NullablePatientID match CompanyID and PatientID in that order. For example, a modem with
		/// CompanyID 3 and PatientID 42 matches only rows carrying 3 and 42.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CompanyModem_vPatientDetail", Storage="_vPatientDetails", ThisKey="CompanyID,PatientID", OtherKey="NullableCompanyID,NullablePatientID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assign keeps the same EntitySet instance and swaps its members, so the callbacks
				// registered in the constructor stay in force.
				this._vPatientDetails.Assign(value);
			}
		}
		
		/// <summary>
		/// Same two-column matching as vPatientDetails, applied to the second view.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="CompanyModem_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="CompanyID,PatientID", OtherKey="NullableCompanyID,NullablePatientID")]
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
		
		/// <summary>
		/// Same pattern as in the other class: a no-op without subscribers, otherwise the shared
		/// empty-name arguments.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Builds a new PropertyChangedEventArgs for each call so that the property name reaches
		/// listeners.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when a row joins vPatientDetails; raising PropertyChanging first marks this modem
		/// as changed before the row's CompanyModem reference is set to it.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.CompanyModem = this;
		}
		
		/// <summary>
		/// Runs when a row leaves the set; setting the reference to null undoes the link made on
		/// attach.
		/// </summary>
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.CompanyModem = null;
		}
		
		/// <summary>
		/// The second view's counterpart of the attach callback, needed because its rows have a
		/// different type.
		/// </summary>
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.CompanyModem = this;
		}
		
		/// <summary>
		/// Clears the back-reference on removal, so a row taken out of the set no longer points at
		/// this modem.
		/// </summary>
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.CompanyModem = null;
		}
	}
}
#pragma warning restore 1591
