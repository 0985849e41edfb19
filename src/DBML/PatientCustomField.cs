/*
 * Maps one row of dbo.PatientCustomFields, keyed by CompanyID plus PatientID, to a LINQ to SQL
 * entity. It holds five nullable 75-character text fields stored in columns Field1 to Field5. Each
 * setter skips a value equal to the stored one; otherwise it runs the chain of Changing hook,
 * changing notice, field write, changed notice and Changed hook. Patient-detail rows that share
 * both key values form the vPatientDetails set. Adding a row to that set, or removing one, runs
 * attach or detach, which points the row's PatientCustomField at this object or clears it.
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PatientCustomFields")]
	public partial class PatientCustomField : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared argument object with an empty property name serves every PropertyChanging
		/// raise, so no property name reaches listeners.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _CompanyID;
		
		private int _PatientID;
		
		private string _PatientField1;
		
		private string _PatientField2;
		
		private string _PatientField3;
		
		private string _PatientField4;
		
		private string _PatientField5;
		
		/// <summary>
		/// Holds the patient-detail rows whose CompanyID and PatientID equal this row's. The
		/// constructor creates the set, and the setter refills it through Assign.
		/// </summary>
		private EntitySet<vPatientDetail> _vPatientDetails;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// The Changing and Changed hooks do nothing unless another part of this partial class defines
    /// them. A Changing hook runs while the old value is still stored.
    /// </summary>
    partial void OnCreated();
    partial void OnCompanyIDChanging(short value);
    partial void OnCompanyIDChanged();
    partial void OnPatientIDChanging(int value);
    partial void OnPatientIDChanged();
    partial void OnPatientField1Changing(string value);
    partial void OnPatientField1Changed();
    partial void OnPatientField2Changing(string value);
    partial void OnPatientField2Changed();
    partial void OnPatientField3Changing(string value);
    partial void OnPatientField3Changed();
    partial void OnPatientField4Changing(string value);
    partial void OnPatientField4Changed();
    partial void OnPatientField5Changing(string value);
    partial void OnPatientField5Changed();
    #endregion

		public PatientCustomField()
		{
			// The attach and detach callbacks are wired here so membership changes update each
			// row's back reference. OnCreated runs only after the set exists.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			OnCreated();
		}
		
		/// <summary>
		/// CompanyID and PatientID together form the primary key, and the database does not
		/// generate either one, so an unset value is saved as 0.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PatientID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int PatientID
		{
			get
			{
				return this._PatientID;
			}
			set
			{
				// An unchanged value skips everything. Otherwise the changing notice is raised
				// before the write so the old key can be captured first.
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
		
		/// <summary>
		/// OfficeField-style mapping: PatientField1 reads and writes column Field1, and
		/// PatientField2 through PatientField5 map to Field2 through Field5. Null is allowed.
		/// </summary>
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
					this.OnPatientField1Changing(value);
					this.SendPropertyChanging();
					this._PatientField1 = value;
					this.SendPropertyChanged("PatientField1");
					this.OnPatientField1Changed();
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
					this.OnPatientField2Changing(value);
					this.SendPropertyChanging();
					this._PatientField2 = value;
					this.SendPropertyChanged("PatientField2");
					this.OnPatientField2Changed();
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
					this.OnPatientField3Changing(value);
					this.SendPropertyChanging();
					this._PatientField3 = value;
					this.SendPropertyChanged("PatientField3");
					this.OnPatientField3Changed();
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
					this.OnPatientField4Changing(value);
					this.SendPropertyChanging();
					this._PatientField4 = value;
					this.SendPropertyChanged("PatientField4");
					this.OnPatientField4Changed();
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
					this.OnPatientField5Changing(value);
					this.SendPropertyChanging();
					this._PatientField5 = value;
					this.SendPropertyChanged("PatientField5");
					this.OnPatientField5Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PatientCustomField_vPatientDetail", Storage="_vPatientDetails", ThisKey="CompanyID,PatientID", OtherKey="CompanyID,PatientID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			set
			{
				// Assign fills the existing set instead of replacing it, so the constructor's
				// callbacks stay attached.
				this._vPatientDetails.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Every setter and both callbacks call this before changing state; it does nothing when
		/// nobody has subscribed.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new argument object is built for each call because it carries the name of the property
		/// that changed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when a row joins vPatientDetails. It raises the changing notice, then sets the
		/// row's PatientCustomField to this object; detach below sets it to null.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.PatientCustomField = this;
		}
		
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.PatientCustomField = null;
		}
	}
}
#pragma warning restore 1591
