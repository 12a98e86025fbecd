/*
 * Maps binding keys to the fields and properties marked with BindAttribute, and to the fields
 * marked with BindWidgetAttribute. Results are cached per type in static dictionaries, so each
 * type is scanned by reflection only once. Empty or duplicate keys are logged and skipped, and the
 * first member met for a key wins. Widget bindings accept fields only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Gui
{
	public abstract class BindingAttribute : Attribute
	{
		public string BindingKey { get; protected set; }

		protected BindingAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class BindWidgetAttribute : BindingAttribute
	{
		public BindWidgetAttribute() { }

		/// <summary>
		/// The key can be given either to this constructor or to the name property. The
		/// parameterless constructor leaves it unset, and such a field is skipped with an error.
		/// </summary>
		public BindWidgetAttribute(string AttributeKey)
		{ BindingKey = AttributeKey; }

		/// <summary>The key, for the form [BindWidget(name = "...")].</summary>
		public string name
		{
			get { return BindingKey; }
			set { BindingKey = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public sealed class BindAttribute : BindingAttribute
	{
		public BindAttribute(string WidgetKey)
		{ BindingKey = WidgetKey; }
	}

	public static class AttributeBindings
	{
		private static Dictionary<Type, Dictionary<string, Tuple.CTuple<FieldInfo, PropertyInfo>>> Cache =
			new Dictionary<Type, Dictionary<string, Tuple.CTuple<FieldInfo, PropertyInfo>>>();

		/// <summary>
		/// Both fields and properties are collected, including inherited ones, because the last
		/// argument to GetMarkedMembers is true.
		/// </summary>
		public static Dictionary<string, Tuple.CTuple<FieldInfo, PropertyInfo>> Get(Type type)
		{
			Dictionary<string, Tuple.CTuple<FieldInfo, PropertyInfo>> bindings = null;
			if (!Cache.TryGetValue(type, out bindings))
			{
				bindings = new Dictionary<string, Tuple.CTuple<FieldInfo, PropertyInfo>>();

				foreach (MarkedMember markedField in MarkedMember.GetMarkedMembers(type, typeof(BindAttribute), true))
				{
					var memberInfo = markedField.member;
					string attributeKey = (markedField.attribute as BindAttribute).BindingKey;
					if (string.IsNullOrEmpty(attributeKey))
					{
						Log.e("{0}.{1} binding attribute skipped - Empty binding key",
							type, memberInfo.Name);
					}
					else if (bindings.ContainsKey(attributeKey))
					{
						Log.e("{0}.{1} \"{2}\" binding attribute skipped - Duplicate binding key",
							type, memberInfo.Name, attributeKey);
					}
					else
					{
						// Exactly one slot of the pair is non-null, depending on whether the
						// member is a field or a property.
						bindings.Add(attributeKey, Tuple.CTuple.Create(memberInfo as FieldInfo, memberInfo as PropertyInfo));
					}
				}

				Cache.Add(type, bindings);
			}
			return bindings;
		}
	}

	public sealed class WidgetBindings
	{
		private static Dictionary<Type, Dictionary<string, FieldInfo>> Cache =
			new Dictionary<Type, Dictionary<string, FieldInfo>>();

		public static Dictionary<string, FieldInfo> Get(Type type)
		{
			Dictionary<string, FieldInfo> bindings = null;
			if (!Cache.TryGetValue(type, out bindings))
			{
				bindings = new Dictionary<string, FieldInfo>();

				// A BindWidget mark on a property is logged and dropped, so only fields reach the
				// map.
				foreach (MarkedMember markedField in MarkedMember.GetMarkedMembers(type, typeof(BindWidgetAttribute), true))
				{
					var memberInfo = markedField.member;
					string bindingKey = (markedField.attribute as BindWidgetAttribute).BindingKey;
					
					if (string.IsNullOrEmpty(bindingKey))
					{
						Log.e("{0}.{1} binding attribute skipped - Empty binding key",
							type.Name, memberInfo.Name);
					}
					else if (bindings.ContainsKey(bindingKey))
					{
						Log.e("{0}.{1} binding attribute skipped - Duplicate binding key \"{2}\"",
							type.Name, memberInfo.Name, bindingKey);
					}
					else
					{
						var fieldInfo = memberInfo as FieldInfo;
						if (fieldInfo == null)
						{
							Log.e("{0}.{1} binding attribute skipped - Only field members allowed",
								type.Name, memberInfo.Name);
						}
						else
						{
							bindings.Add(bindingKey, fieldInfo);
						}
					}
				}

				Cache.Add(type, bindings);
			}

			return bindings;
		}
	}
}
