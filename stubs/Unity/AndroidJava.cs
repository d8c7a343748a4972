// Stand-in for Unity's UnityEngine.AndroidJavaObject and AndroidJavaClass: calls go by reflection to the Java-side object
// that the host registered under the class name (EngineHost.RegisterJavaClass).
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal string mClassName;
		internal object mTarget;

		/// <summary>
		/// Unity throws an exception when a class is missing. Here an unregistered class only logs
		/// an error, and every later call on it returns the default value.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			mClassName = className;
			mTarget = EngineHost.GetJavaClass(className);
			if (mTarget == null) Debug.LogError("java.lang.ClassNotFoundException: " + className);
		}

		internal AndroidJavaObject(object target)
		{
			mTarget = target;
			mClassName = target.GetType().FullName;
		}

		/// <summary>
		/// Unity's CallStatic reaches only static Java methods. This one also calls instance
		/// methods of the registered object.
		/// </summary>
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args)); }
		public T GetStatic<T>(string fieldName) { return Convert<T>(GetMember(fieldName)); }

		object Invoke(string methodName, object[] args)
		{
			if (mTarget == null) return null;
			args = args ?? new object[0];
			foreach (MethodInfo m in mTarget.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != methodName || ps.Length != args.Length) continue;
				object[] a = new object[args.Length];
				for (int i = 0; i < args.Length; ++i)
					a[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : System.Convert.ChangeType(args[i], ps[i].ParameterType);
				return m.Invoke(m.IsStatic ? null : mTarget, a);
			}
			Debug.LogError("java.lang.NoSuchMethodError: no method with name='" + methodName + "' in class " + mClassName);
			return null;
		}

		object GetMember(string name)
		{
			if (mTarget == null) return null;
			Type t = mTarget.GetType();
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
			if (f != null) return f.GetValue(f.IsStatic ? null : mTarget);
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
			if (p != null) return p.GetValue(p.GetGetMethod().IsStatic ? null : mTarget, null);
			Debug.LogError("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + mClassName);
			return null;
		}

		static T Convert<T>(object r)
		{
			if (r == null) return default(T);
			if (r is T) return (T)r;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r);
			if (typeof(T) == typeof(string)) return (T)(object)r.ToString();
			return (T)System.Convert.ChangeType(r, typeof(T));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
