// Helpers for the scene builders: objects, children and the widget fields a scene or prefab would have set.
using System;
using System.Reflection;
using NorneFen.UI;
using UnityEngine;

namespace Host
{
	public static class Build
	{
		// A root object, inactive until the builder has set its fields, as a scene's objects wake only once loaded.
		public static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		// Registers a finished root as a prefab asset, active as a prefab is, so that its copies wake.
		public static GameObject Prefab(string path, GameObject root)
		{
			EngineHost.RegisterPrefab(path, root);
			root.SetActive(true);
			return root;
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			// As a prefab's children are: local position 0 and local scale 1, whatever the parent's scale.
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		// A button that calls the given method on the click, as the prefab's UIButton.onClick list would.
		public static UIButton Button(GameObject parent, string name, string labelKey, EventDelegate.Callback onClick)
		{
			UIButton button = Child<UIButton>(parent, name);
			button.gameObject.AddComponent<BoxCollider>();
			if(onClick != null)
			{
				EventDelegate.Add(button.onClick, onClick);
			}
			if(labelKey != null)
			{
				Label(button.gameObject, "Label", labelKey);
			}
			return button;
		}

		public static UILabel Label(GameObject parent, string name, string key)
		{
			UILabel label = Child<UILabel>(parent, name);
			label.gameObject.AddComponent<NorneFen.UI.UILocalizedLabel>().key = key;
			return label;
		}

		// For each unset widget field of the component (and of the components it creates), a child object of that
		// type named after the field, so that dialogs need no hand-written widget trees.
		public static T Widgets<T>(T component) where T : Component
		{
			for(Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)))
					{
						continue;
					}
					object value = field.GetValue(component);
					if(value is UnityEngine.Object obj && obj)
					{
						continue;
					}
					if(field.FieldType == typeof(GameObject))
					{
						field.SetValue(component, Child(component.gameObject, field.Name));
					}
					else if(field.FieldType == typeof(UIDialogButton))
					{
						UIDialogButton button = Button(component.gameObject, field.Name, null, null).gameObject.AddComponent<UIDialogButton>();
						button.dialog = component as UIDialogBase;
						field.SetValue(component, Widgets(button));
					}
					else if(IsWidget(field.FieldType))
					{
						field.SetValue(component, Child(component.gameObject, field.Name).AddComponent(field.FieldType));
					}
				}
			}
			return component;
		}

		private static bool IsWidget(Type type)
		{
			return !type.IsAbstract && (typeof(UIWidget).IsAssignableFrom(type) || typeof(UIButton).IsAssignableFrom(type) || typeof(UIToggle).IsAssignableFrom(type)
				|| typeof(UIInput).IsAssignableFrom(type) || typeof(UIProgressBar).IsAssignableFrom(type) || typeof(UITweener).IsAssignableFrom(type));
		}
	}
}
