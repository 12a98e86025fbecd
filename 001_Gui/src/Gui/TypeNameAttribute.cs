namespace Gui
{
	using System;

	/// <summary>
	/// Widget type name attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class TypeNameAttribute : Attribute
	{
		/// <summary>
		/// Type name.
		/// </summary>
		public string TypeName { get; private set; }

		/// <summary>
		/// Type name attribute constructor.
		/// </summary>
		/// <param name="typeName">Type name.</param>
		public TypeNameAttribute() { }
		/// <summary>
		/// The parameterless constructor leaves TypeName null. Only this overload sets it.
		/// </summary>
		public TypeNameAttribute(string typeName)
			: base()
		{
			TypeName = typeName;
		}
	}
}
