/*
 * Maps rows from four SQL Server views and tables onto LINQ to SQL entity classes, and suppresses
 * the compiler warning for public members that have no XML documentation. Each class keeps its
 * column values in private fields. A property setter raises PropertyChanging before it writes a
 * new value and PropertyChanged after, which is how a DataContext's change tracker and any bound
 * listeners see edits. vPatientSleepPhysician and PatientCustomFieldExternal also own EntitySet
 * associations. Their attach and detach callbacks set or clear the back-reference on each child
 * entity, so both ends of a relation stay consistent when children are added or removed.
 */
#pragma warning disable 1591

namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// Bound to dbo.vPatientSleepPhysician; SleepPhysCompanyID and PatientID together form the
	/// composite primary key that LINQ to SQL uses for identity and for the association joins
	/// below.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vPatientSleepPhysician")]
	public class vPatientSleepPhysician : INotifyPropertyChanging, INotifyPropertyChanged
	{

		/// <summary>
		/// One static instance with an empty property name is shared by every object of this class,
		/// so PropertyChanging listeners learn only that the entity is about to change, not which
		/// property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private short _SleepPhysCompanyID;

		private int _PatientID;

		private string _SleepDrLastName;

		private string _SleepDrFirstName;

		private string _SleepDrMiddleName;

		private string _SleepDrTitle;
	
		/// <summary>
		/// Child rows whose CompanyID and PatientID match this entity's key pair, as declared on
		/// the vPatientDetails association.
		/// </summary>
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
	
		/// <summary>
		/// The collections must exist before any association is loaded, so they are created here,
		/// each with its own pair of attach and detach callbacks.
		/// </summary>
		public vPatientSleepPhysician()
		{
			// EntitySet calls the first delegate when an entity is added to the set and the second
			// when one is removed; this is what keeps each child's back-reference in step with the
			// set.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
		}
		
		/// <summary>
		/// The database column is CompanyID, but the property is named SleepPhysCompanyID; the
		/// association attributes refer to it by the property name.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CompanyID", Storage="_SleepPhysCompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short SleepPhysCompanyID
		{
			get
			{
				return this._SleepPhysCompanyID;
			}
			set
			{
				// Assigning the value already held raises no events, so the change tracker does
				// not record it; setting 5 over 5 is a no-op. SendPropertyChanging runs before the
				// write so that listeners can still read the old value.
				if ((this._SleepPhysCompanyID != value))
				{
					this.SendPropertyChanging();
					this._SleepPhysCompanyID = value;
					this.SendPropertyChanged("SleepPhysCompanyID");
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
		
		/// <summary>
		/// The column name LastName differs from the property name; the setter does not check the
		/// NVarChar(25) length, so a longer string is accepted in memory.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LastName", Storage="_SleepDrLastName", DbType="NVarChar(25)")]
		public string SleepDrLastName
		{
			get
			{
				return this._SleepDrLastName;
			}
			set
			{
				// String != compares contents, so assigning an equal string held in another
				// instance, or null over null, raises no notifications.
				if ((this._SleepDrLastName != value))
				{
					this.SendPropertyChanging();
					this._SleepDrLastName = value;
					this.SendPropertyChanged("SleepDrLastName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="FirstName", Storage="_SleepDrFirstName", DbType="NVarChar(25)")]
		public string SleepDrFirstName
		{
			get
			{
				return this._SleepDrFirstName;
			}
			set
			{
				if ((this._SleepDrFirstName != value))
				{
					this.SendPropertyChanging();
					this._SleepDrFirstName = value;
					this.SendPropertyChanged("SleepDrFirstName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="MiddleName", Storage="_SleepDrMiddleName", DbType="NVarChar(25)")]
		public string SleepDrMiddleName
		{
			get
			{
				return this._SleepDrMiddleName;
			}
			set
			{
				if ((this._SleepDrMiddleName != value))
				{
					this.SendPropertyChanging();
					this._SleepDrMiddleName = value;
					this.SendPropertyChanged("SleepDrMiddleName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Title", Storage="_SleepDrTitle", DbType="NVarChar(50)")]
		public string SleepDrTitle
		{
			get
			{
				return this._SleepDrTitle;
			}
			set
			{
				if ((this._SleepDrTitle != value))
				{
					this.SendPropertyChanging();
					this._SleepDrTitle = value;
					this.SendPropertyChanged("SleepDrTitle");
				}
			}
		}
		
		/// <summary>
		/// ThisKey and OtherKey pair up by position: SleepPhysCompanyID matches the child's
		/// CompanyID, and PatientID matches PatientID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepPhysician_vPatientDetail", Storage="_vPatientDetails", ThisKey="SleepPhysCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assign replaces the contents of the existing EntitySet instead of swapping the
				// instance, so the attach and detach callbacks wired in the constructor stay in
				// effect for the new items.
				this._vPatientDetails.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepPhysician_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="SleepPhysCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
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
		/// Virtual so that a derived entity can change how the notification is raised; every setter
		/// and association callback in this class goes through it.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			// Without this check, raising the event with no subscribers would throw a
			// NullReferenceException.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				// Unlike the changing event, each call allocates new arguments that carry the
				// specific property name, such as "SleepDrTitle".
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Raises the parent's changing notification first, then points the child at this entity,
		/// so the relation reads the same from both ends after an Add.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepPhysician = this;
		}
		
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			// Clearing the child's reference on removal keeps the child from still pointing at a
			// parent whose set no longer holds it.
			entity.vPatientSleepPhysician = null;
		}

		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepPhysician = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepPhysician = null;
		}
	}

	/// <summary>
	/// Bound to dbo.vInternalOfficePatients. It has no associations, so its only job is to carry
	/// three key columns with change notification.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vInternalOfficePatients")]
	public class vInternalOfficePatient : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// CompanyID and OfficeID make up the mapped primary key; PatientID is an ordinary column.
		/// </summary>
		private short _CompanyID;

		private int _OfficeID;

		private int _PatientID;

		/// <summary>
		/// Nothing is initialised here because the class has no EntitySet fields.
		/// </summary>
		public vInternalOfficePatient()
		{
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeID", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._OfficeID = value;
					this.SendPropertyChanged("OfficeID");
				}
			}
		}
		
		/// <summary>
		/// PatientID is not marked IsPrimaryKey, so object identity tracking relies on CompanyID
		/// and OfficeID alone.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientID", DbType="Int NOT NULL")]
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
	/// Bound to dbo.vInternalUserPatients, with the same structure as vInternalOfficePatient,
	/// except that the mapped key is UserID plus CompanyID.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vInternalUserPatients")]
	public class vInternalUserPatient : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _UserID;

		private short _CompanyID;

		private int _PatientID;

		public vInternalUserPatient()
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
				if ((this._UserID != value))
				{
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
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
		
		/// <summary>
		/// Like the office view, PatientID is outside the mapped key, so two rows that differ only
		/// in PatientID share one identity.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientID", DbType="Int NOT NULL")]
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
	/// Bound to dbo.PatientCustomFields; its key is CompanyID plus PatientID, and it carries five
	/// optional NVarChar(75) text columns.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PatientCustomFields")]
	public class PatientCustomFieldExternal : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _CompanyID;

		private int _PatientID;

		/// <summary>
		/// Each PatientFieldN property maps to the database column FieldN by the Name argument, for
		/// example PatientField1 to Field1.
		/// </summary>
		private string _PatientField1;

		private string _PatientField2;

		private string _PatientField3;

		private string _PatientField4;

		private string _PatientField5;

		private EntitySet<vExternalCompanyPatient> _vExternalCompanyPatients;

		public PatientCustomFieldExternal()
		{
			// Wires the one association's callbacks so that adding or removing a
			// vExternalCompanyPatient updates that child's PatientCustomFieldExternal reference.
			this._vExternalCompanyPatients = new EntitySet<vExternalCompanyPatient>(new Action<vExternalCompanyPatient>(this.attach_vExternalCompanyPatients), new Action<vExternalCompanyPatient>(this.detach_vExternalCompanyPatients));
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field1", Storage="_PatientField1", DbType="NVarChar(75)")]
		public string PatientField1
		{
			get
			{
				return this._PatientField1;
			}
			set
			{
				if ((this._PatientField1 != value))
				{
					this.SendPropertyChanging();
					this._PatientField1 = value;
					this.SendPropertyChanged("PatientField1");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field2", Storage="_PatientField2", DbType="NVarChar(75)")]
		public string PatientField2
		{
			get
			{
				return this._PatientField2;
			}
			set
			{
				if ((this._PatientField2 != value))
				{
					this.SendPropertyChanging();
					this._PatientField2 = value;
					this.SendPropertyChanged("PatientField2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field3", Storage="_PatientField3", DbType="NVarChar(75)")]
		public string PatientField3
		{
			get
			{
				return this._PatientField3;
			}
			set
			{
				if ((this._PatientField3 != value))
				{
					this.SendPropertyChanging();
					this._PatientField3 = value;
					this.SendPropertyChanged("PatientField3");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field4", Storage="_PatientField4", DbType="NVarChar(75)")]
		public string PatientField4
		{
			get
			{
				return this._PatientField4;
			}
			set
			{
				if ((this._PatientField4 != value))
				{
					this.SendPropertyChanging();
					this._PatientField4 = value;
					this.SendPropertyChanged("PatientField4");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field5", Storage="_PatientField5", DbType="NVarChar(75)")]
		public string PatientField5
		{
			get
			{
				return this._PatientField5;
			}
			set
			{
				if ((this._PatientField5 != value))
				{
					this.SendPropertyChanging();
					this._PatientField5 = value;
					this.SendPropertyChanged("PatientField5");
				}
			}
		}
		
		/// <summary>
		/// Joins this row's CompanyID and PatientID to the child's ExternalCompanyID and
		/// ExternalPatientID, in that order, so the child's key columns have different names from
		/// this side.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PatientCustomFieldExternal_vExternalCompanyPatient", Storage="_vExternalCompanyPatients", ThisKey="CompanyID,PatientID", OtherKey="ExternalCompanyID,ExternalPatientID")]
		public EntitySet<vExternalCompanyPatient> vExternalCompanyPatients
		{
			get
			{
				return this._vExternalCompanyPatients;
			}
			set
			{
				// As with the other associations, Assign refills the existing set, so the
				// constructor's callbacks also run for items that arrive this way.
				this._vExternalCompanyPatients.Assign(value);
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
		/// Raises changing on this entity, then sets the child's back-reference to this, mirroring
		/// the attach callbacks on vPatientSleepPhysician.
		/// </summary>
		private void attach_vExternalCompanyPatients(vExternalCompanyPatient entity)
		{
			this.SendPropertyChanging();
			entity.PatientCustomFieldExternal = this;
		}
		
		private void detach_vExternalCompanyPatients(vExternalCompanyPatient entity)
		{
			this.SendPropertyChanging();
			// Setting the reference to null on removal leaves the detached child with no parent on
			// this association.
			entity.PatientCustomFieldExternal = null;
		}
	}
}
#pragma warning restore 1591
