/*
 * Maps rows of the dbo.vPatientSleepLab view: a sleep lab's office name, keyed by company and
 * patient. Two child sets of patient-detail rows join on that key. Each column setter raises a
 * changing event, stores the new value, and raises a changed event, but only when the value
 * differs. Adding or removing a child through either set updates that child's reference to this
 * lab.
 */
namespace Encore.DAL.SQLServer.DBML
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.vPatientSleepLab")]
	public class vPatientSleepLab : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// A single static argument object is reused for every changing event, so it carries no
		/// property name.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _SleepLabCompanyID;
		
		private int _PatientID;
		
		private string _SleepLabName;
		
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;

		public vPatientSleepLab()
		{
			// Wires each set to the private callbacks below, so set membership and the child's
			// reference to this lab change together.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
		}
		
		/// <summary>
		/// The CompanyID column surfaces as SleepLabCompanyID. With PatientID it forms the
		/// composite key, and both associations join on that key.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CompanyID", Storage="_SleepLabCompanyID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short SleepLabCompanyID
		{
			get
			{
				return this._SleepLabCompanyID;
			}
			set
			{
				if ((this._SleepLabCompanyID != value))
				{
					this.SendPropertyChanging();
					this._SleepLabCompanyID = value;
					this.SendPropertyChanged("SleepLabCompanyID");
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
		/// The OfficeName column is exposed as SleepLabName. It is nullable and limited to 50
		/// characters in the database, not in this setter.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="OfficeName", Storage="_SleepLabName", DbType="NVarChar(50)")]
		public string SleepLabName
		{
			get
			{
				return this._SleepLabName;
			}
			set
			{
				if ((this._SleepLabName != value))
				{
					this.SendPropertyChanging();
					this._SleepLabName = value;
					this.SendPropertyChanged("SleepLabName");
				}
			}
		}
		
		/// <summary>
		/// Joins on both key parts in order. A lab with SleepLabCompanyID 5 and PatientID 7
		/// collects detail rows with CompanyID 5 and PatientID 7.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepLab_vPatientDetail", Storage="_vPatientDetails", ThisKey="SleepLabCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assigning refills the existing set rather than replacing it, so the
				// constructor's callbacks still apply.
				this._vPatientDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="vPatientSleepLab_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="SleepLabCompanyID,PatientID", OtherKey="CompanyID,PatientID")]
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
		/// Called before every stored change and every child attach or detach. It does nothing
		/// without subscribers.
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
		
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepLab = this;
		}
		
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepLab = null;
		}
		
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepLab = this;
		}
		
		/// <summary>
		/// Notifies, then clears the child's reference to this lab when it leaves the set.
		/// </summary>
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.vPatientSleepLab = null;
		}
	}
}
