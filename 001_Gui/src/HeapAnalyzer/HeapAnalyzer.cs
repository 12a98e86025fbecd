/*
 * Builds a reference graph, through reflection, of objects reachable from static fields of types
 * in this class's assembly. Types in the analyzer's own namespace are skipped. Every reference
 * object gets an ID, with ID 0 a stub standing for the static root. For each object the graph
 * lists every holder and field that points to it. Traversal uses an explicit pending list. Analyze
 * builds the graph and writes node and edge files. FindObject then logs who references matching
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace HeapAnalyzer
{
	public class HeapAnalyzer
	{
		private class ObjectInfo
		{
			/// <summary>
			/// Pairs the object with its ToString text.
			/// </summary>
			public object obj;
			public string info;

			public ObjectInfo(object obj)
			{
				this.obj = obj;
				var info = obj.ToString();
				// Line breaks become spaces so each node fits on one dump line.
				this.info = (info == null) ? "NULL" : info.Replace('\n', ' ').Replace('\r', ' ');
			}
		}

		private class ConnectionInfo
		{
			public int id;
			public string info;

			public ConnectionInfo(int id, object holder, FieldInfo field)
			{
				this.id = id;
				// id is the referencing owner's ID (0 for statics). The text is the holder's
				// runtime type, or the declaring type for static fields, plus the field name.
				info = ((holder != null) ? holder.GetType().ToString() : field.DeclaringType.ToString()) + "."+ field.Name;
			}
		}

		private static readonly String mNamespace = typeof(HeapAnalyzer).Namespace;
		private static HeapAnalyzer Instance = null;

		private List<FieldInfo> staticFields = new List<FieldInfo>();
		private List<KeyValuePair<object, object>> pendingObjects = new List<KeyValuePair<object, object>>();
		private HashSet<Type> processedTypes = new HashSet<Type>();

		/// <summary>
		/// Maps each recorded object to its ID. That ID is also its index in mObjects and mGraph.
		/// </summary>
		private Dictionary<object, int> mObjectMap = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		private List<ObjectInfo> mObjects = new List<ObjectInfo>();
		/// <summary>
		/// mGraph[i] holds the incoming references to object i.
		/// </summary>
		private List<List<ConnectionInfo>> mGraph = new List<List<ConnectionInfo>>();

		private int mCurObjectID = 0;

		public HeapAnalyzer()
		{
			// The stub takes ID 0, so static references point at 0 and the listing loops start at
			// 1.
			object stub = new object();
			mObjectMap.Add(stub, mCurObjectID++);
			mObjects.Add(new ObjectInfo(stub));
			mGraph.Add(new List<ConnectionInfo>());
			
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				// Only the runtime script assembly, the one holding this class, is scanned.
				if (assembly == typeof(HeapAnalyzer).Assembly)
				{
					Debug.Log(assembly.FullName);
					foreach (Type type in assembly.GetTypes())
					{
						IndexTypeForStaticFields(type);
					}
				}
			}

			// The working lists are emptied once traversal ends; only the graph data stays.
			ProcessStaticFields();
			staticFields.Clear();
			processedTypes.Clear();
		}

		void IndexTypeForStaticFields(Type type)
		{
			// Open generics, arrays, the analyzer's own namespace and already seen types are
			// skipped.
			if (type.ContainsGenericParameters)
				return;
			if (type.IsArray)
				return;

			var typeNS = type.Namespace;
			if (typeNS == mNamespace)
				return;

			if (processedTypes.Contains(type))
				return;
			processedTypes.Add(type);

			// Only fields declared on this type itself are taken.
			foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
			{
				staticFields.Add(field);
			}
		}

		void ProcessStaticFields()
		{
			Debug.Log(staticFields.Count);
			while (staticFields.Count > 0)
			{
				// Fields are popped from the end. Indexing a field's type can append more static
				// fields while the list drains.
				var field = staticFields[staticFields.Count - 1];
				staticFields.RemoveAt(staticFields.Count - 1);

				Type fieldType = field.FieldType;
				if (fieldType.IsPointer)
					continue;

				IndexTypeForStaticFields(fieldType);
				// Static fields are read with a null instance and no owner.
				ProcessField(null, null, field, fieldType);
				// Objects found are walked from this list, not by recursion, so a long chain of
				// objects does not deepen the stack.
				while (pendingObjects.Count > 0)
				{
					var pending = pendingObjects[pendingObjects.Count - 1];
					pendingObjects.RemoveAt(pendingObjects.Count - 1);
					ProcessObject(pending.Key, pending.Value);
				}
			}
		}

		void ProcessField(object classOwner, object parent, FieldInfo field, Type fieldType)
		{
			if (fieldType.IsPointer)
			{
				Debug.LogError("POINTER DETECTED: " + field.DeclaringType + " . " + field);
				return;
			}

			var value = field.GetValue(parent);
			ProcessField(classOwner, parent, field, fieldType, value);
		}

		void ProcessField(object classOwner, object parent, FieldInfo field, Type valueType, object value)
		{
			// Processed registers a new reference object, so both IDs exist for the edge below.
			// The edge is added even on repeat visits, so every reference is recorded while each
			// object is expanded only once.
			bool processed = Processed(value, valueType, field);
			if (value != null && !valueType.IsPrimitive && !valueType.IsValueType)
			{
				int parentId = (classOwner != null) ? mObjectMap[classOwner] : 0;
				int curId = mObjectMap[value];
				mGraph[curId].Add(new ConnectionInfo(parentId, parent, field));
			}
			if (processed)
			{
				return;
			}

			// Nullable types are handled again with their underlying type.
			Type uType = Nullable.GetUnderlyingType(valueType);
			if (uType != null)
			{
				ProcessField(classOwner, parent, field, uType, value);
				return;
			}
			// The declared type is indexed even when the value is null, so its statics are still
			// found.
			IndexTypeForStaticFields(valueType);
			if (value == null)
			{
				return;
			}
			if (valueType.IsPrimitive)
			{
			}
			else if (valueType.IsValueType)
			{
				if (valueType.IsEnum)
				{
				}
				else
				{
					// Structs keep their enclosing reference owner, so references inside a struct
					// are credited to the object that holds it.
					pendingObjects.Add(new KeyValuePair<object, object>(classOwner, value));
				}
			}
			else if (valueType.IsArray)
			{
				if (value != null)
				{
					var valueElementType = valueType.GetElementType();
					var array = value as Array;
					var arrayEnumerator = array.GetEnumerator();
					while (arrayEnumerator.MoveNext())
					{
						// Elements count as held directly by the field, typed by the declared
						// element type.
						ProcessField(classOwner, parent, field, valueElementType, arrayEnumerator.Current);
					}
				}
			}
			else if (valueType == typeof(string))
			{
			}
			else
			{
				pendingObjects.Add(new KeyValuePair<object, object>(classOwner, value));
			}
		}

		void ProcessObject(object classOwner, object obj)
		{
			var type = obj.GetType();
			IndexTypeForStaticFields(type);

			if (type.IsValueType == false)
			{
				classOwner = obj;
			}

			var publicFields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (var field in publicFields)
			{
				ProcessField(classOwner, obj, field, field.FieldType);
			}
		}

		bool Processed(object obj, Type type, FieldInfo field)
		{
			if ((obj == null) || type.IsPrimitive || type.IsValueType)
			{
				// Null and value types never get IDs.
				return false;
			}
			if (mObjectMap.ContainsKey(obj))
			{
				return true;
			}
			mObjectMap.Add(obj, mCurObjectID++);
			mObjects.Add(new ObjectInfo(obj));
			mGraph.Add(new List<ConnectionInfo>());
			return false;
		}

		public void DumpTo(string filePath)
		{
			{
				StreamWriter nodesFile = File.CreateText(filePath + ".nodes");
				// The stub is left out of the nodes file.
				for (int i = 1; i < mCurObjectID; ++i)
				{
					nodesFile.WriteLine(i   + " -> " + mObjects[i].info);
				}
				nodesFile.Close();
			}
			{
				StreamWriter edgeFile = File.CreateText(filePath + ".edge");
				for (int i = 0; i < mCurObjectID; ++i)
				{
					// Each line is an object ID followed by the holder.field text of every
					// reference to it.
					edgeFile.Write(i + ": ");
					for (int j = 0; j < mGraph[i].Count; ++j)
					{
						edgeFile.Write(mGraph[i][j].info + " ");
					}
					edgeFile.WriteLine();
				}
				edgeFile.Close();
			}
		}

		public void Find(Predicate<object> criterion)
		{
			// For each match, logs its incoming references. For each non-root referrer, it also
			// logs that referrer's own incoming references.
			for (int i = 1; i < mCurObjectID; ++i)
			{
				if (!criterion.Invoke(mObjects[i].obj))
				{
					continue;
				}
				Debug.LogWarning("+++++ID: " + i + " " + mObjects[i].info);
				var graphNode = mGraph[i];
				for (int j = 0; j < graphNode.Count; ++j)
				{
					Debug.LogWarning(graphNode[j].info);
					var parentId = graphNode[j].id;
					if (parentId != 0)
					{
						var parentNode = mGraph[parentId];
						for (int k = 0; k < parentNode.Count; ++k)
						{
							Debug.Log(parentNode[k].info);
						}
					}
				}
			}
		}
		
		
		public static void Analyze()
		{
			// Replaces any earlier instance; FindObject does nothing until Analyze has run.
			Instance = new HeapAnalyzer();
			// Writes dump.nodes and dump.edge under Unity's temporary cache path.
			Instance.DumpTo(Path.Combine(Application.temporaryCachePath, "dump"));
		}

		public static void FindObject(Predicate<object> criterion)
		{
			if (Instance != null)
			{
				Instance.Find(criterion);
			}
		}
	}
}
