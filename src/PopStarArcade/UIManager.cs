/*
 * Chooses dialog prefabs by game type. In Single games GetDialog uses the base lookup. Otherwise
 * it takes dialogSNSPrefabs at the enum's integer value, falling back to the base when the index
 * is out of range or holds no dialog. RebuildDialogPrefabs rebuilds that list so each position
 * lines up with the enum values.
 */
using System;
using System.Collections.Generic;

using NorneFen.UI;

namespace PopStarArcade
{
    public class UIManager : UIManagerBase<DialogType>
    {
        public List<UIDialogData> dialogSNSPrefabs = new List<UIDialogData>();

        public UIManager()
            : base()
        {
            // Registers UIDlgQuit as the common dialog under the name "Quit".
            mCommonDialogs.Add(CommonDialogType.Quit.ToString(), typeof(UIDlgQuit));
        }

        public static new UIManager instance { get { return UIManagerBase<DialogType>.instance as UIManager; } }

        #region Common UI

        public override UIDlgCommon OpenCommonDialog()
        {
            return OpenDialog<UIDlgCommon>(DialogType.Common);
        }

        /// <summary>
        /// The title and button text are keys, such as "Dialog/Error/Title", not display text.
        /// </summary>
        public override UIDlgCommon OpenErrorDialog()
        {
            UIDlgCommon dlgCommon = OpenDialog<UIDlgCommon>(DialogType.Common);
            dlgCommon.title = "Dialog/Error/Title";
            dlgCommon.AddLabelButton("Button/Close", true, null);
            return dlgCommon;
        }

        #endregion

        public override UIDialogBase GetDialog(DialogType dialogType)
        {
            if (GameManager.instance.gameType == GameType.Single)
            {
                return base.GetDialog(dialogType);
            }
            else
            {
                // Casts the generic enum through object to get its integer value; DialogType value
                // 3 reads dialogSNSPrefabs[3].
                int index = (int)(object)dialogType;
                if (index < 0 || index >= dialogSNSPrefabs.Count)
                {
                    return base.GetDialog(dialogType);
                }

                if (dialogSNSPrefabs[index].dialog)
                {
                    return dialogSNSPrefabs[index].dialog;
                }
                else
                {
                    return base.GetDialog(dialogType);
                }
            }
        }

        public override void RebuildDialogPrefabs()
        {
            base.RebuildDialogPrefabs();

            List<UIDialogData> tempDialogPrefabs = new List<UIDialogData>();
            int index = 0;

            // Enum.GetValues returns values sorted by value, so list position equals the enum
            // value only when the values run 0, 1, 2 and so on without gaps.
            foreach (DialogType dialogType in Enum.GetValues(typeof(DialogType)))
            {
                string dialogName = dialogType.ToString();
                tempDialogPrefabs.Add(UIDialogData.New(dialogName, null));

                // Matches by name, and the first match wins; entries that match no enum name are
                // dropped, and an enum value with no match keeps a null dialog.
                foreach (var dialog in dialogSNSPrefabs)
                {
                    if (dialogName == dialog.dialogType)
                    {
                        tempDialogPrefabs[index].dialog = dialog.dialog;
                        break;
                    }
                }

                index++;
            }

            dialogSNSPrefabs = tempDialogPrefabs;
        }
    }
}
