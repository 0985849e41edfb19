/*
 * Maps rows of the dbo.vPatientPcpPhysician view, each holding a physician's name parts and title,
 * keyed by company and patient. Two child sets of patient-detail rows join on that pair. Column
 * setters notify before and after each real change, in that order, for change tracking. The sets'
 * add and remove callbacks keep each child's reference to its physician in step with set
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vPatientPcpPhysician")]
	public class vPatientPcpPhysician : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared across all instances: it is created once, and its empty property name means a
		/// changing notification never says which property is affected.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _PCPCompanyID;
		
		private int _PatientID;
		
		private string _PCPLastName;
		
		private string _PCPFirstName;
		
		private string _PCPMiddleName;
		
		private string _PCPTitle;
		
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;

		public vPatientPcpPhysician()
		{
			// The constructor must create both sets with their callbacks. Without this, the
			// association getters would return null, and adding a child would not update the
			// child's back-reference.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
		}
		
		/// <summary>
		/// The property PCPCompanyID reads the CompanyID column. With PatientID it forms the
		/// composite primary key that the associations below join on.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CompanyID", Storage="_PCPCompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short PCPCompanyID
		{
			get
			{
				return this._PCPCompanyID;
			}
			set
			{
				// The equality check suppresses events when the value is unchanged, so
				// re-assigning the same number marks nothing dirty.
				if ((this._PCPCompanyID != value))
				{
					this.SendPropertyChanging();
					this._PCPCompanyID = value;
					this.SendPropertyChanged("PCPCompanyID");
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
		/// Unlike a NOT NULL column, these name columns carry no CanBeNull=false, so null is a
		/// valid stored value. The 25-character limit is enforced only by the database column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="LastName", Storage="_PCPLastName", DbType="NVarChar(25)")]
		public string PCPLastName
		{
			get
			{
				return this._PCPLastName;
			}
			set
			{
				if ((this._PCPLastName != value))
				{
					this.SendPropertyChanging();
					this._PCPLastName = value;
					this.SendPropertyChanged("PCPLastName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="FirstName", Storage="_PCPFirstName", DbType="NVarChar(25)")]
		public string PCPFirstName
		{
			get
			{
				return this._PCPFirstName;
			}
			set
			{
				if ((this._PCPFirstName != value))
				{
					this.SendPropertyChanging();
					this._PCPFirstName = value;
					this.SendPropertyChanged("PCPFirstName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="MiddleName", Storage="_PCPMiddleName", DbType="NVarChar(25)")]
		public string PCPMiddleName
		{
			get
			{
				return this._PCPMiddleName;
			}
			set
			{
				if ((this._PCPMiddleName != value))
				{
					this.SendPropertyChanging();
					this._PCPMiddleName = value;
					this.SendPropertyChanged("PCPMiddleName");
				}
			}
		}
		
		/// <summary>
		/// Title allows up to 50 characters in the database. The setter performs no length check.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Title", Storage="_PCPTitle", DbType="NVarChar(50)")]
		public string PCPTitle
		{
			get
			{
				return this._PCPTitle;
			}
			set
			{
				if ((this._PCPTitle != value))
				{
					this.SendPropertyChanging();
					this._PCPTitle = value;
					this.SendPropertyChanged("PCPTitle");
				}
			}
		}
		
		/// <summary>
		/// Children match when their CompanyID equals PCPCompanyID and their PatientID equals
		/// PatientID. Both parts must agree, so a child with the right patient but a different
		/// company is not included.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientPcpPhysician_vPatientDetail", Storage="_vPatientDetails", ThisKey="PCPCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assign reloads this same set from the given entities. Because the instance stays
				// the same, its attach and detach callbacks keep running for the new contents.
				this._vPatientDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientPcpPhysician_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="PCPCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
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
		
		/// <summary>
		/// Unlike the changing event, a new argument object carrying the property name is built for
		/// each call, so listeners can tell which member changed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Notifies first and then sets the child's reference, so a tracker sees this physician
		/// change before the link is recorded.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientPcpPhysician = this;
		}
		
		/// <summary>
		/// Sets the child's reference to null on removal, leaving it with no physician.
		/// </summary>
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientPcpPhysician = null;
		}
		
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientPcpPhysician = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientPcpPhysician = null;
		}
	}
}
