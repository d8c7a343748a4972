/*
 * Runs a level as a sequence of GameLogicStatus stages on top of LogicStatusBase. The grid's input
 * is blocked from Awake and from Init, and it is open only from entering Playing until entering
 * Scoring. Most timed stages wait their configured delay and then keep waiting while the grid is
 * paused, so a pause holds the level in place. Cell clicks arrive through ClickCell, which offers
 * them to the registered handlers before the OnClickCell hook. Success and Failure record the
 * result on entry, and the next-status query for them calls Navigation's GoBack when that manager
 * exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using NorneFen.Logic;
using NorneFen.GGame;


namespace NorneFen.GGame
{
    /// <summary>
    /// Drives one level through its stages; each stage has OnEnter, Process and OnLeave hooks that
    /// subclasses override, and the grid takes input only while Playing.
    /// </summary>
    public class GameLogic : LogicStatusBase<GameLogicStatus>
    {
        public GameGrid gameGrid;
        /// <summary>
        /// Seconds each stage's Process coroutine waits before it starts checking for a pause;
        /// Checkout and Bonus have no delay and only wait out a pause.
        /// </summary>
        public float delayIntro = 3f;
        public float delayReady = 2.5f;
        public float delayScoring = 0.5f;
        public float delaySuccess = 2f;
        public float delayFailure = 2f;
        /// <summary>
        /// A value of 0 or more in either start field makes Init scroll to GetOriginPosition of
        /// this row and column; leaving both at -1 centres the view instead.
        /// </summary>
        [DataSerializable]public float startRow = -1;
        [DataSerializable]public float startColumn = -1;
        string mLevel = string.Empty;
        [DataObservable]public string level
        {
            get{return mLevel;}
            // Every assignment, even of an unchanged value, is pushed through UpdateData under the
            // key "level".
            set{mLevel = value; UpdateData("level", value);}
        }
        bool mGameSuccess;
        /// <summary>
        /// Stays false until Success is entered; entering Failure sets it back to false.
        /// </summary>
        public bool gameSuccess
        {
            get{return mGameSuccess;}
        }

        public delegate bool Handler(GameCellInfo cellInfo);
        /// <summary>
        /// Keyed handlers consulted by ClickCell; they are not serialized, so they have to be
        /// registered at runtime.
        /// </summary>
        [NonSerialized]public Dictionary<int, Handler> clickHandlers = new Dictionary<int, Handler>();

        protected override void Awake()
        {
            base.Awake();

            // Input stays off from Awake until OnEnterPlaying turns it on.
            gameGrid.ignoreInput = true;
        }

        public virtual void ProcessedInput(bool isTouch, GameCellInfo cellInfo)
        {
        }

        public override GameLogicStatus GetNextStatus (GameLogicStatus status)
        {
            switch(status)
            {
                case GameLogicStatus.Success:
                case GameLogicStatus.Failure:
                    // For both end stages the current status is returned unchanged, so the logic
                    // stays in it; when a Navigation manager is present, GoBack is called first.
                    if(ManagerBase<Navigation>.instance)
                    {
                        ManagerBase<Navigation>.instance.GoBack();
                        return status;
                    }
                    return status;
            }

            return base.GetNextStatus (status);
        }

        protected virtual void OnEnterIntro()
        {
            gameGrid.ClearList();
        }

        protected virtual IEnumerator ProcessIntro()
        {
            yield return new WaitForSeconds(delayIntro);

            // Waits for as long as the grid stays paused; a destroyed grid tests false in Unity
            // and ends the wait.
            while(gameGrid && gameGrid.paused)
                yield return null;
        }

        protected virtual void OnLeaveIntro()
        {
        }

        protected virtual void OnEnterInit()
        {
            gameGrid.ignoreInput = true;
            gameGrid.ClearList();
            gameGrid.ScaleCells();
            gameGrid.InitList();
            gameGrid.InitCells();

            // Either index alone picks this branch: startRow 2 with startColumn -1 still calls
            // GetOriginPosition(2, -1). Otherwise a 9 by 7 grid centres on item (4, 3) by integer
            // division.
            if(startRow >= 0 || startColumn >= 0)
            {
                var position = gameGrid.GetOriginPosition(startRow, startColumn);
                gameGrid.MoveToPosition(position, true, 0f);
            }
            else
                gameGrid.MoveToItem(gameGrid.rows / 2, gameGrid.columns / 2, true);
        }

        protected virtual IEnumerator ProcessInit()
        {
            yield break;
        }

        protected virtual void OnLeaveInit()
        {
        }

        protected virtual void OnEnterReady()
        {
        }

        protected virtual IEnumerator ProcessReady()
        {
            yield return new WaitForSeconds(delayReady);

            while(gameGrid && gameGrid.paused)
                yield return null;
        }

        protected virtual void OnLeaveReady()
        {
        }

        protected virtual void OnEnterPlaying()
        {
            gameGrid.ignoreInput = false;
        }

        protected virtual IEnumerator ProcessPlaying()
        {
            // Never finishes on its own, so play lasts until other code changes the status.
            while(true)
                yield return null;
        }

        protected virtual void OnLeavePlaying()
        {
        }

        protected virtual void OnEnterScoring()
        {
            // Input stays blocked from Scoring onward.
            gameGrid.ignoreInput = true;
        }

        protected virtual IEnumerator ProcessScoring()
        {
            yield return new WaitForSeconds(delayScoring);

            while(gameGrid && gameGrid.paused)
                yield return null;
        }

        protected virtual void OnLeaveScoring()
        {
        }
        
        protected virtual void OnEnterCheckout()
        {
        }

        protected virtual IEnumerator ProcessCheckout()
        {
            while(gameGrid && gameGrid.paused)
                yield return null;
        }

        protected virtual void OnLeaveCheckout()
        {
        }

        protected virtual void OnEnterBonus()
        {
        }

        protected virtual IEnumerator ProcessBonus()
        {
            while(gameGrid && gameGrid.paused)
                yield return null;
        }

        protected virtual void OnLeaveBonus()
        {
        }

        protected virtual void OnEnterSuccess()
        {
            mGameSuccess = true;
        }

        protected virtual IEnumerator ProcessSuccess()
        {
            // After its delay Success does not wait for a paused grid, unlike Failure.
            yield return new WaitForSeconds(delaySuccess);
        }

        protected virtual void OnLeaveSuccess()
        {
        }

        protected virtual void OnEnterFailure()
        {
            mGameSuccess = false;
        }

        protected virtual IEnumerator ProcessFailure()
        {
            yield return new WaitForSeconds(delayFailure);

            while(gameGrid && gameGrid.paused)
                yield return null;
        }

        protected virtual void OnLeaveFailure()
        {
        }

        protected virtual void OnClickCell(GameCellInfo cellInfo)
        {
        }

        public void ClickCell(GameCellInfo cellInfo)
        {
            // Handlers run in the dictionary's enumeration order, which is not key order. The
            // first one to return true consumes the click and OnClickCell is skipped. With no
            // handlers, or when every handler returns false, OnClickCell runs.
            foreach(var it in clickHandlers)
            {
                if(it.Value(cellInfo))
                    return;
            }

            OnClickCell(cellInfo);
        }
    }
}
