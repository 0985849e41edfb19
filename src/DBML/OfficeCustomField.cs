/*
 * Maps one row of dbo.OfficeCustomFields, keyed by CompanyID plus OfficeID, to a LINQ to SQL
 * entity with five nullable text fields. Every scalar setter runs the same chain: it skips when
 * the value is unchanged, then calls the Changing hook, raises PropertyChanging, stores the value,
 * raises PropertyChanged and calls the Changed hook. Raising PropertyChanging before the write
 * lets a change tracker capture the old state. Two child sets of patient-detail rows are matched
 * on the same two key columns. Adding a row to either set, or removing one, runs an attach or
 * detach callback that points the row's OfficeCustomField reference at this object or at null.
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.OfficeCustomFields")]
	public partial class OfficeCustomField : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Every PropertyChanging raise passes this one shared argument object, so setters allocate
		/// nothing for it. Its property name is empty, so listeners learn only that this entity is
		/// about to change, not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _OfficeID;
		
		private short _CompanyID;
		
		private string _OfficeField1;
		
		private string _OfficeField2;
		
		private string _OfficeField3;
		
		private string _OfficeField4;
		
		private string _OfficeField5;
		
		/// <summary>
		/// Holds the patient-detail rows whose CompanyID and OfficeID equal this row's. The
		/// constructor creates the set, and the property setter fills it with Assign instead of
		/// replacing the set object.
		/// </summary>
		private EntitySet<vPatientDetail> _vPatientDetails;
		
		private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Another part of this partial class may define these hooks; where none does, the calls in the
    /// constructor and setters do nothing. Each Changing hook receives the new value while the old
    /// one is still stored in the field.
    /// </summary>
    partial void OnCreated();
    partial void OnOfficeIDChanging(int value);
    partial void OnOfficeIDChanged();
    partial void OnCompanyIDChanging(short value);
    partial void OnCompanyIDChanged();
    partial void OnOfficeField1Changing(string value);
    partial void OnOfficeField1Changed();
    partial void OnOfficeField2Changing(string value);
    partial void OnOfficeField2Changed();
    partial void OnOfficeField3Changing(string value);
    partial void OnOfficeField3Changed();
    partial void OnOfficeField4Changing(string value);
    partial void OnOfficeField4Changed();
    partial void OnOfficeField5Changing(string value);
    partial void OnOfficeField5Changed();
    #endregion

		public OfficeCustomField()
		{
			// Registering the callbacks here makes every add or remove on the two sets update the
			// row's back reference. OnCreated is called last, so a hook finds both sets already
			// built.
			this._vPatientDetails = new EntitySet<vPatientDetail>(new Action<vPatientDetail>(this.attach_vPatientDetails), new Action<vPatientDetail>(this.detach_vPatientDetails));
			this._vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(new Action<vPatientDetail_ExternalOnly>(this.attach_vPatientDetail_ExternalOnlies), new Action<vPatientDetail_ExternalOnly>(this.detach_vPatientDetail_ExternalOnlies));
			OnCreated();
		}
		
		/// <summary>
		/// OfficeID and CompanyID together form the primary key. Neither is generated by the
		/// database, so a value left unset is saved as 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int OfficeID
		{
			get
			{
				return this._OfficeID;
			}
			set
			{
				// Assigning the current value returns at once, so no hook or event fires and no
				// change is recorded. The changing notice comes before the field write so the old
				// value can still be read.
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
		/// The property name differs from the column: OfficeField1 reads and writes column Field1,
		/// and the next four properties map to Field2 through Field5 the same way. These columns
		/// are nullable and hold at most 75 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field1", Storage="_OfficeField1", DbType="NVarChar(75)")]
		public string OfficeField1
		{
			get
			{
				return this._OfficeField1;
			}
			set
			{
				if ((this._OfficeField1 != value))
				{
					this.OnOfficeField1Changing(value);
					this.SendPropertyChanging();
					this._OfficeField1 = value;
					this.SendPropertyChanged("OfficeField1");
					this.OnOfficeField1Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field2", Storage="_OfficeField2", DbType="NVarChar(75)")]
		public string OfficeField2
		{
			get
			{
				return this._OfficeField2;
			}
			set
			{
				if ((this._OfficeField2 != value))
				{
					this.OnOfficeField2Changing(value);
					this.SendPropertyChanging();
					this._OfficeField2 = value;
					this.SendPropertyChanged("OfficeField2");
					this.OnOfficeField2Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field3", Storage="_OfficeField3", DbType="NVarChar(75)")]
		public string OfficeField3
		{
			get
			{
				return this._OfficeField3;
			}
			set
			{
				if ((this._OfficeField3 != value))
				{
					this.OnOfficeField3Changing(value);
					this.SendPropertyChanging();
					this._OfficeField3 = value;
					this.SendPropertyChanged("OfficeField3");
					this.OnOfficeField3Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field4", Storage="_OfficeField4", DbType="NVarChar(75)")]
		public string OfficeField4
		{
			get
			{
				return this._OfficeField4;
			}
			set
			{
				if ((this._OfficeField4 != value))
				{
					this.OnOfficeField4Changing(value);
					this.SendPropertyChanging();
					this._OfficeField4 = value;
					this.SendPropertyChanged("OfficeField4");
					this.OnOfficeField4Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Field5", Storage="_OfficeField5", DbType="NVarChar(75)")]
		public string OfficeField5
		{
			get
			{
				return this._OfficeField5;
			}
			set
			{
				if ((this._OfficeField5 != value))
				{
					this.OnOfficeField5Changing(value);
					this.SendPropertyChanging();
					this._OfficeField5 = value;
					this.SendPropertyChanged("OfficeField5");
					this.OnOfficeField5Changed();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeCustomField_vPatientDetail", Storage="_vPatientDetails", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID")]
		public EntitySet<vPatientDetail> vPatientDetails
		{
			get
			{
				return this._vPatientDetails;
			}
			// Assign fills the existing set instead of swapping the set object, so the callbacks
			// wired in the constructor stay attached.
			set
			{
				this._vPatientDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OfficeCustomField_vPatientDetail_ExternalOnly", Storage="_vPatientDetail_ExternalOnlies", ThisKey="CompanyID,OfficeID", OtherKey="CompanyID,OfficeID")]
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
		/// Called before state changes from every setter and from every attach or detach callback;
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
		/// Runs when a row is added to vPatientDetails. It raises the changing notice for this
		/// object, then points the row's OfficeCustomField at this object; the detach callback
		/// below sets it to null instead.
		/// </summary>
		private void attach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.OfficeCustomField = this;
		}
		
		private void detach_vPatientDetails(vPatientDetail entity)
		{
			this.SendPropertyChanging();
			entity.OfficeCustomField = null;
		}
		
		/// <summary>
		/// Does the same for the ExternalOnly set, keeping that row's OfficeCustomField reference
		/// in step with set membership.
		/// </summary>
		private void attach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.OfficeCustomField = this;
		}
		
		private void detach_vPatientDetail_ExternalOnlies(vPatientDetail_ExternalOnly entity)
		{
			this.SendPropertyChanging();
			entity.OfficeCustomField = null;
		}
	}
}
#pragma warning restore 1591
