#pragma warning disable 1591

namespace Encore.DAL.SQLServer.CustomField
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.FieldDefinition")]
	public partial class FieldDefinition : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _FieldDefinitionID;
		
		private short _CompanyID;
		
		private object _DefaultValue;
		
		private string _Label;
		
		private System.Nullable<int> _MaximumLength;
		
		private System.Nullable<int> _MinimumLength;
		
		private System.Guid _Key;
		
		private short _FieldNameSpaceID;
		
		private bool _RequiredValue;
		
		private byte _ValueColumn;
		
		private EntitySet<FieldAvailableValue> _FieldAvailableValues;
		
		private EntityRef<FieldNameSpace> _FieldNameSpace;

		#region Extensibility Method Definitions
		partial void OnFieldDefinitionIDChanging(int value);
		partial void OnFieldDefinitionIDChanged();
		partial void OnCompanyIDChanging(short value);
		partial void OnCompanyIDChanged();
		partial void OnDefaultValueChanging(object value);
		partial void OnDefaultValueChanged();
		partial void OnLabelChanging(string value);
		partial void OnLabelChanged();
		partial void OnMaximumLengthChanging(System.Nullable<int> value);
		partial void OnMaximumLengthChanged();
		partial void OnMinimumLengthChanging(System.Nullable<int> value);
		partial void OnMinimumLengthChanged();
		partial void OnKeyChanging(System.Guid value);
		partial void OnKeyChanged();
		partial void OnFieldNameSpaceIDChanging(short value);
		partial void OnFieldNameSpaceIDChanged();
		partial void OnRequiredValueChanging(bool value);
		partial void OnRequiredValueChanged();
		partial void OnValueColumnChanging(byte value);
		partial void OnValueColumnChanged();
		#endregion

		public FieldDefinition()
		{
			this._FieldAvailableValues = new EntitySet<FieldAvailableValue>(new Action<FieldAvailableValue>(this.attach_FieldAvailableValues), new Action<FieldAvailableValue>(this.detach_FieldAvailableValues));
			this._FieldNameSpace = default(EntityRef<FieldNameSpace>);
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldDefinitionID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int FieldDefinitionID
		{
			get
			{
				return this._FieldDefinitionID;
			}
			set
			{
				if ((this._FieldDefinitionID != value))
				{
					this.OnFieldDefinitionIDChanging(value);
					this.SendPropertyChanging();
					this._FieldDefinitionID = value;
					this.SendPropertyChanged("FieldDefinitionID");
					this.OnFieldDefinitionIDChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyID", DbType="SmallInt NOT NULL")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultValue", DbType="Variant", UpdateCheck=UpdateCheck.Never)]
		public object DefaultValue
		{
			get
			{
				return this._DefaultValue;
			}
			set
			{
				if ((this._DefaultValue != value))
				{
					this.OnDefaultValueChanging(value);
					this.SendPropertyChanging();
					this._DefaultValue = value;
					this.SendPropertyChanged("DefaultValue");
					this.OnDefaultValueChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Label", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Label
		{
			get
			{
				return this._Label;
			}
			set
			{
				if ((this._Label != value))
				{
					this.OnLabelChanging(value);
					this.SendPropertyChanging();
					this._Label = value;
					this.SendPropertyChanged("Label");
					this.OnLabelChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaximumLength", DbType="Int")]
		public System.Nullable<int> MaximumLength
		{
			get
			{
				return this._MaximumLength;
			}
			set
			{
				if ((this._MaximumLength != value))
				{
					this.OnMaximumLengthChanging(value);
					this.SendPropertyChanging();
					this._MaximumLength = value;
					this.SendPropertyChanged("MaximumLength");
					this.OnMaximumLengthChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MinimumLength", DbType="Int")]
		public System.Nullable<int> MinimumLength
		{
			get
			{
				return this._MinimumLength;
			}
			set
			{
				if ((this._MinimumLength != value))
				{
					this.OnMinimumLengthChanging(value);
					this.SendPropertyChanging();
					this._MinimumLength = value;
					this.SendPropertyChanged("MinimumLength");
					this.OnMinimumLengthChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Key]", Storage="_Key", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid Key
		{
			get
			{
				return this._Key;
			}
			set
			{
				if ((this._Key != value))
				{
					this.OnKeyChanging(value);
					this.SendPropertyChanging();
					this._Key = value;
					this.SendPropertyChanged("Key");
					this.OnKeyChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldNameSpaceID", DbType="SmallInt NOT NULL")]
		public short FieldNameSpaceID
		{
			get
			{
				return this._FieldNameSpaceID;
			}
			set
			{
				if ((this._FieldNameSpaceID != value))
				{
					if (this._FieldNameSpace.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnFieldNameSpaceIDChanging(value);
					this.SendPropertyChanging();
					this._FieldNameSpaceID = value;
					this.SendPropertyChanged("FieldNameSpaceID");
					this.OnFieldNameSpaceIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequiredValue", DbType="Bit NOT NULL")]
		public bool RequiredValue
		{
			get
			{
				return this._RequiredValue;
			}
			set
			{
				if ((this._RequiredValue != value))
				{
					this.OnRequiredValueChanging(value);
					this.SendPropertyChanging();
					this._RequiredValue = value;
					this.SendPropertyChanged("RequiredValue");
					this.OnRequiredValueChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueColumn", DbType="TinyInt NOT NULL")]
		public byte ValueColumn
		{
			get
			{
				return this._ValueColumn;
			}
			set
			{
				if ((this._ValueColumn != value))
				{
					this.OnValueColumnChanging(value);
					this.SendPropertyChanging();
					this._ValueColumn = value;
					this.SendPropertyChanged("ValueColumn");
					this.OnValueColumnChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FieldDefinition_FieldAvailableValue", Storage="_FieldAvailableValues", ThisKey="FieldDefinitionID", OtherKey="FieldDefinitionID")]
		public EntitySet<FieldAvailableValue> FieldAvailableValues
		{
			get
			{
				return this._FieldAvailableValues;
			}
			set
			{
				this._FieldAvailableValues.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FieldNameSpace_FieldDefinition", Storage="_FieldNameSpace", ThisKey="FieldNameSpaceID", OtherKey="FieldNameSpaceID", IsForeignKey=true)]
		public FieldNameSpace FieldNameSpace
		{
			get
			{
				return this._FieldNameSpace.Entity;
			}
			set
			{
				FieldNameSpace previousValue = this._FieldNameSpace.Entity;
				if (((previousValue != value) 
							|| (this._FieldNameSpace.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._FieldNameSpace.Entity = null;
						previousValue.FieldDefinitions.Remove(this);
					}
					this._FieldNameSpace.Entity = value;
					if ((value != null))
					{
						value.FieldDefinitions.Add(this);
						this._FieldNameSpaceID = value.FieldNameSpaceID;
					}
					else
					{
						this._FieldNameSpaceID = default(short);
					}
					this.SendPropertyChanged("FieldNameSpace");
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
		
		private void attach_FieldAvailableValues(FieldAvailableValue entity)
		{
			this.SendPropertyChanging();
			entity.FieldDefinition = this;
		}
		
		private void detach_FieldAvailableValues(FieldAvailableValue entity)
		{
			this.SendPropertyChanging();
			entity.FieldDefinition = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.FieldNameSpace")]
	public partial class FieldNameSpace : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private short _FieldNameSpaceID;
		
		private string _Description;
		
		private EntitySet<FieldDefinition> _FieldDefinitions;

		#region Extensibility Method Definitions
		partial void OnFieldNameSpaceIDChanging(short value);
		partial void OnFieldNameSpaceIDChanged();
		partial void OnDescriptionChanging(string value);
		partial void OnDescriptionChanged();
		#endregion

		public FieldNameSpace()
		{
			this._FieldDefinitions = new EntitySet<FieldDefinition>(new Action<FieldDefinition>(this.attach_FieldDefinitions), new Action<FieldDefinition>(this.detach_FieldDefinitions));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldNameSpaceID", DbType="SmallInt NOT NULL", IsPrimaryKey=true)]
		public short FieldNameSpaceID
		{
			get
			{
				return this._FieldNameSpaceID;
			}
			set
			{
				if ((this._FieldNameSpaceID != value))
				{
					this.OnFieldNameSpaceIDChanging(value);
					this.SendPropertyChanging();
					this._FieldNameSpaceID = value;
					this.SendPropertyChanged("FieldNameSpaceID");
					this.OnFieldNameSpaceIDChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.OnDescriptionChanging(value);
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
					this.OnDescriptionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FieldNameSpace_FieldDefinition", Storage="_FieldDefinitions", ThisKey="FieldNameSpaceID", OtherKey="FieldNameSpaceID")]
		public EntitySet<FieldDefinition> FieldDefinitions
		{
			get
			{
				return this._FieldDefinitions;
			}
			set
			{
				this._FieldDefinitions.Assign(value);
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
		
		private void attach_FieldDefinitions(FieldDefinition entity)
		{
			this.SendPropertyChanging();
			entity.FieldNameSpace = this;
		}
		
		private void detach_FieldDefinitions(FieldDefinition entity)
		{
			this.SendPropertyChanging();
			entity.FieldNameSpace = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.FieldAvailableValue")]
	public partial class FieldAvailableValue : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _FieldAvailableValueID;
		
		private int _FieldDefinitionID;
		
		private object _Value;
		
		private EntityRef<FieldDefinition> _FieldDefinition;

		#region Extensibility Method Definitions
		partial void OnFieldAvailableValueIDChanging(int value);
		partial void OnFieldAvailableValueIDChanged();
		partial void OnFieldDefinitionIDChanging(int value);
		partial void OnFieldDefinitionIDChanged();
		partial void OnValueChanging(object value);
		partial void OnValueChanged();
		#endregion

		public FieldAvailableValue()
		{
			this._FieldDefinition = default(EntityRef<FieldDefinition>);
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldAvailableValueID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int FieldAvailableValueID
		{
			get
			{
				return this._FieldAvailableValueID;
			}
			set
			{
				if ((this._FieldAvailableValueID != value))
				{
					this.OnFieldAvailableValueIDChanging(value);
					this.SendPropertyChanging();
					this._FieldAvailableValueID = value;
					this.SendPropertyChanged("FieldAvailableValueID");
					this.OnFieldAvailableValueIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldDefinitionID", DbType="Int NOT NULL")]
		public int FieldDefinitionID
		{
			get
			{
				return this._FieldDefinitionID;
			}
			set
			{
				if ((this._FieldDefinitionID != value))
				{
					if (this._FieldDefinition.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnFieldDefinitionIDChanging(value);
					this.SendPropertyChanging();
					this._FieldDefinitionID = value;
					this.SendPropertyChanged("FieldDefinitionID");
					this.OnFieldDefinitionIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="Variant NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public object Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
					this.OnValueChanging(value);
					this.SendPropertyChanging();
					this._Value = value;
					this.SendPropertyChanged("Value");
					this.OnValueChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FieldDefinition_FieldAvailableValue", Storage="_FieldDefinition", ThisKey="FieldDefinitionID", OtherKey="FieldDefinitionID", IsForeignKey=true)]
		public FieldDefinition FieldDefinition
		{
			get
			{
				return this._FieldDefinition.Entity;
			}
			set
			{
				FieldDefinition previousValue = this._FieldDefinition.Entity;
				if (((previousValue != value) 
							|| (this._FieldDefinition.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._FieldDefinition.Entity = null;
						previousValue.FieldAvailableValues.Remove(this);
					}
					this._FieldDefinition.Entity = value;
					if ((value != null))
					{
						value.FieldAvailableValues.Add(this);
						this._FieldDefinitionID = value.FieldDefinitionID;
					}
					else
					{
						this._FieldDefinitionID = default(int);
					}
					this.SendPropertyChanged("FieldDefinition");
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.FieldDataType")]
	public partial class FieldDataType : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private byte _FieldDataTypeID;
		
		private string _Description;

		#region Extensibility Method Definitions
		partial void OnFieldDataTypeIDChanging(byte value);
		partial void OnFieldDataTypeIDChanged();
		partial void OnDescriptionChanging(string value);
		partial void OnDescriptionChanged();
		#endregion

		public FieldDataType()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldDataTypeID", DbType="TinyInt NOT NULL", IsPrimaryKey=true)]
		public byte FieldDataTypeID
		{
			get
			{
				return this._FieldDataTypeID;
			}
			set
			{
				if ((this._FieldDataTypeID != value))
				{
					this.OnFieldDataTypeIDChanging(value);
					this.SendPropertyChanging();
					this._FieldDataTypeID = value;
					this.SendPropertyChanged("FieldDataTypeID");
					this.OnFieldDataTypeIDChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(10) NOT NULL", CanBeNull=false)]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.OnDescriptionChanging(value);
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
					this.OnDescriptionChanged();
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

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="EncoreDB")]
	public partial class CustomFieldDataContext : System.Data.Linq.DataContext
	{

        private static global::System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		#region Extensibility Method Definitions
		partial void OnCreated();
		#endregion
		
		public CustomFieldDataContext() : 
				base(global::Encore.DAL.SQLServer.Properties.Settings.Default.EncoreDBConnectionString2, mappingSource)
		{
			OnCreated();
		}
		
		public CustomFieldDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public CustomFieldDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public CustomFieldDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public CustomFieldDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<FieldAvailableValue> FieldAvailableValues
		{
			get
			{
				return this.GetTable<FieldAvailableValue>();
			}
		}
		
		public System.Data.Linq.Table<FieldDataType> FieldDataTypes
		{
			get
			{
				return this.GetTable<FieldDataType>();
			}
		}
		
		public System.Data.Linq.Table<FieldDefinition> FieldDefinitions
		{
			get
			{
				return this.GetTable<FieldDefinition>();
			}
		}
		
		public System.Data.Linq.Table<FieldNameSpace> FieldNameSpaces
		{
			get
			{
				return this.GetTable<FieldNameSpace>();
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
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.GetCompanyIDByUsername")]
		public int GetCompanyIDByUsername([global::System.Data.Linq.Mapping.ParameterAttribute(Name="Username", DbType="NVarChar(50)")] string username, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="CompanyID", DbType="SmallInt")] ref System.Nullable<short> companyID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), username, companyID);
			companyID = ((System.Nullable<short>)(result.GetParameterValue(1)));
			return ((int)(result.ReturnValue));
		}
	}
}
#pragma warning restore 1591
