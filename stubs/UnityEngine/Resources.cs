// Stand-in for UnityEngine (the engine, absent here): Resources and TextAsset. Assets are files under
// <output folder>/Resources/: any file is a TextAsset; a ScriptableObject or a prefab is read from <path>.json, its
// serialized fields set by reflection (the JSON shapes are described on Resources below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>The text of a file in Resources; its name is the file name without extension.</summary>
	public class TextAsset : Object
	{
		internal TextAsset(string text) { this.text = text; }

		public string text { get; }

		public override string ToString() { return text; }
	}

	/// <summary>
	/// Loads assets from the Resources folder, each once (later loads of a path return the same object). JSON shapes:
	/// a ScriptableObject is { "field": value, ... } over its public and [SerializeField] fields (base classes'
	/// private ones included; [FormerlySerializedAs] names accepted); a prefab is { "name", "active", "tag", "layer",
	/// "components": [ { "type", "fields": { ... } } ], "children": [ same shape ] }. Values by field type: numbers,
	/// booleans, strings; enums by member name or number; arrays and List&lt;T&gt; as JSON arrays; a [Serializable]
	/// class or struct (Vector2/3/4, Color, Rect...) as an object of its fields (or, on engine types, properties);
	/// a type with an implicit conversion from a number or string (LayerMask) as that number or string; a
	/// ScriptableObject as an object (an inline instance) or a string (its Resources path); a GameObject or Component
	/// as a prefab object, a string (a prefab's Resources path) or, inside a prefab, {"ref": "Child/GrandChild",
	/// "type": "Name"} ("" is the root); a TextAsset as a string (its Resources path); any other asset type (Sprite,
	/// AudioClip, Texture2D, Material, Shader...) as a string naming a blank placeholder; null as null.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, object> s_Loaded = new Dictionary<string, object>(StringComparer.Ordinal);
		static readonly Dictionary<(Type, string), Object> s_Placeholders = new Dictionary<(Type, string), Object>();
		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>(StringComparer.Ordinal);
		static readonly Dictionary<(Type, string), MemberInfo> s_Members = new Dictionary<(Type, string), MemberInfo>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Path.Combine(Root, path);
			if (!Directory.Exists(folder)) return new T[0];
			IEnumerable<string> files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
				return files.Select(f => (T)(Object)LoadText(f)).ToArray();
			return files.Where(f => f.EndsWith(".json", StringComparison.Ordinal))
				.Select(f => Load(Path.ChangeExtension(Path.GetRelativePath(Root, f), null), typeof(T)) as T)
				.Where(a => a != null).ToArray();
		}

		/// <summary>The asset at <paramref name="path"/> as <paramref name="type"/>, or null when there is none.</summary>
		internal static Object Load(string path, Type type)
		{
			path = path.Replace('\\', '/').Trim('/');
			string full = Path.Combine(Root, path);
			if (type == typeof(TextAsset))
			{
				string folder = Path.GetDirectoryName(full);
				if (!Directory.Exists(folder)) return null;
				// The first file named path.*, other text before .json.
				string file = Directory.GetFiles(folder, Path.GetFileName(full) + ".*")
					.OrderBy(f => f.EndsWith(".json", StringComparison.Ordinal)).ThenBy(f => f, StringComparer.Ordinal).FirstOrDefault();
				return file == null ? null : LoadText(file);
			}
			if (!File.Exists(full + ".json")) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (!s_Loaded.TryGetValue("prefab:" + path, out object prefab))
					s_Loaded["prefab:" + path] = prefab = BuildPrefab(ReadJson(full + ".json"), Path.GetFileName(path));
				return ((Prefab)prefab).Find(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (!s_Loaded.TryGetValue("asset:" + path, out object asset))
				{
					var instance = ScriptableObject.CreateInstance(ConcreteType(type));
					instance.name = Path.GetFileName(path);
					s_Loaded["asset:" + path] = asset = instance;
					Populate(instance, ReadJson(full + ".json"), null);
				}
				return type.IsInstanceOfType(asset) ? (Object)asset : null;
			}
			return null;
		}

		static TextAsset LoadText(string file)
		{
			if (!s_Loaded.TryGetValue("text:" + file, out object asset))
				s_Loaded["text:" + file] = asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			return (TextAsset)asset;
		}

		static JsonElement ReadJson(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				return doc.RootElement.Clone();
		}

		/// <summary>A prefab asset being built or built: its objects by path from the root, and its components in order.</summary>
		sealed class Prefab
		{
			public GameObject Root;
			public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>(StringComparer.Ordinal);
			public readonly List<Component> Components = new List<Component>();
			public readonly List<(Component, JsonElement)> Pending = new List<(Component, JsonElement)>();

			/// <summary>The root for GameObject, else the first component of <paramref name="type"/> (root first, then children).</summary>
			public Object Find(Type type, GameObject on = null)
			{
				if (type == typeof(GameObject) || type == typeof(Object)) return on ?? Root;
				return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && (on == null || c.gameObject == on));
			}
		}

		static Prefab BuildPrefab(JsonElement json, string defaultName)
		{
			var prefab = new Prefab();
			string name = json.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName;
			prefab.Root = BuildObject(json, null, "", name, prefab);
			// Fields are set once the whole hierarchy exists, so references inside it resolve.
			foreach ((Component component, JsonElement fields) in prefab.Pending)
				Populate(component, fields, prefab);
			return prefab;
		}

		static GameObject BuildObject(JsonElement json, Transform parent, string path, string name, Prefab prefab)
		{
			GameObject go = GameObject.CreateAsset(name);
			if (parent != null) go.transform.SetParent(parent, false);
			prefab.Objects.TryAdd(path, go);
			if (json.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (json.TryGetProperty("layer", out JsonElement layer))
				go.layer = layer.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(layer.GetString()) : layer.GetInt32();
			var listed = new List<Component>();
			if (json.TryGetProperty("components", out JsonElement components))
			{
				foreach (JsonElement entry in components.EnumerateArray())
				{
					// A component already there and not listed yet (the Transform, or one a [RequireComponent] added) is reused.
					Type type = FindType(entry.GetProperty("type").GetString(), typeof(Component));
					Component component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType() == type && !listed.Contains(c)) ?? go.AddComponent(type);
					listed.Add(component);
					prefab.Pending.Add((component, entry.TryGetProperty("fields", out JsonElement fields) ? fields : default(JsonElement)));
				}
			}
			foreach (Component component in go.GetComponents<Component>())
			{
				prefab.Components.Add(component);
				if (!listed.Contains(component)) prefab.Pending.Add((component, default(JsonElement)));
			}
			if (json.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
				{
					string childName = child.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
					BuildObject(child, go.transform, path.Length == 0 ? childName : path + "/" + childName, childName, prefab);
				}
			}
			if (json.TryGetProperty("active", out JsonElement active) && !active.GetBoolean()) go.SetActive(false);
			return go;
		}

		/// <summary>Sets the fields named in <paramref name="json"/> on <paramref name="target"/>, then gives the serialized
		/// strings, arrays, lists and [Serializable] objects still null an empty value, as the engine's deserializer does.</summary>
		static void Populate(object target, JsonElement json, Prefab prefab, int depth = 0)
		{
			Type type = target.GetType();
			if (json.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty property in json.EnumerateObject())
				{
					MemberInfo member = FindMember(type, property.Name);
					if (member is FieldInfo field)
						field.SetValue(target, Convert(property.Value, field.FieldType, prefab));
					else if (member is PropertyInfo prop)
						prop.SetValue(target, Convert(property.Value, prop.PropertyType, prefab));
					else
						Debug.LogWarning("Resources: " + type.Name + " has no serialized field '" + property.Name + "'");
				}
			}
			if (depth > 7 || type.Namespace == "UnityEngine") return;
			for (Type t = type; t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!IsSerialized(field) || field.GetValue(target) != null) continue;
					Type ft = field.FieldType;
					if (ft == typeof(string)) field.SetValue(target, "");
					else if (ft.IsArray) field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(ft);
						Populate(value, default(JsonElement), prefab, depth + 1);
						field.SetValue(target, value);
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			return !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
		}

		/// <summary>The serialized field of that name (or former name), or else a settable property declared by the engine.</summary>
		static MemberInfo FindMember(Type type, string name)
		{
			if (s_Members.TryGetValue((type, name), out MemberInfo found)) return found;
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (IsSerialized(field) && (field.Name == name || field.GetCustomAttributesData().Any(a =>
						a.AttributeType.Name == "FormerlySerializedAsAttribute" && name.Equals(a.ConstructorArguments[0].Value))))
					{
						found = field;
						break;
					}
				}
			}
			if (found == null)
				found = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(p => p.Name == name && p.CanWrite && p.GetSetMethod() != null && p.DeclaringType.Namespace == "UnityEngine");
			return s_Members[(type, name)] = found;
		}

		static object Convert(JsonElement json, Type type, Prefab prefab)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (json.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum)
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			if (type.IsPrimitive || type == typeof(decimal))
				return System.Convert.ChangeType(json.ValueKind == JsonValueKind.String ? json.GetString() : (object)json.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				JsonElement[] items = json.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType(), prefab), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0], prefab));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) return ConvertObject(json, type, prefab);
			if (json.ValueKind == JsonValueKind.Object)
			{
				object value = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
				Populate(value, json, prefab);
				return value;
			}
			// A number or string for a type convertible from one, such as LayerMask from its bits.
			MethodInfo conversion = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type
				&& (json.ValueKind == JsonValueKind.String ? m.GetParameters()[0].ParameterType == typeof(string) : m.GetParameters()[0].ParameterType.IsPrimitive));
			if (conversion != null) return conversion.Invoke(null, new[] { Convert(json, conversion.GetParameters()[0].ParameterType, prefab) });
			throw new InvalidDataException("Resources: cannot read " + json.GetRawText() + " as " + type.FullName);
		}

		static Object ConvertObject(JsonElement json, Type type, Prefab prefab)
		{
			bool prefabType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty("ref", out JsonElement reference))
			{
				GameObject target = null;
				if (prefab == null || !prefab.Objects.TryGetValue(reference.GetString(), out target))
					Debug.LogWarning("Resources: no object '" + reference.GetString() + "' in this prefab for " + type.Name);
				Type wanted = json.TryGetProperty("type", out JsonElement typeName) ? FindType(typeName.GetString(), typeof(Object)) : type;
				Object found = target == null ? null : prefab.Find(wanted, target);
				return type.IsInstanceOfType(found) ? found : null;
			}
			if (json.ValueKind == JsonValueKind.String && (prefabType || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset)))
				return Load(json.GetString(), type);
			if (prefabType) return BuildPrefab(json, "GameObject").Find(type);
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject instance = ScriptableObject.CreateInstance(ConcreteType(type));
				Populate(instance, json, prefab);
				return instance;
			}
			if (json.ValueKind == JsonValueKind.String) return Placeholder(type, json.GetString());
			throw new InvalidDataException("Resources: cannot read " + json.GetRawText() + " as " + type.FullName);
		}

		/// <summary>A blank asset of that name, the same object for the same type and name.</summary>
		static Object Placeholder(Type type, string name)
		{
			if (s_Placeholders.TryGetValue((type, name), out Object asset)) return asset;
			if (type == typeof(Sprite))
				asset = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 1f);
			else if (type == typeof(Texture) || type == typeof(Texture2D)) asset = new Texture2D(1, 1);
			else if (type == typeof(RenderTexture)) asset = new RenderTexture(1, 1, 0);
			else if (type == typeof(Material)) asset = new Material(Shader.Find("Sprites/Default"));
			else if (type == typeof(Shader)) asset = Shader.Find(name);
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return s_Placeholders[(type, name)] = asset;
		}

		/// <summary>The type itself, or for an abstract one its only concrete subclass.</summary>
		static Type ConcreteType(Type type)
		{
			if (!type.IsAbstract) return type;
			Type[] concrete = AllTypes().Where(t => !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t)).ToArray();
			if (concrete.Length != 1)
				throw new InvalidDataException("Resources: " + type.FullName + " is abstract and has " + concrete.Length + " concrete subclasses");
			return concrete[0];
		}

		/// <summary>The type of that full or simple name deriving from <paramref name="baseType"/>, in any loaded assembly.</summary>
		static Type FindType(string name, Type baseType)
		{
			if (s_TypesByName.TryGetValue(name, out Type found) && baseType.IsAssignableFrom(found)) return found;
			Type[] matches = AllTypes().Where(t => t.FullName == name && baseType.IsAssignableFrom(t)).ToArray();
			if (matches.Length == 0) matches = AllTypes().Where(t => t.Name == name && baseType.IsAssignableFrom(t)).ToArray();
			if (matches.Length != 1)
				throw new InvalidDataException("Resources: type '" + name + "' " + (matches.Length == 0 ? "not found" :
					"is ambiguous (" + string.Join(", ", matches.Select(t => t.FullName)) + "); write its full name"));
			return s_TypesByName[name] = matches[0];
		}

		static IEnumerable<Type> AllTypes()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
					if (!t.ContainsGenericParameters) yield return t;
			}
		}
	}
}
