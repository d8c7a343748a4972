// Stand-in for Unity's Instantiate machinery: copies a GameObject hierarchy, its components' serialized fields
// (references into the copied hierarchy pointed at the copies), then Awake and OnEnable on the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly object Skip = new object();

		class Identity : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject;
			if (ReferenceEquals(root, null) && original is Component) root = ((Component)original).gameObject;
			if (ReferenceEquals(root, null)) return original.CloneObject();

			Dictionary<object, object> map = new Dictionary<object, object>(new Identity());
			List<Component[]> pairs = new List<Component[]>();
			GameObject copy = CopyTree(root, null, map, pairs);
			copy.name = root.name + "(Clone)";
			copy.transform.localPosition = root.transform.position;
			copy.transform.localRotation = root.transform.rotation;
			foreach (Component[] p in pairs) CopyFields(p[0], p[1], p[0].GetType(), map, 0);

			List<GameObject> all = new List<GameObject>();
			copy.Collect(all, true);
			bool[] before = new bool[all.Count];
			EngineHost.ActivityChanged(all, before);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component[]> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.mActiveSelf = src.mActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			Transform st = src.transform, dt = dst.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			if (parent != null)
			{
				dt.mParent = parent;
				parent.mChildren.Add(dt);
			}
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.mGameObject = dst;
				if (c is Behaviour) ((Behaviour)n).mEnabled = ((Behaviour)c).mEnabled;
				dst.mComponents.Add(n);
				map[c] = n;
				pairs.Add(new Component[] { c, n });
			}
			foreach (Transform child in st.mChildren) CopyTree(child.gameObject, dt, map, pairs);
			return dst;
		}

		// Copies what Unity would serialize: public or [SerializeField] fields of serializable types; for the engine's
		// own component stand-ins every state field.
		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType)
					{
						if (f.IsInitOnly || f.IsNotSerialized) continue;
						if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
					}
					object v = CopyValue(f.GetValue(src), f.FieldType, map, depth, engineType);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth, bool shallow)
		{
			// A null field of a serializable class stays null on the copy in this stub, while
			// Unity's serialization gives the copy a new instance.
			if (v == null) return typeof(Object).IsAssignableFrom(type) || shallow || Serializable(type) ? null : Skip;
			if (v is Object)
			{
				object m;
				return map.TryGetValue(v, out m) ? m : v;
			}
			Type vt = v.GetType();
			// Non-array values of engine-assembly classes that aren't Objects are shared with the
			// original in this stub, while Unity's serialization gives the copy its own.
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt == typeof(decimal) || !vt.IsArray && vt.Assembly == typeof(Object).Assembly) return v;
			if (shallow) return v;
			if (depth > 7) return Skip;
			if (vt.IsArray)
			{
				Array a = (Array)v;
				Type et = vt.GetElementType();
				if (a.Rank != 1 || !Serializable(et)) return Skip;
				Array r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; ++i)
				{
					object e = CopyValue(a.GetValue(i), et, map, depth + 1, false);
					if (e != Skip) r.SetValue(e, i);
				}
				return r;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				if (!Serializable(et)) return Skip;
				IList r = (IList)Activator.CreateInstance(vt);
				foreach (object o in (IList)v)
				{
					object e = CopyValue(o, et, map, depth + 1, false);
					r.Add(e == Skip ? null : e);
				}
				return r;
			}
			if (!Serializable(vt)) return Skip;
			object n = vt.IsValueType ? v : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(vt);
			if (!vt.IsValueType)
			{
				ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) n = ctor.Invoke(null);
			}
			CopyFields(v, n, vt, map, depth + 1);
			return n;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsSerializable;
		}
	}
}
