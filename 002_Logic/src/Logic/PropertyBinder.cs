/*
 * Binds values to the fields and properties of an object by string key, using reflection over
 * members marked with binder attributes, and turns data-model objects into LitJson JsonData and
 * back. A PropertyBinder wraps one acceptor object. Building one scans the acceptor's type into
 * static caches that every binder shares: alias-to-member maps, data-model member lists sorted by
 * order, marked model types, and which of those types are the base of another model. Setting and
 * getting walk the alias map, recurse into inline members through temporary binders, and prefix
 * virtual aliases with the inline member's alias. JSON writing and reading use the same caches,
 * flatten inline members into the parent object, and use a discriminator field to pick a subclass
 * when the declared type is the base of another model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using UnityEngine;
using LitJson;
using proto.protobuf.util;

namespace Logic {
	public sealed class PropertyBinder {

		#region Ctor

		/// <summary>
		/// Builds bindings for the acceptor's runtime type. A null acceptor leaves the binder with
		/// no property map, so it has to get one through setAcceptor before binding or reading.
		/// </summary>
		public PropertyBinder(object acceptor) {

			_acceptor = acceptor;
			if (_acceptor == null) {
				return;
			}

			// Passing this lets the static initializer hand the cached alias map for the type
			// straight to this instance.
			_initBindings(_acceptor.GetType(), this);
		}

		#endregion

		#region Init members

		/// <summary>
		/// All the caches below are static, keyed by type and shared by every binder. This lock
		/// guards only their filling in _initBindings; lookups elsewhere read them without it.
		/// </summary>
		private static object _init_locker = new object();
		// Type, MarkedType
		private static Dictionary<Type, MarkedType> _markedTypesCache = new Dictionary<Type, MarkedType>();
		// Type, bool (use for inheritance model)
		private static Dictionary<Type, bool> _inheritedTypesCache = new Dictionary<Type, bool>();
		//--- PropertyBinder Cache
		// Accept type, <alias, MarkedMember>
		private static Dictionary<Type, Dictionary<string, MarkedMember>> _markedMembersCache = new Dictionary<Type, Dictionary<string, MarkedMember>>();
		//---- DataModel cache
		// DataModel Type, List<MarkedField>
		private static Dictionary<Type, List<MarkedMember>> _dataModelMembersCache = new Dictionary<Type, List<MarkedMember>>();
		// Type, Scheme field
		private static Dictionary<Type, MarkedMember> _schemaFielsMemberCache = new Dictionary<Type, MarkedMember>();
		#endregion

		/// <summary>
		/// Rebinds an existing binder to another object. The alias map depends only on the type, so
		/// it is rebuilt only when the new acceptor's type differs; for the same type only the
		/// target object changes. A null argument is logged and leaves the binder as it was.
		/// </summary>
		public void setAcceptor(object acceptor) {
			
			if(acceptor == null) {
				Log.e("Acceptor must not be null");
				return;
			}

			bool reinit = false;
			if(_acceptor == null || _acceptor.GetType() != acceptor.GetType()) {
				reinit = true;
			}

			_acceptor = acceptor;

			if(reinit) {
				_initBindings(_acceptor.GetType(), this);
			}
		}

		#region Init caches
		/// <summary>
		/// Step 3 derives its list from the member map that step 2 puts into the cache, so swapping
		/// them would leave the type with no data-model members. A null binder only fills the
		/// caches, as the schema and inline-field lookups do.
		/// </summary>
		private static void _initBindings(Type type, PropertyBinder binder) {
			lock (_init_locker) {
				//1. Must be first
				_initDataModelTypesCache();
				//2. PropertyBinder initialization
				_initMembersCache(type, binder);
				//3. Data model initialization
				_initDataModelCache(type);
			}
		}
		//---- Data model cache
		private static void _initDataModelCache(Type type) {
			if(_markedMembersCache == null) {
				return;
			}
			// Each type's list is built once; later calls return early.
			if(_dataModelMembersCache.ContainsKey(type)) {
				return;
			}
			
			Dictionary<string, MarkedMember> members = null;
			// Types with no binder-marked members never enter the member cache, so they get no
			// data-model list and _getDataModelBindings later reports them as having none.
			if(!_markedMembersCache.TryGetValue(type, out members)) {
				return;
			}
			
			List<MarkedMember> values = new List<MarkedMember>();
			foreach(var pair in members) {
				// Only members carrying the data-model attribute are serialized; plain binder
				// members are left out. Defaults are primed here, once per type, before any read
				// uses defaultObj.
				if(pair.Value.attribute is DataModelPropertyAttribute) {
					((DataModelPropertyAttribute)pair.Value.attribute).trySetDefaultValue(pair.Value);
					
					values.Add(pair.Value);
				}
			}
			
			// Sorting by order fixes the JSON field sequence and the positional mapping used by
			// the inline array form; orders 2, 0, 1 come out as 0, 1, 2. List.Sort is not stable,
			// so members with equal order have no fixed relative position.
			values.Sort((item1, item2) => {
				DataModelPropertyAttribute ordr1 = (DataModelPropertyAttribute)item1.attribute;
				DataModelPropertyAttribute ordr2 = (DataModelPropertyAttribute)item2.attribute;
				return ordr1.order.CompareTo(ordr2.order);				
			});

			_dataModelMembersCache.Add(type, values);
		}

		/// <summary>
		/// Runs only while the model-type cache is empty, so the scan of DataModelAttribute types
		/// happens once as soon as at least one such type exists.
		/// </summary>
		private static void _initDataModelTypesCache() {
			if(_markedTypesCache.Count > 0) {
				return;
			}
			
			List<MarkedType> valList = MarkedType.GetMarkedTypes(typeof(DataModelAttribute), false);
			foreach(MarkedType item in valList) {
				_markedTypesCache.Add(item.type, item);
			}

			// Records every model type that is the direct BaseType of another model type. If Unit
			// and Hero : Unit are both models, Unit is recorded and Hero is not, unless some model
			// derives from Hero. Only the immediate base counts.
			foreach(KeyValuePair<Type, MarkedType> pair in _markedTypesCache) {
				System.Type baseType = pair.Key.BaseType;
				if(_inheritedTypesCache.ContainsKey(baseType)) {
					continue;
				}
				if(!_markedTypesCache.ContainsKey(baseType)) {
					continue;
				}

				_inheritedTypesCache.Add(baseType, true);
			}
		}
		
		/// <summary>
		/// Instance shortcut that refreshes this binder's own alias map.
		/// </summary>
		private void _initMembersCache(Type type) {
			_initMembersCache(type, this);
		}

		/// <summary>
		/// On a cache miss, collects the members marked with PropertyBinderAttribute and keys them
		/// by alias. A type with no marked members is not cached, so every binder for it rescans
		/// the type and gets an empty map.
		/// </summary>
		private static void _initMembersCache(Type type, PropertyBinder binder) {

			Dictionary<string, MarkedMember> members = null;
			if(_markedMembersCache.ContainsKey(type)) {
				members = _markedMembersCache[type];
			} else {
				members = new Dictionary<string, MarkedMember>();
				List<MarkedMember> valList = MarkedMember.GetMarkedMembers(type, typeof(PropertyBinderAttribute), true);

				foreach(MarkedMember item in valList) {
					PropertyBinderAttribute binderAttr = (PropertyBinderAttribute)item.attribute;
					// An empty alias is replaced by the member name on the attribute object
					// itself, so later readers of alias, including JSON field names, see the
					// member name.
					if(string.IsNullOrEmpty(binderAttr.alias)) {
						binderAttr.setAlias(item.member.Name);
					}
					// Aliases must be unique per type. The first member returned keeps the key;
					// later ones are logged and dropped.
					if(members.ContainsKey(binderAttr.alias)) {
						Log.e("{0}.{1} binding attribute skipped. Duplicate key \"{2}\".",
						          type, item.member.Name, binderAttr.alias);
						continue;
					}
					
					members.Add(binderAttr.alias, item);
				}

				if (members.Count > 0) { 
					_markedMembersCache.Add(type, members);
				}
            }

			// The binder receives the cached dictionary instance itself, which every binder of the
			// same type shares.
			if (binder != null) {
				binder._properties = members;
			}
		}
        #endregion

        #region Bind properties
        /// <summary>
        /// With ignoreInline true, the alias is looked up only among this type's own members; with
        /// false, inline members are also searched recursively. warningUnknown logs a warning when
        /// nothing matched. Returns true only when a member was found and the value assigned.
        /// </summary>
        public bool bindPropertyAttribute(string name, object value, bool ignoreInline, bool warningUnknown) {
			return _bindPropertyAttribute(name, value, ignoreInline, null, warningUnknown);
        }

		/// <summary>
		/// Checks run in order: empty name, empty property map, null acceptor; each is logged and
		/// answered with false. aliasPrefix is the alias of the inline member this binder was
		/// created for and is used to match virtual members. Any exception from lookup, conversion
		/// or reflection is logged and gives false.
		/// </summary>
		private bool _bindPropertyAttribute(string name, object value, bool ignoreInline, string aliasPrefix, bool warningUnknown) {
			if(string.IsNullOrEmpty(name)) {
				Log.e("Failed to bind attribute. Empty binding key.");
				return false; 
			}

			if(_properties.Count == 0) { 
				Log.e("Failed to bind attribute. Empty properties list.");
                return false;
			}
			
			if(_acceptor == null) {
				Log.e("Failed to bind attribute \"{0}\". Acceptor is null.", name);
				return false;
			}

			try {
								
				// On the direct path, a miss falls through to the warning below without scanning
				// inline members.
				if(ignoreInline) {
					MarkedMember membValue = null;
					if (_properties.TryGetValue(name, out membValue) && membValue != null) {
						// A hit whose member is neither a field nor a property, or whose value
						// fails conversion, is reported as a failure, not as a miss.
						if(!_bindProperty(_acceptor, membValue, value)) {
							Log.e("Failed to bind attribute\"{0}\". {1}.{2} must be a data member.", name, membValue.member.ReflectedType, membValue.member.Name);
							return false;
						}
						return true;
					}
						
					// Skipped for direct binding
				} else
				if (_bindPropertyAttributeInternal(name, value, ignoreInline, aliasPrefix, warningUnknown)) {
					return true;
				}

				if (warningUnknown) {
					Log.w("Failed to bind attribute\"{0}\". Attribute not found.", name);
				}

			} catch (Exception ex) {
				Log.e("Failed to bind attribute \"{0}\". {1}", name, ex.ToString());
				return false;
			}

			return false;
        }

		/// <summary>
		/// Walks the members in dictionary order; the first match wins. Each inline member gets a
		/// fresh binder over its current value, with this member's alias as prefix, so only virtual
		/// members inside it are renamed. With inline alias "pos", an inner virtual "x" matches the
		/// name "pos_x" and a non-virtual inner "y" matches plain "y".
		/// </summary>
		private bool _bindPropertyAttributeInternal(string name, object value, bool ignoreInline, string aliasPrefix, bool warningUnknown) {
			// fill data
			foreach(KeyValuePair<string, MarkedMember> pair in _properties) {
				PropertyBinderAttribute binderAttr = (PropertyBinderAttribute)pair.Value.attribute;
				string propName = pair.Key;
				
				if(binderAttr.isInline) { // for inline
					object inlineObj = _getValue(pair.Value, _acceptor);
					// A null inline member is created with its parameterless constructor and
					// assigned before it is searched, so a lookup creates empty inline objects
					// even when the name is not found inside them.
					if(inlineObj == null) {
						Type inlineType = getPropertyType(pair.Value);
						inlineObj = Activator.CreateInstance(inlineType);
						_bindProperty(_acceptor, pair.Value, inlineObj);
					}
					
					PropertyBinder inlineBinder = new PropertyBinder(inlineObj);
					if(inlineBinder._bindPropertyAttribute(name, value, ignoreInline, propName, warningUnknown)) {
						return true;
					}
				} else { // for exact name
					// Prefixing applies only when this binder was reached through an inline
					// member.
					if(binderAttr.isVirtual && !string.IsNullOrEmpty(aliasPrefix)) {
						propName = aliasPrefix + "_" + propName;
					}
					if(propName == name) {
						if(!_bindProperty(_acceptor, pair.Value, value)) {
							Log.e("Failed to bind attribute\"{0}\". {1}.{2} must be a data member.", name, pair.Value.member.ReflectedType, pair.Value.member.Name);
							return false;
						}
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Assigns through FieldInfo or PropertyInfo after converting the value to the member's
		/// declared type. Any other member kind, or a failed conversion, returns false without
		/// writing.
		/// </summary>
		private static bool _bindProperty(object acceptor, MarkedMember markedMember, object value) {
			
			var memberType = markedMember.member.MemberType;
			if(memberType == System.Reflection.MemberTypes.Field) {
				System.Reflection.FieldInfo memberField = (System.Reflection.FieldInfo)markedMember.member;
				object convertedValue = null;
				if(!convertAndCheckValue(value, ref convertedValue, memberField.FieldType)) {
					return false;
				}
				memberField.SetValue(acceptor, convertedValue);
			} else
			if(memberType == System.Reflection.MemberTypes.Property) {
				System.Reflection.PropertyInfo memberProperty = (System.Reflection.PropertyInfo)markedMember.member;
				object convertedValue = null;
				if(!convertAndCheckValue(value, ref convertedValue, memberProperty.PropertyType)) {
					return false;
				}
				memberProperty.SetValue(acceptor, convertedValue, null);
			} else {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Nullable targets are unwrapped first, so int? is handled as int. Strings always go to
		/// Common.Convert.Parse for the target type. Other values pass unchanged when the types
		/// match, the target is object, or the target is a base class. Value-type IConvertible
		/// pairs are converted: int 5 into a long field gives 5L, and int 2 into an enum gives the
		/// enum value 2. A null non-string value stays null.
		/// </summary>
		public static bool convertAndCheckValue(object value, ref object setValue, Type propType) {

			var baseValueType = Nullable.GetUnderlyingType(propType);
			if (baseValueType != null) {								
				propType = baseValueType; 
			}

			if(value is string) {
				setValue = Common.Convert.Parse(propType, (string)value);
				return true;
			} else if(value != null) {
				bool needConvert = false;
				if(!_isSameTypes(value.GetType(), propType, out needConvert)) { 
					Type valueType = value.GetType();
					// Finds the generic IList<T> interface by name, so list-like sources can fill
					// array targets.
					Type iListType = valueType.GetInterfaces().FirstOrDefault(entry => entry.Name.Equals("IList`1"));

					if (propType.IsArray && iListType != null &&
                        iListType.GetGenericArguments().Length > 0) { 
						
						Type itemsType = iListType.GetGenericArguments()[0];

						// Element compatibility is checked by name prefix: List<int> fits an int[]
						// target because "Int32[]" starts with "Int32". setValue is reused when it
						// is already an array of the same length; otherwise a new array is
						// allocated. Items are copied by index.
						if (propType.Name.StartsWith(itemsType.Name)) {
							var valList = (System.Collections.IList)value;
							if (setValue == null || ((Array)setValue).Length != valList.Count) {
								setValue = Array.CreateInstance (itemsType, valList.Count);
							}
							Array setArray= setValue as Array;
							for (int i = 0; i < valList.Count; ++i) {
								setArray.SetValue (valList[i], i);
							}
							return true;
					    }
					}

					// Any other mismatch is logged and refused, so the member keeps its previous
					// value.
					Log.e("Wrong value type. Target: {0}, source: {1}", propType, value.GetType());
					return false;
				}

				if(needConvert) {
					value = propType.IsEnum ? Enum.ToObject(propType, value) : System.Convert.ChangeType(value, propType);
				}
			}

			setValue = value;
			return true;
		}

		/// <summary>
		/// Returns the declared type of a field or property. Null comes back for a null argument or
		/// any other member kind.
		/// </summary>
		public static Type getPropertyType(MarkedMember markedMember) {
			System.Type val = null;
			if(markedMember == null) {
				return val;
			}
			if(markedMember.member.MemberType == System.Reflection.MemberTypes.Field) {
				System.Reflection.FieldInfo memberField = (System.Reflection.FieldInfo)markedMember.member;
				val = memberField.FieldType;
			} else
				if(markedMember.member.MemberType == System.Reflection.MemberTypes.Property) {
				System.Reflection.PropertyInfo memberProperty = (System.Reflection.PropertyInfo)markedMember.member;
				val = memberProperty.PropertyType;
			}
			return val;
		}

		/// <summary>
		/// Reports whether source can be assigned to target and, through needConvert, whether a
		/// conversion step is needed. Three cases pass: identical types or an object target; two
		/// non-class IConvertible types, such as int to double or int to an enum; or a target that
		/// is one of the source's base classes, found by walking BaseType up to but not including
		/// object. Interfaces are not considered.
		/// </summary>
		private static bool _isSameTypes(Type sourceType, Type targetType, out bool needConvert) {
			needConvert = false;
			if (sourceType == targetType || targetType == typeof(object)) {
				return true;
			}

			// check for iConvert
			if (!sourceType.IsClass && !targetType.IsClass &&
				typeof(System.IConvertible).IsAssignableFrom(sourceType) && 
				typeof(System.IConvertible).IsAssignableFrom(targetType)) {
				needConvert = true;
				return true;
			}
			
			// check for inheritence
			for (Type stype = sourceType.BaseType; stype != typeof(System.Object);
			     stype = stype.BaseType) {
				if(targetType == stype) {
					return true;
				}
			}
			return false;
		}
        #endregion

        #region Get properties
        /// <summary>
        /// Flattens all bound values into one dictionary keyed by alias, with inline members
        /// expanded in place. Returns null when the type has no bound members.
        /// </summary>
        public Dictionary<string,object> getPropertiesValues() {
			return _getPropertiesValues(_acceptor, null, null);
		}

		/// <summary>
		/// The same valueList is passed down to inline binders, so nested values land in one flat
		/// dictionary. Virtual members of an inline object get the inline member's alias as prefix.
		/// A null inline member is stored under its own alias as null unless it is optional, and
		/// optional data-model members with null values are left out. A duplicate key makes Add
		/// throw; the catch logs it and returns what was collected so far.
		/// </summary>
		private Dictionary<string,object> _getPropertiesValues(object acceptor, string aliasPrefix, Dictionary<string,object> valueList) {

			if(_properties == null || _properties.Count == 0) {
				return null;
			}
			
			try {
				foreach (KeyValuePair<string, MarkedMember> pair in _properties) {

					object value = _getValue(pair.Value, acceptor);

					if(valueList == null) {
						valueList = new Dictionary<string, object>();
					}
					PropertyBinderAttribute binderAttr = null;
					bool bOptional = false;
					if (pair.Value.attribute is DataModelPropertyAttribute) {
						DataModelPropertyAttribute modelAttr = pair.Value.attribute as DataModelPropertyAttribute;
						bOptional = modelAttr.isOptional;
					}
					binderAttr = pair.Value.attribute as PropertyBinderAttribute;

					string alias = pair.Key;

					if(binderAttr.isVirtual && !string.IsNullOrEmpty(aliasPrefix)) {
						alias = aliasPrefix + "_" + alias;
					}

					if (binderAttr.isInline && (value != null)) {
						PropertyBinder inlineBinder = new PropertyBinder(value);
						inlineBinder._getPropertiesValues(inlineBinder._acceptor, alias, valueList);
                    } else if(!bOptional || bOptional && value != null) {
						valueList.Add(alias, value);
					}
				}
			} catch (Exception ex) {
				Log.wtf("Failed to get attributes values", ex);
			}
			return valueList;
		}

		/// <summary>
		/// Reads one value by alias. A value that is absent and a value that is null both return
		/// null to the caller.
		/// </summary>
		public object getPropertyValue(string bindingName, bool ignoreInlines) {
			bool bFound = false;
			return _getPropertyValue(bindingName, _acceptor, null, ignoreInlines, out bFound);
		}

		/// <summary>
		/// bFound lets the recursive search tell a matched null from no match, so a miss inside an
		/// inline member lets the walk go on. With ignoreInlines, only this type's own aliases are
		/// checked. Null inline members are skipped, not created as they are when binding.
		/// Exceptions are logged and give null.
		/// </summary>
		private object _getPropertyValue(string name, object acceptor, string aliasPrefix, bool ignoreInlines, out bool bFound) {
			bFound = false;
			object value = null;
			if(string.IsNullOrEmpty(name)) {
				Log.e("Failed to get attribute value. Empty binding key.");
				return value;
			}
			if(acceptor == null) {
				Log.e("Failed to get attribute \"{0}\" value. Acceptor is null.", name);
				return value;
			}
			
			try {

				if(ignoreInlines) {
					MarkedMember memberValue = null;
					if(!_properties.TryGetValue(name, out memberValue)) {
						return null;
					}
					value = _getValue(memberValue, acceptor);
					return value;
				} else {
					// fill data
					foreach(KeyValuePair<string, MarkedMember> pair in _properties) {
							
						object objValue = _getValue(pair.Value, acceptor);
						
						PropertyBinderAttribute binderAttr = pair.Value.attribute as PropertyBinderAttribute;
						
						string propName = pair.Key;
						
						if(binderAttr.isInline) {
							if(objValue != null) {
								PropertyBinder inlineBinder = new PropertyBinder(objValue);
								
								objValue = inlineBinder._getPropertyValue(name, inlineBinder._acceptor, propName, ignoreInlines, out bFound);
								if(bFound) {
									value = objValue;
									break;
								}
							}
						} else {
							if(binderAttr.isVirtual && !string.IsNullOrEmpty(aliasPrefix)) {
								propName = aliasPrefix + "_" + propName;
							}
							if(propName == name) {
								bFound = true;
								value = objValue;
								break;
							}
						}
					}
				}

				return value;
					
			} catch (Exception ex) {
				Log.e("Failed to get attribute \"{0}\" value. {1}", name, ex.ToString());
			}
			return value;
		}
		
		/// <summary>
		/// Reads a field or property by reflection; any other member kind is logged and gives null.
		/// </summary>
		private static object _getValue(MarkedMember markedMember, object acceptor) {
			if(markedMember.member.MemberType == System.Reflection.MemberTypes.Field) {
				System.Reflection.FieldInfo memberField = (System.Reflection.FieldInfo)markedMember.member;
				return memberField.GetValue(acceptor);
			}
			
			if(markedMember.member.MemberType == System.Reflection.MemberTypes.Property) {
				System.Reflection.PropertyInfo memberProperty = (System.Reflection.PropertyInfo)markedMember.member;
				return memberProperty.GetValue(acceptor, null);
			}
			
			Log.e("Failed to get attribute value. {0}.{1} must be a data member.", markedMember.member.ReflectedType, markedMember.member.Name);
			return null;
		}
        #endregion

        #region Data Model
        /// <summary>
        /// JSON key for the subclass discriminator when the model has no member flagged as schema
        /// field.
        /// </summary>
        private const string SCHEMS_FIELD_NAME = "__schema";

		/// <summary>
		/// Both lookups depend on caches filled by _initBindings, so a type resolves here only
		/// after a binder or a schema lookup has initialized it. Fails with a log when the type
		/// lacks DataModelAttribute or has no data-model members.
		/// </summary>
		private static bool _getDataModelBindings(Type type, out MarkedType model, out List<MarkedMember> bindings) {
			model = null;
			bindings = null;

			if(!_markedTypesCache.TryGetValue(type, out model) || model == null) {
				Log.e("Type {0} has not DataModelAttribute", type);
				return false;
			}

			if(!_dataModelMembersCache.TryGetValue(type, out bindings) || bindings == null) {
				Log.e("Type {0} has no one DataModelPropertyAttribute field or property", type);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Finds the data-model member flagged isSchemaField; its alias names the discriminator
		/// key. The result is cached per type, including a null result, so the scan runs once. The
		/// first flagged member in sorted order wins.
		/// </summary>
		private static DataModelPropertyAttribute _getSchemaField(Type type) {
			MarkedMember schemaField = null;
			if(_schemaFielsMemberCache.TryGetValue(type, out schemaField)) {
				return schemaField != null ? (DataModelPropertyAttribute)schemaField.attribute : null;
			}

			// init cache
			_initBindings(type, null);

			// scan all fields for type
			MarkedType model = null;
			List<MarkedMember> bindings = null;
			if(!_getDataModelBindings(type, out model, out bindings)) {
				Log.e("Data model scheme not found");
				return null;
			}

			foreach(MarkedMember memb in bindings) {
				DataModelPropertyAttribute memberAttr = (DataModelPropertyAttribute)memb.attribute;
				if(!memberAttr.isSchemaField) {
					continue;
				}
				schemaField = memb;
				break;
			}

			_schemaFielsMemberCache.Add(type, schemaField);

			return schemaField != null ? (DataModelPropertyAttribute)schemaField.attribute : null;
		}

		/// <summary>
		/// Serializes a model object with its runtime type as schema. Returns null for null or
		/// non-class input, or when the type is not a data model.
		/// </summary>
		public static JsonData writeDataModel_Json(object data) {			
			return _writeDataModel_Json(data, null, null, null);
		}

		/// <summary>
		/// Deserializes into T, or into a subclass of T when T is a base model and the data carries
		/// a matching discriminator.
		/// </summary>
		public static T readDataModel_Json<T>(JsonData data) where T : class, new() {
			Type schemaType = typeof(T);
			if(data == null || !schemaType.IsClass) {
				return null;
			}
			
			return (T)_readDataModel_Json(data, schemaType, null);
		}

		/// <summary>
		/// Creates a throwaway binder over data so its cached bindings drive the write. schemaType
		/// is the declared type of the member being written and decides whether a discriminator is
		/// added; the runtime type supplies the fields. When a writer is given, fields are added to
		/// it in place.
		/// </summary>
		private static JsonData _writeDataModel_Json(object data, Type schemaType, JsonObject writer, string aliasPrefix) {
			if(data == null || !data.GetType().IsClass) {
				return null;
			}

			PropertyBinder binder = new PropertyBinder(data);
			return binder._writeDataModel_Json(schemaType != null ? schemaType : data.GetType(), writer, aliasPrefix);
		}

		/// <summary>
		/// True only for model types recorded as the direct base of another model, that is,
		/// declared types whose values need a discriminator.
		/// </summary>
		private static bool _hasInheritedTypes(Type schemaType) {
			if(schemaType == null || schemaType == typeof(object)) {
				return false;
			}
			return _inheritedTypesCache.ContainsKey(schemaType);
		}

		/// <summary>
		/// Fields come from the acceptor's runtime type, while extension is judged by the declared
		/// schema type. A Hero stored in a Unit member is written with Hero's fields and, because
		/// Unit has subclasses, with Hero's discriminator.
		/// </summary>
		private JsonData _writeDataModel_Json(Type schemaType, JsonObject writer, string aliasPrefix) {
			if(_acceptor == null) {
				return null;
			}
			
			MarkedType model = null;
			List<MarkedMember> bindings = null;
			
			Type type = _acceptor.GetType();
			if(!_getDataModelBindings(type, out model, out bindings)) {
				return null;
			}

			bool bExtended = _hasInheritedTypes(schemaType);
			
			JsonData dataWriter = this._writeDataModel_Json(model, bindings, bExtended, writer, aliasPrefix);
			return dataWriter;
		}

		/// <summary>
		/// writer is shared down through inline members, so inline fields end up in one object.
		/// </summary>
		private JsonData _writeDataModel_Json(MarkedType model, List<MarkedMember> bindings, bool isExtended, JsonObject writer, string aliasPrefix) {

			DataModelAttribute modelAttr = (DataModelAttribute)model.attribute;

			if(writer == null) {
				writer = new JsonObject();
			}
			
			_writeDataFields_Json(_acceptor, writer, modelAttr, bindings, aliasPrefix);

			JsonData data = writer;
			// Inline models are written as a positional array of the object's values, in the order
			// the writer enumerates them. The reader pairs the elements with members sorted by
			// order.
			if(modelAttr.inline) {
				JsonArray arrayWriter = new JsonArray();
				foreach(var pair in data.GetObject()) {
					arrayWriter.Add(pair.Value);
				}
				data = arrayWriter;
			}

			// The discriminator comes from the runtime model's attribute and is stored under the
			// schema field's alias or "__schema".
			if(isExtended) {
				int discriminator = modelAttr.discriminator;
				DataModelPropertyAttribute schemaAttr = _getSchemaField(_acceptor.GetType());
				string fieldName = schemaAttr == null ? SCHEMS_FIELD_NAME : schemaAttr.alias;
				data[fieldName] = discriminator;
			}
			
			return data;
		}

		/// <summary>
		/// Writes each data-model member in sorted order, skipping those that canWriteValue
		/// rejects. Non-inline values go under their alias, prefixed with aliasPrefix for virtual
		/// members. Inline members recurse into the same writer with their own alias as prefix, so
		/// their fields sit flat beside the parent's.
		/// </summary>
		private static void _writeDataFields_Json(object data, JsonObject writer, DataModelAttribute modelAttr, List<MarkedMember> bindings, string aliasPrefix) {
			if(data == null || bindings == null || bindings.Count == 0) {
				return;
			}

			foreach(MarkedMember memb in bindings) {
					
				DataModelPropertyAttribute bindingAttr = (DataModelPropertyAttribute)memb.attribute;
				
				object val = _getValue(memb, data);

				Type schemeType = getPropertyType(memb);

				if(bindingAttr.canWriteValue(val)) {				
			
					string memberName = bindingAttr.alias;
					if(bindingAttr.isInline) {
							// The returned JsonData is not needed here, because the fields were
							// written into writer directly.
							_writeDataModel_Json(val, schemeType, writer, memberName);
 					} else {
							if(bindingAttr.isVirtual && !string.IsNullOrEmpty(aliasPrefix)) {
							memberName = aliasPrefix + "_" + memberName;
						}
						writer[memberName] = _writeDataFieldValue_Json(val, schemeType);
					}
				}
			}			
		}

		/// <summary>
		/// Converts one value to JsonData by its declared type. ObjectValue wrappers are first
		/// unpacked by their type tag, and the schema type is switched to the payload's. Null
		/// becomes an empty JSON object, and Nullable types are unwrapped. Narrow integers widen to
		/// Int32 (byte 7 gives 7), UInt64 goes to Int64 and Single to Double (1.5f gives 1.5).
		/// Types with no case here, such as Char or Decimal, are written as their ToString text.
		/// </summary>
		private static JsonData _writeDataFieldValue_Json(object val, Type schemaType) {
			if(schemaType == typeof(ObjectValue)) {
				ObjectValue objVal = val as ObjectValue;
				if(objVal != null) {
					switch(objVal.type) {
					// Setting the schema to object sends the int array to the collection handling,
					// which picks the type from the array's runtime type.
					case ObjectValue.ObjectType.ARRAY_INT:
						val = objVal.arrayValue;
						schemaType = typeof(object);
						break;
					case ObjectValue.ObjectType.BOOLEAN:
						val = objVal.boolValue;
						schemaType = typeof(System.Boolean);
						break;
					case ObjectValue.ObjectType.BYTE:
						val = objVal.byteValue;
						schemaType = typeof(System.Byte);
						break;
					case ObjectValue.ObjectType.CHAR:
						val = objVal.charValue;
						schemaType = typeof(System.Char);
						break;
					case ObjectValue.ObjectType.DOUBLE:
						val = objVal.doubleValue;
						schemaType = typeof(System.Double);
						break;
					case ObjectValue.ObjectType.FLOAT:
						val = objVal.floatValue;
						schemaType = typeof(System.Single);
						break;
					case ObjectValue.ObjectType.INT:
						val = objVal.intValue;
						schemaType = typeof(System.Int32);
						break;
					case ObjectValue.ObjectType.LONG:
						val = objVal.longValue;
						schemaType = typeof(System.Int64);
						break;
					case ObjectValue.ObjectType.NULL:
						val = null;
						schemaType = typeof(object);
						break;
					case ObjectValue.ObjectType.SHORT:
						val = objVal.shortValue;
						schemaType = typeof(System.Int16);
						break;
					case ObjectValue.ObjectType.STRING:
						val = objVal.stringValue;
						schemaType = typeof(System.String);
						break;
					default:
						break;
					}
				}
			}

			if(val == null) {
				return new JsonObject();
			}

			Type baseValueType = Nullable.GetUnderlyingType(schemaType);
			if (baseValueType != null) {								
				schemaType = baseValueType; 
			}

			TypeCode scheme_tcode = System.Type.GetTypeCode(schemaType);
			switch (scheme_tcode) {
			case TypeCode.Boolean:
			case TypeCode.Int32:
			case TypeCode.Int64:
			case TypeCode.Double:
			case TypeCode.String:
				return new JsonData(val);
			case TypeCode.SByte:
			case TypeCode.Byte:
			case TypeCode.Int16:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
				// Convert.ChangeType throws OverflowException for a UInt32 above Int32.MaxValue.
				return new JsonData(System.Convert.ChangeType(val, TypeCode.Int32));
			case TypeCode.UInt64:
				return new JsonData(System.Convert.ChangeType(val, TypeCode.Int64));
			case TypeCode.Single:
				return new JsonData(System.Convert.ChangeType(val, TypeCode.Double));
			case TypeCode.Object:
				return _getFieldObjectValue_Json(val, schemaType);
			default:
				break;
			}
				
			return new JsonData(val.ToString());
		}

		/// <summary>
		/// Chooses by runtime type. List&lt;T&gt; and arrays become JSON arrays,
		/// Dictionary&lt;K,V&gt; becomes a JSON object, and any other non-generic class is written
		/// as a nested data model, with schemaType used for the discriminator. Other generic types
		/// are logged and give null. Exceptions are logged and rethrown.
		/// </summary>
		private static JsonData _getFieldObjectValue_Json(object dataVal, Type schemaType) {
			Type dataType = dataVal.GetType();

			try {
				if (dataType.IsGenericType) {
					Type typeDef = dataType.GetGenericTypeDefinition ();
					if(typeDef == typeof(List<>)) {
						return _writeArrayData_Json((System.Collections.IList)dataVal, dataType.GetGenericArguments () [0]);
					} else if(typeDef == typeof(Dictionary<,>)) {
						return _writeDictionaryData_Json((System.Collections.IDictionary)dataVal, dataType);
					} else {
						Log.e ("Unknown type ({0}) for serialization", typeDef);
					}
				} else {
					if (dataType.IsArray) {
						return _writeArrayData_Json ((System.Collections.IList)dataVal, dataType.GetElementType ());
					} else {
						return _writeDataModel_Json (dataVal, schemaType, null, null);
					}
				}
			} catch (Exception ex) {
				Log.e ("Write: Json data serialise exception");
				throw ex;
			}

			return null;
		}
	
		/// <summary>
		/// Null input gives null; an empty dictionary gives an empty JSON object.
		/// </summary>
		private static JsonData _writeDictionaryData_Json(System.Collections.IDictionary data, Type type) {
			if(data == null) {
				return null;
			}
			
			JsonObject jsonData = new JsonObject();
			if (data.Count > 0) {
				foreach (System.Collections.DictionaryEntry item in data) {
					// Dictionary keys are written as strings, and each value is written by its runtime
					// type rather than the declared one.
					jsonData[item.Key.ToString()] = _writeDataFieldValue_Json(item.Value, item.Value != null ? item.Value.GetType() : typeof(object));
				}
			}
			return jsonData;
		}

		/// <summary>
		/// Writes each element with the element type; when that type is object, an item's runtime
		/// type is used instead. An empty list gives an empty array.
		/// </summary>
		private static JsonArray _writeArrayData_Json(System.Collections.IList data, Type type) {
			if(data == null) {
				return null;
			}

			JsonArray arrayData = new JsonArray();
			if (data.Count > 0) {
				foreach (object item in data) {
					if (typeof(object) == type) {
						type = item.GetType();
					}
					
					JsonData val = _writeDataFieldValue_Json (item, type);						
															
					arrayData.Add(val);
				}
			}
			return arrayData;
		}
		
		//---------------------------------
		private static object _readDataModel_Json(JsonData data, Type schemaType, string aliasPrefix) {
			
			// Reads a model of the declared schemaType. The model-type cache is filled first
			// because subclass selection reads it. The object is then created, possibly as a
			// subclass, and a binder over it fills its members. Null comes back when creation or
			// the field read fails, not a partly filled object.
			if(data == null || !schemaType.IsClass) {
				return null;
			}

			_initDataModelTypesCache();
			
			object obj = _createDataModelObject_Json(schemaType, ref data);
			if (obj == null) {
				return null;
			}
			
			PropertyBinder binder = new PropertyBinder(obj);
			if (!binder._readDataModel_Json(data, aliasPrefix)) {
				return null;
			}
			
			return obj;
		}

		/// <summary>
		/// When schemaType has model subclasses, the discriminator is read from the schema field or
		/// "__schema". A value of 0, or a missing field (which is logged), keeps schemaType.
		/// Otherwise the first model type whose direct base is schemaType and whose discriminator
		/// matches is chosen: discriminator 2 with Hero : Unit marked 2 creates a Hero. With no
		/// match, schemaType itself is created. All creation uses the parameterless constructor.
		/// </summary>
		private static object _createDataModelObject_Json(Type schemaType, ref JsonData data) {
			// not extended model
			bool bExtended = _hasInheritedTypes(schemaType);
			if(!bExtended) {
				return Activator.CreateInstance(schemaType);
			}

			DataModelPropertyAttribute schemaAttr = _getSchemaField(schemaType);
			
			string schemaField = schemaAttr == null ? SCHEMS_FIELD_NAME : schemaAttr.alias;
			
			JsonData discriminatorData = JsonExtention.TryGetValue(data, schemaField);
			if(discriminatorData == null) {
				Log.e("Wrong json data. Scheme not found in json data. Using base scheme {0}", schemaType);
				return Activator.CreateInstance(schemaType);
			}
			
			int discriminator = (int)discriminatorData;
			
			bool bFound = true;
			if(discriminator != 0) {
				foreach(var pair in _markedTypesCache) {
					DataModelAttribute modelAttr = (DataModelAttribute)pair.Value.attribute;
					if((discriminator != 0 && modelAttr.discriminator == discriminator && pair.Key.BaseType == schemaType) ||
					   (discriminator == 0 && pair.Key == schemaType)) {
						schemaType = pair.Key;
						bFound = true;
						break;
					}
				}
			}
			
			if(!bFound) {
				Log.e("Data model scheme not found");
				return null;
			}
			
			return Activator.CreateInstance(schemaType);
		}
		
		/// <summary>
		/// JSON in array form, as inline models write it, is first mapped to an object keyed by
		/// alias, pairing elements with members in sorted order. Members a (order 0) and b (order
		/// 1) with [5, "x"] give {"a":5,"b":"x"}. The element count must equal the member count,
		/// and anything that is still not an object is rejected.
		/// </summary>
		private bool _readDataModel_Json(JsonData data, string aliasPrefix) {
			if(_acceptor == null) {
				return false;
			}
			
			MarkedType model = null;
			List<MarkedMember> bindings = null;
			
			Type type = _acceptor.GetType();
			if(!_getDataModelBindings(type, out model, out bindings)) {
				return false;
			}

			if(data.IsArray) {				
				JsonObject inlineWriter = new JsonObject();
				var itList = data.GetArray();
				
				if(bindings.Count != itList.Count) {
					Log.e("Wrong count of Json array fields - {0}. Require {1}", itList.Count, bindings.Count);
					return false;
				}
				int i = 0;
				foreach(MarkedMember memb in bindings) {
					DataModelPropertyAttribute bindingAttr = (DataModelPropertyAttribute)memb.attribute;
					inlineWriter[bindingAttr.alias] = itList[i++];
				}
				
				data = inlineWriter;
			}
			
			if(!data.IsObject) {
				Log.e("Json must be Object type but {0}", data.GetJsonType());
				return false;
			}
			
			DataModelAttribute modelAttr = (DataModelAttribute)model.attribute;
			
			return _readDataFields_Json(_acceptor, data, modelAttr, bindings, aliasPrefix);
		}


		
		/// <summary>
		/// Fills each data-model member of acceptor from readerData. A required member missing from
		/// the JSON keeps the value the constructor gave it; a missing optional member gets
		/// defaultObj. Values go through _bindProperty, so a failed conversion leaves the member
		/// unchanged without affecting the result. Returns false only when inputs or bindings are
		/// missing.
		/// </summary>
		private static bool _readDataFields_Json(object acceptor, JsonData readerData, DataModelAttribute modelAttr, List<MarkedMember> bindings, string aliasPrefix) {
			if(acceptor == null || readerData == null || bindings == null || bindings.Count == 0) {
				return false;
			}
			
			foreach(MarkedMember memb in bindings) {
				
				DataModelPropertyAttribute bindingAttr = (DataModelPropertyAttribute)memb.attribute;
				
				Type schemaType = getPropertyType(memb);
				
				if(bindingAttr.isInline) {
					
					// An optional inline member none of whose fields the object holds is absent, as
					// in a binary message, and gets its default.
					if(bindingAttr.isOptional && readerData.IsObject && !_hasInlineFields_Json(readerData, schemaType, bindingAttr.alias)) {
						_bindProperty(acceptor, memb, bindingAttr.defaultObj);
						continue;
					}
					
					// Inline members read from the same flat object, with their own alias as
					// prefix for virtual fields.
					object val = _readDataModel_Json(readerData, schemaType, bindingAttr.alias);
					_bindProperty(acceptor, memb, val);
					
				} else {
					
					bool bFound = false;
					string memberName = bindingAttr.alias;
					if(bindingAttr.isVirtual && !string.IsNullOrEmpty(aliasPrefix)) {
						memberName = aliasPrefix + "_" + memberName;
					}
					// Keys are matched by a linear scan; the first equal key wins.
					var valueList = readerData.GetObject();
					if(valueList != null) {
						foreach(var pair in valueList) {							
							if(pair.Key == memberName) {
								object val = _readDataFieldValue_Json(pair.Value, schemaType, bindingAttr.isInline ? memberName : null);
								_bindProperty(acceptor, memb, val);
								bFound = true;
								break;
							}
						}
					}
					
					if(!bFound && bindingAttr.isOptional) {
						_bindProperty(acceptor, memb, bindingAttr.defaultObj);
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Whether the object holds a field of the inline model type, keyed as _readDataFields_Json
		/// reads it.
		/// </summary>
		private static bool _hasInlineFields_Json(JsonData readerData, Type schemaType, string aliasPrefix) {
			MarkedType model = null;
			List<MarkedMember> bindings = null;
			// The inline type's bindings are initialized here, since no binder may have been built
			// for it yet. Nested inline members are checked recursively, each with its own alias
			// as prefix.
			_initBindings(schemaType, null);
			if(!_getDataModelBindings(schemaType, out model, out bindings)) {
				return false;
			}
			foreach(MarkedMember memb in bindings) {
				DataModelPropertyAttribute bindingAttr = (DataModelPropertyAttribute)memb.attribute;
				if(bindingAttr.isInline) {
					if(_hasInlineFields_Json(readerData, getPropertyType(memb), bindingAttr.alias)) {
						return true;
					}
				} else if(readerData.ContainsKey(bindingAttr.isVirtual && !string.IsNullOrEmpty(aliasPrefix) ? aliasPrefix + "_" + bindingAttr.alias : bindingAttr.alias)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Numbers go through Convert.ChangeType to the target's type code, so JSON 3 into a float
		/// member gives 3f. Booleans and strings are returned as read and left for _bindProperty to
		/// parse or check. Objects and arrays are built as collections or models. Conversion errors
		/// are logged and give null.
		/// </summary>
		private static object _readDataFieldValue_Json(JsonData data, Type dataType, string alias) {
			
			if(data == null) {
				return null;
			}

			JsonType jsonType = data.GetJsonType();
			TypeCode data_tcode = System.Type.GetTypeCode(dataType);
			
			try {
				
				switch(jsonType) {
				case JsonType.Int:
					return System.Convert.ChangeType((int)data, data_tcode);
				case JsonType.Long:
					return System.Convert.ChangeType((long)data, data_tcode);
				case JsonType.Double:
					return System.Convert.ChangeType((double)data, data_tcode);
				case JsonType.Boolean:
					return (bool)data;
				case JsonType.String:
					return (string)data;
				case JsonType.Object:
				case JsonType.Array:
					return _getDataFieldObjectValue_Json(data, dataType, alias);
				default:
					break;
				}
				
			} catch(Exception ex) {
				Log.e("Trouble for convertion {0}({1}) to {2} type, alias = '{3}'\n{4}", 
				       data, jsonType, data_tcode, alias, ex.Message);
			}
			
			return null;
		}

		/// <summary>
		/// Maps a JSON kind to the CLR type used to read it when the declared type gives no guide,
		/// as for dictionary values. Unknown kinds give null.
		/// </summary>
		public static Type getJsonTypeAlias(JsonType jsonType) {
			switch(jsonType) {
			case JsonType.Int:
				return typeof(int);
			case JsonType.Long:
				return typeof(long);
			case JsonType.Double:
				return typeof(double);
			case JsonType.Boolean:
				return typeof(bool);
			case JsonType.String:
				return typeof(string);
			case JsonType.Object:
				return typeof(object);
			case JsonType.Array:
				return typeof(object[]);
			default:
				break;
			}

			return null;
		}
		
		/// <summary>
		/// A List&lt;T&gt; is created with capacity data.Count and filled by Add; an array is
		/// created with length data.Count and filled by index. Dictionaries go to the dictionary
		/// reader, and other non-generic types are read as nested models. Other generic types are
		/// logged and give null; exceptions are logged and rethrown.
		/// </summary>
		private static object _getDataFieldObjectValue_Json(JsonData data, Type type, string alias) {
			
			try {		
				if (type.IsGenericType) {
					Type typeDef = type.GetGenericTypeDefinition ();
					if (typeDef == typeof(List<>)) {
						System.Collections.IList iList = (System.Collections.IList)Activator.CreateInstance (type, new object[]{
							data.Count
						});
						return _readArrayData_Json (data, iList, type.GetGenericArguments () [0], alias);
					} else if (typeDef == typeof(Dictionary<,>)) {
						return _readDictionaryData_Json (data, type, alias);
					} else {
						Log.e ("Unknown type ({0}) for serialization", typeDef);
					}
				} else if (type.IsArray) {
					System.Collections.IList iList = (System.Collections.IList)Activator.CreateInstance (type, new object[] {
						data.Count
					});				
					return _readArrayData_Json (data, iList, type.GetElementType (), alias);
				} else {
					return _readDataModel_Json (data, type, alias);
				}
			} catch(Exception ex) {
				Log.e("Read: Json data serialise exception");
				throw ex;
			}

			return null;
		}
		
		/// <summary>
		/// Only string keys are supported, and data must be a JSON object. Each value's read type
		/// comes from its JSON kind. Object values are read as valType, or as dictType itself when
		/// valType is object, so {"a":{"b":1}} read into a Dictionary&lt;string,object&gt; nests
		/// another Dictionary&lt;string,object&gt;. Empty keys are skipped. The dictionary is
		/// created only when the first entry is accepted, so an empty or fully rejected object
		/// gives null.
		/// </summary>
		private static object _readDictionaryData_Json(JsonData data, Type dictType, string alias) {
			
			Type keyType = dictType.GetGenericArguments () [0];

			Type valType = dictType.GetGenericArguments () [1];
			
			if(keyType != typeof(string)) {
				Log.e("Unknown dictionary type ({0}) for serialization, alias = '{1}'", dictType, alias);
				return null;
			}
			
			if(data.GetJsonType() != JsonType.Object) {
				Log.e("Unknown dictionary data ({0}) for serialization, alias = '{1}'", data.GetJsonType(), alias);
				return null;
			}
			
			System.Collections.IDictionary result = null;
			var valueList = data.GetObject();
			if(valueList != null && valueList.Count > 0) {
				object resObj = null;
				
				foreach (var valPair in valueList) {
					
					string dictKey = valPair.Key;
					
					if(String.IsNullOrEmpty(dictKey)) {
						continue;
					}
					
					JsonData dictVal = valPair.Value;
					
					JsonType jsonType = dictVal.GetJsonType();
					
					Type schemaType = getJsonTypeAlias(jsonType);
					if(jsonType == JsonType.Object) {
						if(valType == typeof(object)) {
							schemaType = dictType;
						} else {
							schemaType = valType;
						}
					}

					// For ObjectValue values, the raw value read by JSON kind is wrapped in an
					// ObjectValue.
					if(valType == typeof(ObjectValue)) {
						resObj = new ObjectValue(_readDataFieldValue_Json(dictVal, schemaType, alias));
					} else {
						resObj = _readDataFieldValue_Json(dictVal, schemaType, alias);
					}
					
					// Entries whose value is missing or can't be assigned to the declared value
					// type are logged and skipped.
					if(resObj == null || !valType.IsAssignableFrom(resObj.GetType())) {
						Log.e("Can not convert from {0} to {1}. Key = {2}", 
						       resObj != null ? (object)resObj.GetType() : "null", valType, dictKey);
						continue;
					}
					
					if(result == null) {
						result = (System.Collections.IDictionary)Activator.CreateInstance(dictType, new object[]{ data.Count });
					}
					
					result.Add(dictKey, resObj);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// A null item of a value type becomes that type's default instance, so a JSON null in an
		/// int list gives 0. Fixed-size lists such as arrays are written by position; others are
		/// appended.
		/// </summary>
		private static object _readArrayData_Json(JsonData data, System.Collections.IList iList, Type memberType, string alias) {
			if(iList == null) {
				return null;
			}
			int index = 0;
			for (int i = 0, count = data.Count; i < count; i++) {
				JsonData itemVal = data[i];
				object resObj = _readDataFieldValue_Json(itemVal, memberType, alias);
				if(resObj == null && !memberType.IsClass) {
					resObj = Activator.CreateInstance(memberType);
				}
				if(iList.IsFixedSize) {
					iList[index++] = resObj;
				} else {
					iList.Add(resObj);
				}
			}
			return iList;
		}
        #endregion

        //---------------------
        private object _acceptor = null;
		/// <summary>
		/// Alias-to-member map for the acceptor's type. It is the cached instance shared with every
		/// binder of that type, and stays null until an acceptor is set.
		/// </summary>
		private Dictionary<string, MarkedMember> _properties = null;
	}
}
