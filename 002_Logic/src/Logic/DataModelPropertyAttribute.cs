using System;

namespace Logic
{
	/// <summary>
	/// A data model member: its order, JSON key (alias), whether it may be absent, whether it is
	/// inline (its fields sit in the parent object), virtual (keyed "inlineAlias_alias" when reached
	/// through an inline parent) or the subtype discriminator, and the default of an absent optional
	/// member. Written positionally, with named ctor arguments p/n/r/d, or with named properties
	/// (ID/Order, Name, Optional/IsOptional, DefaultValue, IsAbstract).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class DataModelPropertyAttribute : PropertyBinderAttribute
	{
		public DataModelPropertyAttribute()
		{
		}

		public DataModelPropertyAttribute(int p, string n) : this(p, n, false, false, false, false, null)
		{
		}

		public DataModelPropertyAttribute(int p, string n, bool r) : this(p, n, r, false, false, false, null)
		{
		}

		public DataModelPropertyAttribute(int p, string n, bool r, string d) : this(p, n, r, false, false, false, d)
		{
		}

		public DataModelPropertyAttribute(int order, string alias = null, bool isOptional = false, bool isComplexProperty = false,
		                                  bool isVirtual = false, bool isSchemaField = false, string defaultValue = null) : base(alias)
		{
			this.order = order;
			this.isOptional = isOptional;
			_isInline = isComplexProperty;
			_isVirtual = isVirtual;
			this.isSchemaField = isSchemaField;
			this.defaultValue = defaultValue;
		}

		public int order;
		public bool isOptional;
		public bool isSchemaField;
		public bool isAbstract;
		public string defaultValue;
		public object defaultObj;

		public int ID { get { return order; } set { order = value; } }
		public int Order { get { return order; } set { order = value; } }
		public string Name { get { return _alias; } set { _alias = value; } }
		public bool Optional { get { return isOptional; } set { isOptional = value; } }
		public bool IsOptional { get { return isOptional; } set { isOptional = value; } }
		public bool IsAbstract { get { return isAbstract; } set { isAbstract = value; } }
		public string DefaultValue { get { return defaultValue; } set { defaultValue = value; } }

		/// <summary>
		/// An absent optional member is not written.
		/// </summary>
		public bool canWriteValue(object value)
		{
			return !isOptional || value != null;
		}

		/// <summary>
		/// Parses the default value string into the member's type.
		/// </summary>
		public void trySetDefaultValue(MarkedMember member)
		{
			if (defaultValue == null || defaultObj != null) {
				return;
			}
			PropertyBinder.convertAndCheckValue(defaultValue, ref defaultObj, PropertyBinder.getPropertyType(member));
		}
	}
}
