using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A field or property with the attribute that marks it.
/// </summary>
public sealed class MarkedMember
{
	public MemberInfo member;
	public Attribute attribute;

	public MarkedMember(MemberInfo member, Attribute attribute)
	{
		this.member = member;
		this.attribute = attribute;
	}

	/// <summary>
	/// Instance fields and properties of the type carrying attrType (or a subclass of it), one
	/// entry per attribute; with inherit the members of its base classes are included, base
	/// members last. A property overridden with its own attributes counts once, as the override.
	/// </summary>
	public static List<MarkedMember> GetMarkedMembers(Type type, Type attrType, bool inherit)
	{
		var result = new List<MarkedMember>();
		var overridden = new HashSet<MethodInfo>();
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(object); t = inherit ? t.BaseType : null) {
			foreach (MemberInfo member in t.GetMembers(flags)) {
				if (member.MemberType != MemberTypes.Field && member.MemberType != MemberTypes.Property) {
					continue;
				}
				object[] attributes = member.GetCustomAttributes(attrType, false);
				PropertyInfo property = member as PropertyInfo;
				if (attributes.Length > 0 && property != null) {
					MethodInfo accessor = property.GetGetMethod(true) ?? property.GetSetMethod(true);
					if (accessor != null && !overridden.Add(accessor.GetBaseDefinition())) {
						continue;
					}
				}
				foreach (object attribute in attributes) {
					result.Add(new MarkedMember(member, (Attribute)attribute));
				}
			}
		}
		return result;
	}
}

/// <summary>
/// A type with the attribute that marks it.
/// </summary>
public sealed class MarkedType
{
	public Type type;
	public Attribute attribute;

	public MarkedType(Type type, Attribute attribute)
	{
		this.type = type;
		this.attribute = attribute;
	}

	/// <summary>
	/// The game's types carrying attrType.
	/// </summary>
	public static List<MarkedType> GetMarkedTypes(Type attrType, bool inherit)
	{
		var result = new List<MarkedType>();
		foreach (Type type in typeof(MarkedType).Assembly.GetTypes()) {
			object[] attributes = type.GetCustomAttributes(attrType, inherit);
			if (attributes.Length > 0) {
				result.Add(new MarkedType(type, (Attribute)attributes[0]));
			}
		}
		return result;
	}
}
