/*
 * Runs scripted per-level tutorials over the game grid. When the linked GameLogic enters Playing,
 * TutorialLogic looks up a coroutine method named after the level through reflection. It then
 * marks the level as seen in an encrypted skip list, opens a tutorial dialog, pauses the grid if
 * pauseGame is set, and steps through the coroutine. Tutorial steps lift cells and objects into
 * the dialog's panels; when input is wanted, they attach a TutorialInputProxy that catches clicks,
 * drags and presses and asks ProcessInputProxy whether that is the awaited input. Leaving Playing
 * stops the coroutine and puts every lifted object back under its old parent, layer and collider
 * state.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using NorneFen.Util;
using NorneFen.UI;

namespace NorneFen.GGame
{
    /// <summary>
    /// Sits over a lifted object and forwards its input: whatever the tutorial does not consume is
    /// passed on to messageHandler unchanged.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class TutorialInputProxy : MonoBehaviour
    {
        public TutorialLogic tutorialLogic;
        public GameObject guide;
        GameObject mMessageHandler;
        public GameObject messageHandler
        {
            get{return mMessageHandler;}
            // Copies the target's BoxCollider centre and size so the proxy catches input over the
            // same area. mCollider must already be set by Awake, and the value must not be null
            // because it is dereferenced at once.
            set
            {
                mMessageHandler = value;

                var collider = mMessageHandler.GetComponent<BoxCollider>();
                if(collider != null)
                {
                    mCollider.center = collider.center;
                    mCollider.size = collider.size;
                }
            }
        }
        protected BoxCollider mCollider;

        void Awake()
        {
            mCollider = GetComponent<BoxCollider>();
        }

        void OnDestroy()
        {
            // The proxy owns the guide handed to it by ShowInDialog, so destroying the proxy
            // removes the guide as well.
            if(guide)
                Destroy(guide);
        }

        void OnClick()
        {
            // When ProcessInputProxy consumes the click it has already sent OnClick to the
            // handler; on false the proxy forwards the click itself.
            if(!tutorialLogic.ProcessInputProxy(this, TutorialInputType.Click, null))
            if(messageHandler != null)
                messageHandler.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }

        void OnDrag(Vector2 delta)
        {
            if(!tutorialLogic.ProcessInputProxy(this, TutorialInputType.Drag, delta))
            if(messageHandler != null)
                messageHandler.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        }

        void OnPress(bool pressed)
        {
            if(!tutorialLogic.ProcessInputProxy(this, TutorialInputType.Press, pressed))
            if(messageHandler != null)
                messageHandler.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        }

        void OnHover(bool isOver)
        {
            // Hover never goes through the tutorial and is always forwarded.
            if(messageHandler != null)
                messageHandler.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class TutorialLogic : MonoBehaviour
    {
        public const string KEY_TutorialSkip = "TutorialSkip";

        /// <summary>
        /// Dialog prefab; mTutorialDialog holds the instance opened by ProcessShowTutorial and is
        /// the one used everywhere else.
        /// </summary>
        public UITutorialDialog tutorialDialog;
        protected UITutorialDialog mTutorialDialog;
        public TutorialInputProxy tutorialInputProxy;
        public GameLogic gameLogic;

        public GameObject[] areaObject;
        public GameObject pressObject;
        public GameObject touchObject;
        public GameObject dragUpObject;
        public GameObject dragLeftObject;
        public GameObject dragDownObject;
        public GameObject dragRightObject;

        public string hintText;

        bool mWaitForTouch;
        public bool waitForTouch
        {
            get{return mWaitForTouch;}
            // Only a true value reaches the dialog, and it needs an open dialog in
            // mTutorialDialog.
            set
            {
                mWaitForTouch = value;
                if(mWaitForTouch)
                    mTutorialDialog.WaitForTouch();
            }
        }

        public string levelSkipString = "Level_";
        protected HashSet<string> mSkipValues = new HashSet<string>();
        public void LoadSkipValues()
        {
            mSkipValues.Clear();
            var aes = new AESCipher();
            var savedValue = string.Empty;
            var saved = ManagerBase<DataStorageManager>.instance.LoadString(KEY_TutorialSkip);
            // Without a valid stored value, the empty string is what gets decrypted.
            if(saved.isValid) savedValue = saved.parsed;

            try
            {
                // Any exception from decrypting or splitting is swallowed, and the set keeps
                // whatever it held at that point.
                var decrypted = aes.Decrypt(savedValue);
                var values = decrypted.Split(';');
                foreach(var it in values)
                    mSkipValues.Add(it);
            }
            catch(Exception)
            {
            }
        }

        public void SaveSkipValues()
        {
            var values = string.Empty;
            // Joins the entries with ';', so {"Level_1", "Level_2"} becomes "Level_1;Level_2". An
            // entry that contains ';' comes back as two entries after LoadSkipValues.
            foreach(var it in mSkipValues)
            {
                if(values.Length > 0)
                    values += ";";
                values += it;
            }

            var aes = new AESCipher();
            // An empty set is stored as an empty string and is not encrypted.
            var encrypted = string.IsNullOrEmpty(values) ? string.Empty : aes.Encrypt(values);
            ManagerBase<DataStorageManager>.instance.SaveString(KEY_TutorialSkip, encrypted);
        }

        public bool IsLevelTutorialSkip(string level)
        {
            // With the default prefix, level "3" is looked up as "Level_3".
            return IsTutorialSkip(levelSkipString + level);
        }

        public bool IsTutorialSkip(string valueString)
        {
            // An empty set counts as not loaded, so storage is read again on each call for as long
            // as nothing is stored.
            if(mSkipValues.Count == 0) LoadSkipValues();

            return mSkipValues.Contains(valueString);
        }

        public void SetLevelTutorialSkip(string level)
        {
            SetTutorialSkip(levelSkipString + level);
        }

        public void SetTutorialSkip(string valueString)
        {
            if(mSkipValues.Count == 0) LoadSkipValues();
            if(!mSkipValues.Contains(valueString))
                mSkipValues.Add(valueString);
            SaveSkipValues();
        }

        public void ResetTutorialSkip(string valueString)
        {
            if(mSkipValues.Count == 0) LoadSkipValues();
            if(mSkipValues.Contains(valueString))
                mSkipValues.Remove(valueString);
            SaveSkipValues();
        }

        public void ResetAllSkips()
        {
            // Clears without loading first and stores the empty result.
            mSkipValues.Clear();
            SaveSkipValues();
        }

        public bool pauseGame = true;
        /// <summary>
        /// True means every proxy must get its input before the step is done; false lets the first
        /// accepted input finish it.
        /// </summary>
        protected bool mWaitForAllInputs = true;

        public static TutorialDragDirection GetDirection(GameCell dragCell, GameCell targetCell)
        {
            // Same cell, or cells that share neither row nor column, give None. In the same row,
            // column 5 dragged toward column 3 gives Left. In the same column, row 2 toward row 4
            // gives Down, so rows grow downward.
            if(dragCell == targetCell)
                return TutorialDragDirection.None;
            if(dragCell.row != targetCell.row && dragCell.column != targetCell.column)
                return TutorialDragDirection.None;

            if(dragCell.row == targetCell.row)
                return dragCell.column > targetCell.column ? TutorialDragDirection.Left : TutorialDragDirection.Right;
            else
                return dragCell.row > targetCell.row ? TutorialDragDirection.Up : TutorialDragDirection.Down;
        }

        #region unity interfaces
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            if(gameLogic)
            {
                gameLogic.onChangeStatus.Add(new Action<GameLogicStatus, GameLogicStatus>(OnChangeGameStatus));
            }
        }

        protected virtual void OnDestroy()
        {
            if(gameLogic)
            {
                // A new delegate for the same method on this instance compares equal to the one
                // added in Start.
                gameLogic.onChangeStatus.Remove(new Action<GameLogicStatus, GameLogicStatus>(OnChangeGameStatus));
            }
        }
        #endregion

        public virtual IEnumerator ProcessShowTutorial(IEnumerator tutorial)
        {
            mTutorialDialog = Generic.OpenDialog<UITutorialDialog>(tutorialDialog);
            // The dialog is aligned to the grid's item camera so lifted cells keep their on-screen
            // place.
            mTutorialDialog.AlignCamera(gameLogic.gameGrid.itemCamera);
            mTutorialDialog.tutorialLogic = this;
            if(pauseGame)
                gameLogic.gameGrid.PauseGame(true);

            // Stepping the inner enumerator by hand and yielding each Current lets Unity honour
            // the tutorial's own waits, such as WaitForSeconds.
            while(tutorial.MoveNext())
                yield return tutorial.Current;

            // Only runs if the tutorial finishes; when OnChangeGameStatus stops the coroutine, it
            // calls HideTutorials itself.
            HideTutorials();
        }
        
        /// <summary>
        /// Everything ShowInDialog changes on an object, kept so HideInDialog can restore it.
        /// </summary>
        public struct ObjectBackup
        {
            public Transform parent;
            public int layer;
            public BoxCollider boxCollider;
            public TutorialInputProxy inputProxy;
            public GameObject guide;
        }
        protected Dictionary<GameObject, ObjectBackup> mShowObjects = new Dictionary<GameObject, ObjectBackup>();
        protected HashSet<TutorialInputProxy> mInputProxies = new HashSet<TutorialInputProxy>();

        protected void ShowInDialog(GameObject go, bool isBoard, bool useInput, BoxCollider boxCollider, GameObject guide)
        {
            // An object that is already shown is ignored, so its first backup is the one that gets
            // restored.
            if(mShowObjects.ContainsKey(go))
                return;

            // The world position is taken before reparenting and set again afterwards, so the
            // object does not jump when moved under the panel.
            var pos = go.transform.position;
            var backup = new ObjectBackup();
            backup.parent = go.transform.parent;
            backup.layer = go.layer;
            backup.boxCollider = boxCollider;
            backup.guide = guide;

            // The object's own collider is turned off so that the proxy's copied collider receives
            // the input instead.
            if(boxCollider != null)
                boxCollider.enabled = false;

            go.transform.parent = isBoard ? mTutorialDialog.boardPanel.transform : mTutorialDialog.cellPanel.transform;
            go.transform.position = pos;
            // Takes the panel's layer so the dialog's camera renders the object;
            // UIWidget.ParentHasChanged lets NGUI widgets pick up their new panel.
            NGUITools.SetLayer(go, go.transform.parent.gameObject.layer);
            var widgets = go.transform.GetComponentsInChildren<UIWidget>();
            foreach(var widget in widgets)
                widget.ParentHasChanged();

            if(useInput)
            {
                var inputProxy = Generic.Instantiate(tutorialInputProxy, go.transform);
                inputProxy.guide = guide;
                // The proxy takes over the guide, so the backup drops it and HideInDialog does not
                // destroy it twice; the proxy's OnDestroy removes it instead.
                backup.guide = null;
                inputProxy.tutorialLogic = this;
                inputProxy.messageHandler = go;
                NGUITools.SetLayer(inputProxy.gameObject, inputProxy.transform.parent.gameObject.layer);
                backup.inputProxy = inputProxy;
                // Every proxy is also registered in mInputProxies, which ProcessInputProxy uses to
                // tell when all awaited inputs have arrived.
                mInputProxies.Add(inputProxy);
            }
            else
                backup.inputProxy = null;

            mShowObjects.Add(go, backup);
        }

        protected void HideInDialog(GameObject go)
        {
            if(!mShowObjects.ContainsKey(go))
                return;

            // Undoes ShowInDialog: parent, layer and collider are restored, and the world position
            // is kept across the reparenting.
            var backup = mShowObjects[go];
            var pos = go.transform.position;
            go.transform.parent = backup.parent;
            NGUITools.SetLayer(go, backup.layer);

            if(backup.boxCollider)
                backup.boxCollider.enabled = true;

            go.transform.position = pos;

            // Set only when no proxy took the guide.
            if(backup.guide)
                Destroy(backup.guide.gameObject);

            var widgets = go.transform.GetComponentsInChildren<UIWidget>();
            foreach(var widget in widgets)
                widget.ParentHasChanged();

            if(backup.inputProxy)
            {
                Destroy(backup.inputProxy.gameObject);
                // The proxy leaves the waiting set, so an object hidden early no longer counts as
                // awaited.
                mInputProxies.Remove(backup.inputProxy);
            }

            mShowObjects.Remove(go);
        }

        protected void ShowInDialog(GameCell cell, bool useInput, GameObject guide)
        {
            // The cell's item back is lifted as well, without input, so it stays drawn beneath the
            // cell.
            cell.invulnerable = true;
            ShowInDialog(cell.gameObject, false, useInput, cell.boxCollider, guide);

            var itemBack = gameLogic.gameGrid.GetItemBack(cell.row, cell.column);
            if(itemBack != null)
            {
                ShowInDialog(itemBack.gameObject, false, false, null, null);
            }
        }

        protected virtual void ShowTouchCell(GameCell[] cells)
        {
            mWaitingInput = TutorialInputType.Click;

            // Each cell gets its own guide and proxy; with mWaitForAllInputs true, every one of
            // them must be clicked before the step ends.
            foreach(var it in cells)
            {
                GameObject guide = null;
                if(touchObject != null)
                {
                    guide = Generic.Instantiate(touchObject, it.transform);
                    NGUITools.SetLayer(guide, guide.transform.parent.gameObject.layer);
                }

                ShowInDialog(it, true, guide);
            }
        }

        protected virtual void ShowDragCell(GameCell cell, TutorialDragDirection direction)
        {
            mWaitingInput = TutorialInputType.Drag;
            GameObject arrow = null;
            // A direction of None leaves the guide out.
            switch(direction)
            {
                case TutorialDragDirection.Up: arrow = dragUpObject; break;
                case TutorialDragDirection.Down: arrow = dragDownObject; break;
                case TutorialDragDirection.Left: arrow = dragLeftObject; break;
                case TutorialDragDirection.Right: arrow = dragRightObject; break;
            }

            GameObject guide = null;
            if(arrow != null)
                guide = Generic.Instantiate(arrow, cell.transform);

            ShowInDialog(cell, true, guide);
        }

        protected virtual void ShowCell(int row, int col, bool useInput, bool moveCamera, GameObject guidePrefab)
        {
            var cellInfo = gameLogic.gameGrid.GetItemData(row, col) as GameCellInfo;
            // Throws when the grid has no GameCellInfo at that position.
            if(cellInfo == null)
                throw new Exception("TutorialLogic.ShowTouchCell() error : no such cell ("+row+","+col+") !!!");

            GameObject guideObject = null;
            // A guide is made only when the camera stays still; with moveCamera true, the cell is
            // shown without a guide.
            if(guidePrefab != null && !moveCamera)
            {
                guideObject = Generic.Instantiate(guidePrefab, cellInfo.gameCell.transform);
                NGUITools.SetLayer(guideObject, guideObject.transform.parent.gameObject.layer);
            }

            if(moveCamera)
                gameLogic.gameGrid.MoveToItem(row, col, false);

            ShowInDialog(cellInfo.gameCell, useInput, guideObject);

            var mover = gameLogic.gameGrid.GetMover(row, col);
            // Cells returned by GetMover are lifted too, without input or guide.
            if(mover != null)
            {
                foreach(var it in mover)
                    ShowInDialog(it as GameCell, false, null);
            }
        }

        protected virtual void ShowObject(GameObject go, bool inBoard, bool useInput, GameObject guidePrefab)
        {
            GameObject guideObject = null;
            if(guidePrefab != null)
            {
                guideObject = Generic.Instantiate(guidePrefab, go.transform);
                // Cancels the object's own local scale so the guide keeps its prefab size: an
                // object scaled 2 gives the guide 0.5, for a net scale of 1. Scaling on the
                // object's parents is not cancelled.
                guideObject.transform.localScale = new Vector3(1f / go.transform.localScale.x, 1f / go.transform.localScale.y, 1f / go.transform.localScale.z);
                NGUITools.SetLayer(guideObject, guideObject.transform.parent.gameObject.layer);
            }

            ShowInDialog(go, inBoard, useInput, go.GetComponent<BoxCollider>(), guideObject);
        }

        protected virtual void ShowCell(int row, int col, bool moveCamera)
        {
            ShowCell(row, col, false, moveCamera, null);
        }

        protected virtual void ShowAreaCell(int row, int col, bool moveCamera)
        {
            ShowAreaCell(row, col, 0, moveCamera);
        }

        protected virtual void ShowAreaCell(int row, int col, int type, bool moveCamera)
        {
            // The type is capped at the last entry: with three area prefabs, type 5 uses index 2.
            // The array must not be empty.
            ShowCell(row, col, false, moveCamera, areaObject[Mathf.Min(areaObject.Length - 1, type)]);
        }

        protected virtual void ShowPressCell(int row, int col, bool moveCamera)
        {
            ShowPressCell(row, col, moveCamera, true);
        }

        protected virtual void ShowPressCell(int row, int col, bool moveCamera, bool addGuide)
        {
            // The awaited input is set before the cell is lifted, so it is already in place when
            // the proxy exists.
            mWaitingInput = TutorialInputType.Press;
            ShowCell(row, col, true, moveCamera, addGuide ? pressObject : null);
        }

        protected virtual void ShowTouchCell(int row, int col, bool moveCamera)
        {
            ShowTouchCell(row, col, moveCamera, true);
        }

        protected virtual void ShowTouchCell(int row, int col, bool moveCamera, bool addGuide)
        {
            mWaitingInput = TutorialInputType.Click;
            ShowCell(row, col, true, moveCamera, addGuide ? touchObject : null);
        }

        protected virtual void ShowDragCell(int row, int col, TutorialDragDirection direction, bool moveCamera)
        {
            var cellInfo = gameLogic.gameGrid.GetItemData(row, col) as GameCellInfo;
            if(cellInfo == null)
                throw new Exception("TutorialLogic.ShowTouchCell() error : no such cell ("+row+","+col+") !!!");

            if(moveCamera)
                gameLogic.gameGrid.MoveToItem(row, col, false);

            ShowDragCell(cellInfo.gameCell, direction);
        }

        protected void HideCell(int row, int col)
        {
            var cellInfo = gameLogic.gameGrid.GetItemData(row, col) as GameCellInfo;
            if(cellInfo == null)
                throw new Exception("TutorialLogic.ShowTouchCell() error : no such cell ("+row+","+col+") !!!");

            // The item back is hidden before the cell itself; the cell is hidden only if it still
            // exists.
            var itemBack = gameLogic.gameGrid.GetItemBack(row, col);
            if(itemBack != null)
            {
                HideInDialog(itemBack.gameObject);
            }

            if(cellInfo.gameCell)
                HideInDialog(cellInfo.gameCell.gameObject);
        }

        protected void HideAll()
        {
            // Iterates over a copy because HideInDialog removes entries from mShowObjects, which
            // would break an enumeration of the live dictionary.
            var copy = new Dictionary<GameObject, ObjectBackup>(mShowObjects);
            foreach(var it in copy)
            {
                HideInDialog(it.Key);
            }

            if(mShowObjects.Count != 0)
            {
                foreach(var it in mShowObjects)
                    Logger.LogError("TutorialLogic.HideAll() error : object '"+it.Key.name+"' left !!!");
            }

            // Both collections are emptied even after an error is logged, so the next tutorial
            // starts from a clean state.
            mShowObjects.Clear();
            mInputProxies.Clear();
        }

        public virtual void HideTutorials()
        {
            HideAll();

            if(mTutorialDialog != null)
                Destroy(mTutorialDialog.gameObject);

            mWaitingInput = TutorialInputType.None;
            // Cleared so that the next entry into Playing can start a tutorial again.
            mShowTutorial = false;

            // pauseGame is read again here, so it should not change between showing and hiding, or
            // the grid's pause state ends up mismatched.
            if(pauseGame)
                gameLogic.gameGrid.PauseGame(false);
        }

        protected virtual void ShowText(string text)
        {
            ShowText(text, 0);
        }

        protected virtual void ShowText(string text, int textType)
        {
            ShowText(text, textType, Vector3.zero);
        }

        protected virtual void ShowText(string text, int textType, Vector3 offset)
        {
            ShowText(text, textType, offset, Color.white);
        }

        protected virtual void ShowText(string text, int textType, Vector3 offset, Color color)
        {
            // The overloads above fill in type 0, a zero offset and white.
            mTutorialDialog.ShowText(text, textType, offset, color);
        }

        protected TutorialInputType mWaitingInput;
        public virtual bool ProcessInputProxy(TutorialInputProxy proxy, TutorialInputType inputType, object arg)
        {
            // While a drag is awaited, a press release ends the step; returning false lets the
            // proxy forward the OnPress(false) itself.
            if(mWaitingInput == TutorialInputType.Drag && inputType == TutorialInputType.Press && !(bool)arg)
            {
                ProcessedInput();
                return false;
            }

            // Any other input type is not consumed and reaches the cell through the proxy as
            // usual.
            if(mWaitingInput != inputType)
                return false;

            // The method name is built from the enum, so Click becomes "OnClick"; the proxy's
            // guide is hidden at the first accepted input.
            var method = "On" + inputType.ToString();
            if(proxy.guide != null)
                proxy.guide.SetActive(false);

            if(proxy.messageHandler)
                proxy.messageHandler.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            
            // With mWaitForAllInputs, only this proxy is dropped; otherwise the whole waiting set
            // is emptied at once.
            if(mWaitForAllInputs)
                mInputProxies.Remove(proxy);
            else
                mInputProxies.Clear();

            // A drag never ends the step here, because a drag arrives as many events; the step
            // ends on the press release handled above.
            if(mInputProxies.Count == 0 && inputType != TutorialInputType.Drag)
                ProcessedInput();

            return true;
        }

        void ProcessedInput()
        {
            mWaitingInput = TutorialInputType.None;
        }

        #region invokes
        protected virtual string GetLevelMethodName(string level)
        {
            // Level "3" maps to "ProcessTutorial_Level_3".
            return "ProcessTutorial_Level_" + level;
        }
        #endregion

        #region callbacks
        protected bool mShowTutorial = false;
        Coroutine mTutorialCoroutine;
        protected virtual void OnChangeGameStatus(GameLogicStatus prevStatus, GameLogicStatus nextStatus)
        {
            if(!mShowTutorial && nextStatus == GameLogicStatus.Playing)
            {
                // All dialogs are closed each time Playing is entered without a tutorial showing,
                // even when the level is then skipped or has no tutorial.
                Generic.CloseAllDialogs();
                if(IsLevelTutorialSkip(gameLogic.level))
                    return;

                var tutorial = InvokeTutorial(GetLevelMethodName(gameLogic.level));
                if(tutorial == null)
                    return;

                mShowTutorial = true;
                // The level is marked as seen before the tutorial runs, so an interrupted tutorial
                // is not shown again.
                SetLevelTutorialSkip(gameLogic.level);
                mTutorialCoroutine = StartCoroutine(ProcessShowTutorial(tutorial));
            }
            else if(nextStatus != GameLogicStatus.Playing && mShowTutorial)
            {
                // Leaving Playing stops the tutorial coroutine before it finishes, so
                // HideTutorials is called here to undo what it showed.
                if(mTutorialCoroutine != null)
                    StopCoroutine(mTutorialCoroutine);
                mTutorialCoroutine = null;
                HideTutorials();
            }
        }
        #endregion

        #region invoker
        IEnumerator InvokeTutorial(string method)
        {
            var bindingFlags = BindingFlags.Instance
			                | BindingFlags.Public
			                | BindingFlags.NonPublic
			                | BindingFlags.InvokeMethod;

            // Walks from the runtime type up through its bases, because GetMethod on a derived
            // type does not return private methods declared in a base class.
            for(var t = GetType(); t != null; t = t.BaseType)
            {
                // The method must take no parameters and have no overloads; it is invoked with no
                // arguments, and a return value that is not an IEnumerator gives null.
                var methodInfo = t.GetMethod(method, bindingFlags);
                if(methodInfo != null)
                    return methodInfo.Invoke(this, bindingFlags, null, null, null) as IEnumerator;
            }

            return null;
        }
        #endregion
    }

}
