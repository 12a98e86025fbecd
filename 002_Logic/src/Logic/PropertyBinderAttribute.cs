using System;

namespace Logic
{
	/// <summary>
	/// Marks a field or property that Logic.PropertyBinder reads and writes by its alias; without an
	/// alias the binder gives it the member name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class PropertyBinderAttribute : Attribute
	{
		public PropertyBinderAttribute()
		{
		}

		public PropertyBinderAttribute(string alias)
		{
			_alias = alias;
		}

		public string alias { get { return _alias; } }

		public bool isInline { get { return _isInline; } }

		public bool isVirtual { get { return _isVirtual; } }

		public void setAlias(string alias)
		{
			_alias = alias;
		}

		protected string _alias;
		protected bool _isInline;
		protected bool _isVirtual;
	}
}
