/*
 * Maps rows of the dbo.vPatientClinician view to objects for LINQ to SQL. Each object holds a
 * clinician's name parts, keyed by company and patient, plus two child sets of patient-detail rows
 * joined on that same pair. Every column setter raises PropertyChanging, stores the value, then
 * raises PropertyChanged with the property name, so a tracking DataContext can follow edits. Both
 * child sets call back into this class when entities are added or removed, so each child points at
 * this parent.
 */
namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vPatientClinician")]
	public class vPatientClinician : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance serves every changing notification, so edits allocate nothing. Its
		/// property name is empty, so listeners learn only that the object is about to change, not
		/// which member.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _ClinCompanyID;
		
		private int _PatientID;
		
		private string _ClinicianLastName;
		
		private string _ClinicianFirstName;
		
		private string _ClinicianMiddleName;
		
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;

		public vPatientClinician()
		{
			// The attach and detach callbacks run whenever an entity enters or leaves the set,
			// which keeps the child's back-reference in step with the set's contents.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
		}
		
		/// <summary>
		/// The database column is CompanyID but the property is ClinCompanyID. Together with
		/// PatientID it forms a two-part key, so the same patient number can occur under different
		/// companies.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CompanyID", Storage="_ClinCompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short ClinCompanyID
		{
			get
			{
				return this._ClinCompanyID;
			}
			set
			{
				// Assigning the value already held raises no events, so the tracker records no
				// edit.
				if ((this._ClinCompanyID != value))
				{
					this.SendPropertyChanging();
					this._ClinCompanyID = value;
					this.SendPropertyChanged("ClinCompanyID");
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
		/// CanBeNull=false marks the column as non-null for the mapping only. The setter itself
		/// accepts null and does not check the 25-character limit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LastName", Storage="_ClinicianLastName", DbType="NVarChar(25) NOT NULL", CanBeNull=false)]
		public string ClinicianLastName
		{
			get
			{
				return this._ClinicianLastName;
			}
			set
			{
				if ((this._ClinicianLastName != value))
				{
					this.SendPropertyChanging();
					this._ClinicianLastName = value;
					this.SendPropertyChanged("ClinicianLastName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="FirstName", Storage="_ClinicianFirstName", DbType="NVarChar(25) NOT NULL", CanBeNull=false)]
		public string ClinicianFirstName
		{
			get
			{
				return this._ClinicianFirstName;
			}
			set
			{
				if ((this._ClinicianFirstName != value))
				{
					this.SendPropertyChanging();
					this._ClinicianFirstName = value;
					this.SendPropertyChanged("ClinicianFirstName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="MiddleName", Storage="_ClinicianMiddleName", DbType="NVarChar(25)")]
		public string ClinicianMiddleName
		{
			get
			{
				return this._ClinicianMiddleName;
			}
			set
			{
				if ((this._ClinicianMiddleName != value))
				{
					this.SendPropertyChanging();
					this._ClinicianMiddleName = value;
					this.SendPropertyChanged("ClinicianMiddleName");
				}
			}
		}
		
		/// <summary>
		/// ThisKey names this class's properties and OtherKey the child's, matched in order. For
		/// example, a clinician with ClinCompanyID 3 and PatientID 42 pairs with detail rows whose
		/// CompanyID is 3 and PatientID is 42.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientClinician_vPatientDetail", Storage="_vPatientDetails", ThisKey="ClinCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assign replaces the contents of the existing set instead of swapping the field,
				// so the callbacks wired in the constructor stay in effect.
				this._vPatientDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientClinician_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="ClinCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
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
		/// Raised before each stored change so a tracking context can capture the old state. It is
		/// skipped when there are no subscribers.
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
		/// Raising the changing event before the child's reference is set lets a tracker record
		/// this parent as modified when a child joins.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientClinician = this;
		}
		
		/// <summary>
		/// Mirrors attach: it clears the child's reference to this parent so a removed child no
		/// longer claims it.
		/// </summary>
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientClinician = null;
		}
		
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientClinician = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientClinician = null;
		}
	}
}
