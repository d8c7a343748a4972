/*
 * Lets dialogs be looked up and opened by values of a dialog enum, stored in the inherited
 * dialogPrefabs list. GetDialog uses the enum's integer value as the list index, so list position
 * must match enum value. RebuildDialogPrefabs keeps this true by building one entry per enum value
 * in Enum.GetValues order, which matches index lookup when the values run 0, 1, 2 and so on. The
 * OpenDialog overloads resolve a prefab and hand it to Util.Generic.OpenDialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI
{
    public class UIManagerBase<DialogEnum> : UIManager where DialogEnum : struct, IComparable, IFormattable, IConvertible
    {
        #region singleton

        /// <summary>
        /// Hides the base instance. The shared singleton is cast with as, so this returns null if
        /// the registered manager is not this exact generic type.
        /// </summary>
        public static new UIManagerBase<DialogEnum> instance
        {
            get
            {
                return ManagerBase<UIManager>.instance as UIManagerBase<DialogEnum>;
            }
        }

        #endregion

        protected virtual void LateUpdate()
        {

        }

        public virtual UIDialogBase GetDialog(DialogEnum dialogType)
        {
            // Boxing and then unboxing to int only succeeds when the enum's underlying type is
            // int; other underlying types throw InvalidCastException here.
            int index = (int)(object)dialogType;
            // Example: for enum { Main = 0, Shop = 1 } with two entries, Shop gives index 1; a
            // value of 5 gives a warning and null.
            if (index < 0 || index >= dialogPrefabs.Count)
            {
                Logger.LogWarning("UIManager.GetDialog() warning : invalid index '" + dialogType.ToString() + "' (" + index + ") !!!");
                return null;
            }
            return dialogPrefabs[index].dialog;
        }

        public T OpenDialog<T>(DialogEnum dialogType) where T : UIDialogBase
        {
            return OpenDialog(dialogType) as T;
        }

        public UIDialogBase OpenDialog(DialogEnum dialogType)
        {
            var prefab = GetDialog(dialogType);
            // Unity's bool conversion is false both for null and for a destroyed object.
            if (!prefab)
            {
                Logger.LogWarning("UIManager.OpenDialog() warning : dialog '" + dialogType.ToString() + "' not exists !!!");
                return null;
            }
            return Util.Generic.OpenDialog<UIDialogBase>(prefab);
        }

        public UIDialogBase OpenDialog(UIDialogBase dialogPrefab)
        {
            return Util.Generic.OpenDialog<UIDialogBase>(dialogPrefab);
        }

        /// <summary>
        /// Entries are carried over by matching the stored dialogType string to the enum name.
        /// Renamed or removed values lose their prefab, and new values get an entry with no dialog.
        /// </summary>
        public override void RebuildDialogPrefabs()
        {
            List<UIDialogData> newList = new List<UIDialogData>();
            int index = 0;
            foreach (var dialogType in Enum.GetValues(typeof(DialogEnum)))
            {
                var typeName = dialogType.ToString();
                newList.Add(UIDialogData.New(typeName));
                foreach (var dialog in dialogPrefabs)
                {
                    if (typeName == dialog.dialogType)
                    {
                        newList[index].dialog = dialog.dialog;
                        // With duplicate names, the first matching old entry wins.
                        break;
                    }
                }
                // index keeps in step with newList, so newList[index] is always the entry just
                // added.
                ++index;
            }
            dialogPrefabs = newList;
        }
    }
}
