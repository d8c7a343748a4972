using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using NorneFen.UI;

namespace NorneFen.Util
{
	/// <summary>
	/// Common helpers: instantiating under a parent, the stack of open dialogs with their layers,
	/// layers and render queues, and small parsers.
	/// </summary>
	public static class Generic
	{
		/// <summary>
		/// The layer of the first dialog; each dialog above takes the layers after the one below.
		/// </summary>
		public const int firstDialogLayer = 8;

		private static List<UIDialogBase>	mDialogs = new List<UIDialogBase>();

		#region Instantiate

		/// <summary>
		/// The copy is placed beside the template, under the template's parent.
		/// </summary>
		public static T Instantiate<T>(T template) where T : Component
		{
			return Instantiate(template, template.transform.parent, true);
		}

		public static T Instantiate<T>(T template, Transform parent) where T : Component
		{
			return Instantiate(template, parent, true);
		}

		public static T Instantiate<T>(this T template, Transform parent, bool attachToParent) where T : Component
		{
			return Instantiate(template.gameObject, parent, attachToParent).GetComponent<T>();
		}

		public static GameObject Instantiate(GameObject template, Transform parent)
		{
			return Instantiate(template, parent, true);
		}

		public static GameObject Instantiate(GameObject template, Transform parent, bool attachToParent)
		{
			GameObject clone = UnityEngine.Object.Instantiate(template) as GameObject;
			PostInstantiate(clone, template, parent, attachToParent);
			return clone;
		}

		/// <summary>
		/// Puts the clone under parent as a fresh copy of the template: attached, it keeps the
		/// template's local placement relative to the parent; otherwise the template's world
		/// placement.
		/// </summary>
		public static void PostInstantiate(GameObject clone, GameObject template, Transform parent, bool attachToParent)
		{
			Transform cloneTransform = clone.transform;
			Transform templateTransform = template.transform;

			cloneTransform.parent = parent;
			if(attachToParent)
			{
				cloneTransform.localPosition = templateTransform.localPosition;
				cloneTransform.localRotation = templateTransform.localRotation;
			}
			else
			{
				cloneTransform.position = templateTransform.position;
				cloneTransform.rotation = templateTransform.rotation;
			}
			cloneTransform.localScale = templateTransform.localScale;
			clone.name = template.name;
		}

		#endregion

		#region Dialogs

		public static UIDialogBase topDialog
		{
			get
			{
				mDialogs.RemoveAll(dialog => !dialog);
				return mDialogs.Count > 0 ? mDialogs[mDialogs.Count - 1] : null;
			}
		}

		/// <summary>
		/// Opens a copy of the dialog prefab above the top dialog, on the layers after it.
		/// </summary>
		public static T OpenDialog<T>(T dialogPrefab) where T : UIDialogBase
		{
			UIDialogBase top = topDialog;
			T dialog = Instantiate(dialogPrefab, null, true);
			dialog.openedTime = Time.time;
			dialog.SetDialogLayer(top ? top.nextDialogLayer : firstDialogLayer);
			mDialogs.Add(dialog);
			return dialog;
		}

		/// <summary>
		/// Takes the dialog off the stack; false when it was already closed. A dialog shown without OpenDialog (a copy
		/// the game activates itself, as the level info) is not on the stack and closes too.
		/// </summary>
		public static bool OnClosedDialog(UIDialogBase dialog)
		{
			return mDialogs.Remove(dialog) || !dialog.closeCalled;
		}

		/// <summary>
		/// Closes every open dialog, the top one first.
		/// </summary>
		public static void CloseAllDialogs()
		{
			UIDialogBase dialog;
			while((dialog = topDialog) != null)
			{
				dialog.CloseDialog();
			}
		}

		#endregion

		#region Layers and materials

		/// <summary>
		/// Moves every object under root that is on fromLayer to toLayer.
		/// </summary>
		public static void SetLayer(Transform root, int fromLayer, int toLayer)
		{
			if(root.gameObject.layer == fromLayer) root.gameObject.layer = toLayer;
			foreach(Transform child in root)
			{
				SetLayer(child, fromLayer, toLayer);
			}
		}

		/// <summary>
		/// Draws the renderers under go after the panel's widgets: render queue is the panel's
		/// starting queue plus offset.
		/// </summary>
		public static void SetUIMaterial(this GameObject go, UIPanel panel, int offset)
		{
			foreach(Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
			{
				SetUIMaterial(renderer, panel, offset);
			}
		}

		public static void SetUIMaterial(Renderer renderer, UIPanel panel, int offset)
		{
			if(!renderer || !panel) return;
			renderer.material.renderQueue = panel.startingRenderQueue + offset;
		}

		#endregion

		/// <summary>
		/// The transform of an instigator that is a component or game object; null for anything
		/// else.
		/// </summary>
		public static Transform GetTransform(this object instigator)
		{
			Component component = instigator as Component;
			if(component) return component.transform;

			GameObject go = instigator as GameObject;
			return go ? go.transform : null;
		}

		public static void EnableButton(GameObject go, bool enable)
		{
			foreach(UIButton button in go.GetComponents<UIButton>())
			{
				button.isEnabled = enable;
			}
		}

		public static void GetGameScreenResolution(out int width, out int height)
		{
			width = Screen.width;
			height = Screen.height;
		}

		/// <summary>
		/// Reads the text form of a Vector3, "(x, y, z)".
		/// </summary>
		public static Vector3 ParseVector3(string text)
		{
			string[] values = text.Trim('(', ')', ' ').Split(',');
			return new Vector3(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
		}
	}
}
