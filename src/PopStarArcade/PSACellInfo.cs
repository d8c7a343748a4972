/*
 * Holds the per-cell state of a falling-star grid and animates it. Each frame, Update lets a dirty
 * cell fall into empty cells below by integrating velocity and acceleration. It bounces the cell
 * on impact and spreads the dirty mark up its column so the cells above follow. Up, down, left and
 * right links are kept mutual and are rebuilt by RefreshPosition after each grid swap. The status,
 * type and subtype hooks keep gameGrid.starsLeft counting Normal stars per type, start pop timers,
 * and enable colliders only on Normal, non-empty cells. Separate coroutines run the drop-in intro,
 * scripted moves to a point, and a weather wave that spreads outward through a set of neighbors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.Util;

namespace PopStarArcade {

    public class PSACellInfo : NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType> {

        public Settings settings;

        /// <summary>
        /// Fall tuning in units per second and units per second squared, measured along the move
        /// direction. A negative initial velocity makes a cell first hop against its direction.
        /// With -500 and 8000, it reverses after 500/8000 = 0.0625 s, about 15.6 units back, before
        /// it falls.
        /// </summary>
        [System.Serializable]
        public class Settings {
            public float initialVelocity = -500f;
            public float moveAcceleration = 8000f;
            /// <summary>
            /// On an impact faster than 100, the speed is reversed and scaled by this factor, so
            /// 1000 becomes -400. The cell then rises briefly and lands again.
            /// </summary>
            public float bounceFactor = 0.4f;
        }

        private WeatherEffect mWeather;
        private WeatherEffect mAffectedWeather;

        /// <summary>
        /// Stamp of the weather check that last reached this cell; zero means none. Update clears
        /// affectedWeather once this is zero.
        /// </summary>
        [System.NonSerialized]
        public float affectedTime;

        public PSACellIntroSettings cellIntroSetting;

        private bool mProcessingIntro;

        /// <summary>
        /// Values index mNeighbors and mDirectionOffset, and Max sizes mNeighbors, so the order
        /// must match both.
        /// </summary>
        public enum Direction {
            None = 0,
            Down,
            Up,
            Left,
            Right,
            Max
        }
        
        /// <summary>
        /// mMoveDistance counts progress along mDirectionOffset[movingDir] toward mTargetDistance,
        /// the height gap to the target slot's origin. Velocity and acceleration are signed along
        /// that same direction.
        /// </summary>
        private float mMoveAcceleration;
        private float mMoveVelocity;
        private float mMoveDistance;
        private float mTargetDistance;

        /// <summary>
        /// Row and column recorded just before a move begins.
        /// </summary>
        private int mOldRow;
        private int mOldColumn;

        public int popNumber;

        public int cellScore;

        private bool mDirty;
        /// <summary>
        /// True from StartMove until dirty clears. This lets a chain of CheckMove calls keep the
        /// running fall speed instead of restarting from the initial velocity.
        /// </summary>
        private bool mStartedMoving;

        /// <summary>
        /// Nonzero while the cell must stay put until the logic finishes the pop batch with this
        /// id.
        /// </summary>
        public int waitingPopId;

        private bool mIsPopping;
        public int popId;
        public bool lastPop;

        private int mLetterIndex = -1;
        private int mStarType = -1;
        
        public int undoRow = -1;

        /// <summary>
        /// Links to the nearest cells in each direction, indexed by Direction. The None slot is
        /// unused.
        /// </summary>
        private PSACellInfo[] mNeighbors = new PSACellInfo[(int)Direction.Max];

        public float checkTime;

        /// <summary>
        /// Unit step per Direction: Down is negative y and Up is positive y, so a higher row index
        /// sits lower on screen.
        /// </summary>
        private Vector3[] mDirectionOffset = new Vector3[] { Vector3.zero, new Vector3(0f, -1f, 0f), new Vector3(0f, 1f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f) };

        public bool debug;

        private int mNeighborCount;

        private float mMovingTime;
        public float popTime = 0.5f;

        private Direction mMovingDir;
        /// <summary>
        /// Set only on the frame an impact reverses the velocity, and cleared on the next
        /// UpdateMove.
        /// </summary>
        private bool mJustBounded;
        private bool mLanded;

        public PSAGrid gameGrid {
            get {
                return base.gameGrid as PSAGrid;
            }
        }

        public PSACell cell {
            get {
                return base.cell as PSACell;
            }
        }

        /// <summary>
        /// Non-Weather cells read as None while keeping mWeather. A Weather cell with no effect yet
        /// becomes Rain on first read, through the setter, so its view refreshes at that moment.
        /// </summary>
        public WeatherEffect weather {
            get {
                if (cellType != GameCellType.Weather)
                    return WeatherEffect.None;

                if(mWeather == WeatherEffect.None) {
                    weather = WeatherEffect.Rain;
                }
                
                return mWeather;
            }
            set {
                mWeather = value;

                if (cell) {
                    cell.UpdateWeather();
                } else {
                    UpdateCell();
                }
            }
        }

        /// <summary>
        /// Reads -1 for any type other than Letter, but the stored index survives type changes.
        /// </summary>
        public int letterIndex {
            get {
                return cellType == GameCellType.Letter ? mLetterIndex : -1;
            }
            set {
                mLetterIndex = value;

                if (cell) {
                    cell.UpdateCell();
                }
            }
        }

        /// <summary>
        /// Maps the stored index into PSALogic's letter list, giving char 0 when the index is
        /// outside it.
        /// </summary>
        public char letter {
            get {
                if (mLetterIndex >= 0 && mLetterIndex < PSALogic.instance.letters.Length)
                    return PSALogic.instance.letters[mLetterIndex];

                return (char)0;
            }
        }

        public override bool isVoid {
            get {
                return cellType == GameCellType.Void;
            }
        }

        /// <summary>
        /// A cell in Pop status already counts as empty, so cells above may start falling into it
        /// before its type turns Empty.
        /// </summary>
        public override bool isEmpty { 
            get {
                return cellType == GameCellType.Empty || cellStatus == GameCellStatus.Pop;
            }
        }

        public bool isStar {
            get {
                return PSACellInfo.IsStar(cellType);
            }
        }

        /// <summary>
        /// Equal values are ignored. Otherwise ChangeSubType receives the previous type so the
        /// hooks can move star counts from the old type to the new one.
        /// </summary>
        public override int subType {
            get {
                return mStarType;
            }
            set {
                if (value == mStarType)
                    return;

                int oldType = mStarType;
                mStarType = value;

                ChangeSubType(oldType);
            }
        }

        public int starType {
            get {
                return mStarType;
            }

            set {
                subType = value;
            }
        }

        public WeatherEffect affectedWeather {
            get {
                return mAffectedWeather;
            }
            set {
                if (mAffectedWeather == value)
                    return;

                mAffectedWeather = value;
                UpdateAffectedWeather();
            }
        }

        public bool processingIntro {
            get {
                return mProcessingIntro;
            }
        }

        public int oldRow {
            get {
                return mOldRow;
            }
        }

        public int oldColumn {
            get {
                return mOldColumn;
            }
        }

        /// <summary>
        /// gameGrid.dirtyCells changes by exactly one per flip, and the early return on an
        /// unchanged value keeps it balanced. A dirty cell has its collider off. Marking a cell
        /// dirty also marks the cell above, and that one marks the next, so the whole stack above
        /// rechecks its fall; this spread stops during a shuffle.
        /// </summary>
        public bool dirty {
            get {
                return mDirty;
            }

            set {
                if (mDirty == value)
                    return;

                mDirty = value;

                if (mDirty) {
                    cell.ToggleCollider(false);
                    gameGrid.dirtyCells++;

                    if (upCell != null && !gameGrid.shuffling) {
                        upCell.dirty = true;
                    }
                } else {
                    cell.ToggleCollider(true);
                    gameGrid.dirtyCells--;
                    mStartedMoving = false;
                }

                if (debug)
                    text = mDebugString;
            }
        }

        private string mDebugString {
            get {
                return (dirty ? "(D)" : string.Empty) + neighborCount;
            }
        }

        /// <summary>
        /// Any change marks the cell above dirty so it checks again whether it can fall.
        /// </summary>
        public bool isPopping {
            get {
                return mIsPopping;
            }
            set {
                if (mIsPopping == value)
                    return;

                mIsPopping = value;

                if(upCell != null) {
                    upCell.dirty = true;
                }

                if (cell) {
                    cell.UpdateCell();
                }

                // When popping ends, y snaps back to this slot's origin while the current x is
                // kept.
                if(!mIsPopping) {
                    Vector3 pos = gameGrid.GetOriginPosition(row, column);
                    pos.x = currentPosition.x;

                    currentPosition = pos;
                }
            }
        }

        /// <summary>
        /// The letter view follows the count only while the cell is Normal. A value set in another
        /// status is stored but stays hidden until the count changes again.
        /// </summary>
        public int neighborCount {
            get {
                return mNeighborCount;
            }
            set {
                if (mNeighborCount == value)
                    return;

                mNeighborCount = value;

                if (cellStatus != GameCellStatus.Normal)
                    return;

                if(cellType == GameCellType.Letter) {
                    if (cell && cell.letter) {
                        cell.letter.SetNeighborCount(mNeighborCount);
                    }
                }

                if (debug)
                    text = mDebugString;
            }
        }

        /// <summary>
        /// Links stay mutual: A.downCell = B also sets B.upCell = A. The recursion ends because
        /// each setter stores the new value before calling the reciprocal, which then sees an equal
        /// value and returns.
        /// </summary>
        public PSACellInfo downCell {
            get {
                return mNeighbors[(int)Direction.Down];
            }
            set {
                PSACellInfo old = mNeighbors[(int)Direction.Down];

                if (old == value)
                    return;

                mNeighbors[(int)Direction.Down] = value;

                // The neighbor that lost this link relinks itself to whatever is now nearest to
                // it.
                if (old != null) {
                    old.RefreshPosition();
                }

                if (value != null) {
                    value.upCell = this;
                }
            }
        }

        public PSACellInfo upCell {
            get {
                return mNeighbors[(int)Direction.Up];
            }
            set {
                PSACellInfo old = mNeighbors[(int)Direction.Up];

                if (old == value)
                    return;

                mNeighbors[(int)Direction.Up] = value;

                if (old != null) {
                    old.RefreshPosition();
                }

                if (value != null) {
                    value.downCell = this;
                }
            }
        }

        public PSACellInfo leftCell {
            get {
                return mNeighbors[(int)Direction.Left];
            }
            set {
                PSACellInfo old = mNeighbors[(int)Direction.Left];

                if (old == value)
                    return;

                mNeighbors[(int)Direction.Left] = value;

                if (old != null) {
                    old.RefreshPosition();
                }

                if (value != null) {
                    value.rightCell = this;
                }
            }
        }

        public PSACellInfo rightCell {
            get {
                return mNeighbors[(int)Direction.Right];
            }
            set {
                PSACellInfo old = mNeighbors[(int)Direction.Right];

                if (old == value)
                    return;

                mNeighbors[(int)Direction.Right] = value;

                if (old != null) {
                    old.RefreshPosition();
                }

                if(value != null) {
                    value.leftCell = this;
                }
            }
        }

        public float movingTime {
            get {
                return mMovingTime;
            }
        }

        public Direction movingDir {
            get {
                return mMovingDir;
            }
            set {
                if (mMovingDir == value)
                    return;

                mMovingDir = value;
            }
        }

        public string movingDirName {
            get {
                return movingDir.ToString();
            }
        }

        public override Vector3 currentPosition {
            get {
                return base.currentPosition;
            }

            set {
                base.currentPosition = value;
            }
        }

        public static bool IsStar(GameCellType cellType) {
            if (cellType == GameCellType.Star)
                return true;
            if (cellType == GameCellType.Weather)
                return true;
            if (cellType == GameCellType.Letter)
                return true;

            return false;
        }

        /* *
         * 
         * Intro animation of cell
         * Make the cell drop from top and fold out
         * according to intro setting
         * 
         * */

        public void PlayIntro() {
            PSALogic.instance.StartCoroutine(ProcessIntro());
        }

        /// <summary>
        /// Empty or non-Normal cells just snap to their slot. Any other cell starts tiny at a
        /// random height, waits a delay based on its row, then falls to its slot. While falling it
        /// grows to full size and drifts sideways from a random x. Update ignores the cell
        /// throughout because mProcessingIntro is set.
        /// </summary>
        IEnumerator ProcessIntro() {
            if (isEmpty || cellStatus != GameCellStatus.Normal) {
                currentPosition = gameGrid.GetOriginPosition(row, column);
                yield break;
            }

            mProcessingIntro = true;

            // Marking the cell dirty disables its collider and makes the cells above wait for this
            // one to settle.
            dirty = true;

            cell.boxCollider.enabled = false;

            if(cell.weather) {
                cell.weather.gameObject.SetActive(false);
            }

            if (cell.cellObjectInstance) {
                cell.cellObjectInstance.SetActive(false);
            }

            cellIntroSetting = PSALogic.instance.cellIntroSetting;

// get settings
            float accel = cellIntroSetting.gravity;
            float accelGrav = cellIntroSetting.accelGravity;
            float vel = cellIntroSetting.velocity;
// calculate origin position
            var originPosition = gameGrid.GetOriginPosition(row, column);
// calculate random impact target position
            var initPosition = originPosition + new Vector3(0f, -originPosition.y + Random.Range(cellIntroSetting.spawnRect.yMin, cellIntroSetting.spawnRect.yMax), 0f);

            // originPosition.y cancels here, so the cell starts at a random height within
            // spawnRect's y range, in its own column's x.
            currentPosition = initPosition;

            // This random x is used only as the sideways start of the drift and as the spawn point
            // of the effect; the cell itself starts at its column's x.
            initPosition.x = Random.Range(cellIntroSetting.spawnRect.xMin, cellIntroSetting.spawnRect.xMax);

// calculate distance of drop
            float distance = Vector3.Distance(originPosition, currentPosition);
// start falling down

            StartMove(vel, accel);

            // Cleared so that a later CheckMove starts a fresh fall instead of inheriting the
            // intro's velocity.
            mStartedMoving = false;
            movingDir = Direction.Down;
            mTargetDistance = distance;

// get origin scale and initial scale
            var originScale = cell.transform.localScale;
            var initScale = new Vector3(0.01f, 0.01f, 0.01f);
            cell.transform.localScale = initScale;

            // Lower rows start first. With 10 rows, row 9 waits 0.1 to 0.2 s and row 0 waits 1.0
            // to 1.1 s.
            float delay = (gameGrid.rows - row) + Random.Range(0f, 1f);

// wait until falling
            yield return new WaitForSeconds(delay * 0.1f);

            // An effect spawns with probability fxRatio. It is given an auto-destruct component if
            // it has none, and is placed at the random start point converted to world space.
            if(Random.Range(0f, 1f) < cellIntroSetting.fxRatio) {
                var tr = ObjectCacheManager.instance.Instantiate(cellIntroSetting.spawnFx, cellIntroSetting.fxParent, true).transform;

                var destructor = tr.GetComponent<AutoDestructShuriken>();

                if(!destructor) {
                    destructor = tr.gameObject.AddComponent<AutoDestructShuriken>();
                }

                tr.position = cell.transform.parent.TransformPoint(initPosition);
                tr.localScale = new Vector3(1f, 1f, 1f);

                Generic.SetUIMaterial(tr.gameObject, cell.cellSprite.panel, 0);
            }

            float lastAlpha = 1f;
            bool arrived = false;

// update while falling
            while (movingDir != Direction.None) {
                yield return null;

                // Each frame, gravity's growth multiplies it by (1 + dt) loopCount times. With
                // loopCount 3 and dt 0.02, it grows by about 6.1% per frame.
                for (int i = 0; i < cellIntroSetting.loopCount; i++) {
                    accelGrav += accelGrav * Time.deltaTime;
                }

                // The fall acceleration rises by the growing gravity but never exceeds
                // settings.moveAcceleration.
                mMoveAcceleration += accelGrav * Time.deltaTime;

                if (mMoveAcceleration > settings.moveAcceleration)
                    mMoveAcceleration = settings.moveAcceleration;

                UpdateMove();

                if (arrived)
                    continue;

                distance = Vector3.Distance(originPosition, currentPosition);

                // alpha is 1 at the start height and falls toward 0 at the slot, so it drives both
                // lerps below from the start values to the final ones.
                float alpha = distance / mTargetDistance;

                if(alpha < 1f && alpha >= lastAlpha) {
                    arrived = true;
                    alpha = 0f;
                }

                // At alpha 1 the scale is 0.01. It reaches the original scale at the slot, shaped
                // by scalePower.
                cell.cachedTransform.localScale = Vector3.Lerp(originScale, initScale, Mathf.Pow(alpha, cellIntroSetting.scalePower));

                var pos = currentPosition;

                // x moves from the random start x to the column's x, shaped by sidePower.
                pos.x = Mathf.Lerp(originPosition.x, initPosition.x, Mathf.Pow(alpha, cellIntroSetting.sidePower));

                currentPosition = pos;
            }

            if (cell.weather) {
                cell.weather.gameObject.SetActive(true);
            }

            if (cell.cellObjectInstance) {
                cell.cellObjectInstance.SetActive(true);
            }

            // The collider comes back only for Normal stars. The dirty flag clears afterwards so
            // the cells above resume their fall checks.
            if(cellStatus == GameCellStatus.Normal && isStar) {
                cell.boxCollider.enabled = true;
            }

            dirty = false;

            mProcessingIntro = false;
        }

        /// <summary>
        /// Entering Pop starts the timer that later empties the cell and notifies the view, and
        /// entering Bonus raises a bonus event.
        /// </summary>
        protected override void OnChangeStatus(GameCellStatus oldStatus) {
            base.OnChangeStatus(oldStatus);

            if (cellStatus == GameCellStatus.Pop) {
                if(cellStatus == GameCellStatus.Pop)
                    gameGrid.StartCoroutine(ProcessPop());

                if (cell) {
                    cell.OnPopItem();
                }
            } else if(cellStatus == GameCellStatus.Bonus && cell) {
                ManagerBase<EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Game_CellBonus, cell);
            }

            // starsLeft counts Normal stars per type. Entering Normal adds one, and leaving Normal
            // subtracts one. Stars with type -1 are never counted.
            if(gameGrid.starsLeft != null && isStar && starType >= 0) {
                if (cellStatus == GameCellStatus.Normal) {
                    gameGrid.starsLeft[starType]++;
                } else if (oldStatus == GameCellStatus.Normal) {
                    gameGrid.starsLeft[starType]--;
                }
            }

            // Only Normal, non-empty cells can be clicked.
            if (cell) {
                cell.boxCollider.enabled = cellStatus == GameCellStatus.Normal && !isEmpty;
            }
        }

        protected override void OnChangeSubStatus(int oldStatus) {
            base.OnChangeSubStatus(oldStatus);
        }

        /// <summary>
        /// A cell that becomes empty relinks its neighbors, respawns as a falling star in endless
        /// mode, and drops any received weather.
        /// </summary>
        protected override void OnChangeType(GameCellType oldType) {
            base.OnChangeType(oldType);

            if (isEmpty) {
                RefreshPosition();

                if (gameGrid.endlessMode) {
                    Respawn(Direction.Down);
                }

                // The field is written directly, so no view refresh runs for this reset.
                mAffectedWeather = WeatherEffect.None;
            }

            // When a Normal cell gains or loses star-ness, its type's count in starsLeft moves by
            // one.
            if (gameGrid.starsLeft != null && cellStatus == GameCellStatus.Normal && isStar != IsStar(oldType) && starType >= 0) {
                if (isStar) {
                    gameGrid.starsLeft[starType]++;
                } else {
                    gameGrid.starsLeft[starType]--;
                }
            }

            if (cell) {
                cell.boxCollider.enabled = cellStatus == GameCellStatus.Normal && !isEmpty;
            }
        }

        /// <summary>
        /// For a Normal star, one count moves from the old type to the new type, but only for type
        /// values above zero.
        /// </summary>
        protected override void OnChangeSubType(int oldType) {
            base.OnChangeSubType(oldType);

            if (gameGrid.starsLeft != null && isStar && cellStatus == GameCellStatus.Normal) {
                if (oldType > 0) {
                    gameGrid.starsLeft[oldType]--;
                }

                if (starType > 0) {
                    gameGrid.starsLeft[starType]++;
                }
            }

            // A letter with a positive star type turns off the glitter on its neighbors.
            if(cell && cellType == GameCellType.Letter && starType > 0) {
                cell.GlitterNeighbors(false);
            }
        }

        /// <summary>
        /// Each replacement updates draw depth. During undo that is all it does, because undo sets
        /// positions itself. Otherwise the cell relinks, and in endless mode an empty cell respawns
        /// from above.
        /// </summary>
        public override void OnReplaced(int row, int col) {
            if(cell.debug && row == 0) {
                Logger.Log(string.Empty);
            }

            base.OnReplaced(row, col);

            if(cell) {
                cell.UpdateDepth();
            }

            if (gameGrid.gameLogic.undoing)
                return;

            RefreshPosition();

            if (isEmpty && gameGrid.endlessMode) {
                Respawn(Direction.Down);
            }
        }

        public void MoveToPosition(Vector3 position, float delay, float acceleration, bool circular = false) {
            gameGrid.StartCoroutine(ProcessMove(position, delay, acceleration, circular));
        }

        /// <summary>
        /// The cell stays dirty from the call until one frame after arrival, including during the
        /// delay. Each frame it steps toward the target under constant acceleration along the
        /// current direction.
        /// </summary>
        IEnumerator ProcessMove(Vector3 position, float delay, float acceleration, bool circular) {
            dirty = true;

            yield return new WaitForSeconds(delay);

            float linearVelocity = 0f;

            // With negative acceleration, the cell starts fast and slows down. duration is the
            // time to cover the distance from rest under that acceleration, and 1.1 times the
            // matching speed gives a stopping distance 1.21 times the gap, so it arrives before
            // stopping. For example, with a distance of 100 and acceleration -800, duration is
            // 0.5, the start speed is 440, and it could travel 121.
            if (acceleration < 0f) {
                float duration = Mathf.Sqrt(2f * Vector2.Distance(position, currentPosition) / - acceleration);

                linearVelocity = - acceleration * duration * 1.1f;
            }

            while(true) {
                yield return null;

                var direction = (position - currentPosition).normalized;

                // Adding the cross product with the back vector adds a sideways component in the
                // xy plane, so the path curves. For a direction (1,0,0) it adds (0,1,0).
                if (circular) {
                    direction += Vector3.Cross(direction, Vector3.back);
                }

                var velocity = linearVelocity * direction;
                var accel = acceleration * direction;

                currentPosition += velocity * Time.deltaTime + 0.5f * accel * Time.deltaTime * Time.deltaTime;

                // A non-positive dot product means this step passed the target, so the position
                // snaps onto it exactly and the loop ends.
                if(Vector3.Dot(direction, (position - currentPosition)) <= 0f) {
                    currentPosition = position;
                    break;
                }

                linearVelocity += acceleration * Time.deltaTime;
            }

            yield return null;

            dirty = false;
        }

        /// <summary>
        /// After popTime, a cell still in Pop either loses one stack layer and returns to Normal,
        /// or becomes empty.
        /// </summary>
        private IEnumerator ProcessPop() {
            yield return new WaitForSeconds(popTime);

            if(cellStatus == GameCellStatus.Pop) {
                if (stackCount > 1) {
                    stackCount--;

                    cellStatus = GameCellStatus.Normal;
                } else {
                    // The type becomes Empty before the status leaves Pop, so isEmpty never reads
                    // false in between.
                    cellType = GameCellType.Empty;
                    cellStatus = GameCellStatus.Normal;
                }
            }
        }

        /// <summary>
        /// The order of exits matters. A cell with a base mover, in its intro, during undo, while
        /// popping or during a shuffle is left untouched. Only after those checks does an empty or
        /// immovable cell give up its dirty flag.
        /// </summary>
        public override void Update() {
            base.Update();

            if (mover)
                return;

            if (mProcessingIntro)
                return;
            
            if (gameGrid.gameLogic.undoing || isPopping || gameGrid.shuffling)
                return;

            if (isEmpty || !IsMovable()) {
                dirty = false;
                return;
            }

            // The cell holds still while the logic is popping the batch it waits for. Any other
            // state releases the wait.
            if (waitingPopId != 0 && gameGrid.gameLogic.isPopping && gameGrid.gameLogic.poppingId == waitingPopId)
                return;

            waitingPopId = 0;

            // A cell whose weather stamp was cleared by CompleteCheck drops the weather it
            // received.
            if(affectedTime == 0f && affectedWeather != WeatherEffect.None) {
                affectedWeather = WeatherEffect.None;
            }

            // A cell already in motion keeps integrating, and a resting dirty cell tries to fall
            // one step.
            if (movingDir != Direction.None) {
                UpdateMove();
                return;
            }

            if (dirty)
                CheckMove(Direction.Down);
        }

        public void RefreshPosition() {
            RefreshPosition(false);
        }

        /// <summary>
        /// The vertical links skip missing grid slots to reach the nearest existing cell in the
        /// column. The horizontal links look only at the adjacent column, so they can be null.
        /// </summary>
        public void RefreshPosition(bool setPosition) {
            if(setPosition) {
                currentPosition = gameGrid.GetOriginPosition(row, column);
            }

            downCell = GetDownCell();
            upCell = GetUpCell();
            leftCell = gameGrid.GetCellInfo(row, column - 1);
            rightCell = gameGrid.GetCellInfo(row, column + 1);
        }

        public bool IsMovable() {
            if (isVoid)
                return false;

            if (cellType == GameCellType.Blocked)
                return false;

            return true;
        }

        /// <summary>
        /// A move needs an existing neighbor that is empty and not flagged as popping.
        /// </summary>
        public bool CanMove(Direction dir) {
            if (mNeighbors[(int)dir] != null && mNeighbors[(int)dir].isEmpty && !mNeighbors[(int)dir].isPopping)
                return true;

            return false;
        }

        /// <summary>
        /// Forces a fall into newCell with a start speed varied by ±10%. The target distance is
        /// measured before the swap, while currentPosition still sits at the old slot.
        /// </summary>
        public void MoveTo(Direction dir, PSACellInfo newCell) {
            RefreshPosition();
            mOldRow = row;
            mOldColumn = column;

            StartMove(settings.initialVelocity * Random.Range(0.9f, 1.1f), settings.moveAcceleration);

            movingDir = dir;
            mTargetDistance = Mathf.Abs(currentPosition.y - gameGrid.GetOriginPosition(newCell.row, newCell.column).y);

            gameGrid.ReplaceItems(this, newCell, true, false, false, 0);
            
            RefreshPosition();
        }

        /// <summary>
        /// Called on a resting dirty cell. If the next cell is free, the cell falls into it and
        /// keeps any running speed. Otherwise it stops in place.
        /// </summary>
        public void CheckMove(Direction dir) {
            RefreshPosition();

            if (CanMove(dir)) {
                mOldRow = row;
                mOldColumn = column;

                if (!mStartedMoving) {
                    StartMove(settings.initialVelocity, settings.moveAcceleration);
                }

                MoveToDir(dir);
            } else {
                // IsBottom is checked first, so downCell is non-null when its fields are read.
                mMoveVelocity = 0;
                movingDir = Direction.None;

                // Settle only on the floor, on a cell that never moves, or on a star that is itself
                // at rest; otherwise stay dirty and try again next frame.
                if (IsBottom() || (downCell.isStar && (downCell.cellStatus != GameCellStatus.Pop && !downCell.dirty))) {
                    dirty = false;
                }
            }
        }

        /// <summary>
        /// Resets the run. Clearing mLanded allows one landing sound per run.
        /// </summary>
        private void StartMove(float velocity, float acceleration) {
            mMovingTime = 0f;

            mMoveVelocity = velocity;
            mMoveAcceleration = acceleration;
            mMoveDistance = 0f;

            mLanded = false;
            mStartedMoving = true;

            // In debug mode the cell falls at a fifth of the acceleration, which makes falls easy
            // to watch.
            if (debug)
                mMoveAcceleration /= 5f;
        }

        /// <summary>
        /// Integrates one frame. While the accumulated distance is short of the target, the cell
        /// just moves. On reaching the target, it either continues into the next free slot carrying
        /// the leftover distance, stops if slow, or bounces.
        /// </summary>
        private void UpdateMove() {
            mMovingTime += Time.deltaTime;

            bool bounded = false;

            float distance = mMoveVelocity * Time.deltaTime + 0.5f * mMoveAcceleration * Time.deltaTime * Time.deltaTime;

            mMoveVelocity += mMoveAcceleration * Time.deltaTime;

            // This catches a bounce whose reversed speed was undone within a single frame; such a
            // bounce ends the move instead of bouncing again.
            if (mJustBounded && mMoveVelocity > 0f) {
                bounded = true;
            }

            mJustBounded = false;

            mMoveDistance += distance;

            if(!bounded && mMoveDistance < mTargetDistance) {
                currentPosition += mDirectionOffset[(int)movingDir] * distance;
            } else {
                RefreshPosition();

                // The surplus past the target carries into the next slot, so a chain of free cells
                // is crossed without a pause.
                if(CanMove(movingDir)) {
                    mMoveDistance = mMoveDistance - mTargetDistance;

                    currentPosition += mDirectionOffset[(int)movingDir] * distance;

                    MoveToDir(movingDir);
                } else {
                    // The cell stops at 100 or less. A faster impact reverses the velocity, which
                    // is scaled by bounceFactor. The distance is reset to the target so the
                    // rebound moves the cell back above the slot, and later landings bounce again
                    // with less speed each time.
                    if (bounded || mMoveVelocity <= 100f) {
                        mMoveDistance = 0f;
                        mMoveVelocity = 0f;
                        movingDir = Direction.None;
                    } else {
                        mMoveDistance = mTargetDistance;
                        mMoveVelocity = -mMoveVelocity * settings.bounceFactor;
                        mJustBounded = true;
                    }

                    // The cell snaps to the slot height. x is kept except during the intro, where
                    // it snaps to the column too.
                    var pos = gameGrid.GetOriginPosition(row, column);

                    if(!processingIntro)
                        pos.x = currentPosition.x;

                    currentPosition = pos;
                }
            }
            
            if (bounded || mJustBounded) {
                // The first bounce of a run plays the landing sound, with volume based on the
                // rebound speed: (|v| - 200) / 400, clamped to 0.1 to 1. A 1000 impact rebounds at
                // -400, giving 0.5. A stop without a bounce plays nothing.
                if (!mLanded && cell && cell.audioLanding) {
                    var volumeScale = Mathf.Clamp((Mathf.Abs(mMoveVelocity) - 200f) / 400f, 0.1f, 1.0f);

                    SoundManager.instance.PlaySound(cell.audioLanding, SoundType.FX, volumeScale, 1f);

                    mLanded = true;
                }
            }
        }

        /// <summary>
        /// The target distance is measured to the height of downCell's origin, and the cell is then
        /// handed to ReplaceItems with the neighbor in dir.
        /// </summary>
        public void MoveToDir(Direction dir) {
            movingDir = dir;

            var cellInfo = GetDropCell(dir, false);

            if (cellInfo == null)
                return;

            mTargetDistance = Mathf.Abs(currentPosition.y - gameGrid.GetOriginPosition(downCell.row, downCell.column).y);

            gameGrid.ReplaceItems(this, mNeighbors[(int)dir], true, false, true, 0);
            RefreshPosition();
        }

        public void Respawn(Direction dir) {
            // Respawn starts two rows above the top with the normal fall settings. Here Update
            // does the falling, and starType -1 keeps the new star out of starsLeft.
            currentPosition = gameGrid.GetOriginPosition(-2, column);
            cellType = GameCellType.Star;
            starType = -1;

            StartMove(settings.initialVelocity, settings.moveAcceleration);

            movingDir = dir;
            mTargetDistance = Mathf.Abs(currentPosition.y - gameGrid.GetOriginPosition(row, column).y);

            RefreshPosition();
        }

        /// <summary>
        /// No cell below, or a void or blocked cell below, counts as the floor.
        /// </summary>
        public bool IsBottom() {
            if (downCell == null || !downCell.IsMovable())
                return true;

            return false;
        }

        /// <summary>
        /// Walks in dir. An empty cell, or with includePopping a popping one, returns itself when
        /// the next cell is missing or filled. Otherwise the walk continues, and null means the end
        /// of the column was reached without such a cell.
        /// </summary>
        public PSACellInfo GetDropCell(Direction dir, bool includePopping) {
            var neighbor = mNeighbors[(int)dir];

            if(isEmpty || (includePopping && isPopping)) {
                if (neighbor == null)
                    return this;

                if (!neighbor.isEmpty) {
                    if (!includePopping || !neighbor.isPopping)
                        return this;
                }
            }

            if (neighbor == null)
                return null;

            return neighbor.GetDropCell(dir, includePopping);
        }

        /// <summary>
        /// Returns the first existing cell below, skipping null slots, or null at the bottom.
        /// </summary>
        public PSACellInfo GetDownCell() {
            PSACellInfo cellInfo = null;

            for (int i = row + 1; i < gameGrid.rows; i++) {
                cellInfo = gameGrid.GetCellInfo(i, column);

                if (cellInfo == null)
                    continue;

                break;
            }

            return cellInfo;
        }

        public PSACellInfo GetUpCell() {
            PSACellInfo cellInfo = null;

            for (int i = row - 1; i >= 0; --i) {
                cellInfo = gameGrid.GetCellInfo(i, column);

                if (cellInfo == null)
                    continue;

                break;
            }

            return cellInfo;
        }

        /// <summary>
        /// The star type read before the cell becomes a Letter is restored afterwards, unless the
        /// logic lets letters change star type, in which case it becomes 0. The game-end check is
        /// flagged, and any selection containing this cell is cleared.
        /// </summary>
        public void SetLetter(int index) {
            var starType = this.starType;

            letterIndex = index;

            cellType = GameCellType.Letter;

            if (PSALogic.instance.canChangeStarLetter) {
                this.starType = 0;
            } else {
                this.starType = starType;
            }
            
            affectedWeather = WeatherEffect.None;

            PSALogic.instance.checkGameEnd = true;

            if (isSelected)
                PSALogic.instance.ClearSelection();
        }

        /// <summary>
        /// Euclidean distance in grid cells, so (0,0) to (3,4) is 5.
        /// </summary>
        public float Distance(PSACellInfo cellInfo) {
            return Mathf.Sqrt((cellInfo.row - row) * (cellInfo.row - row) + (cellInfo.column - column) * (cellInfo.column - column));
        }

        /// <summary>
        /// A Normal weather cell spreads its weather to the given set. Another cell whose stamp
        /// differs from this check's time loses it, and Update then clears its received weather.
        /// </summary>
        public void CompleteCheck(HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> neighbors, float currentTime) {
            if(cellStatus == GameCellStatus.Normal && weather != WeatherEffect.None) {
                PSALogic.instance.StartCoroutine(ProcessAffectWeather(neighbors, currentTime));
            } else if(affectedTime != currentTime) {
                affectedTime = 0f;
            }
        }

        /// <summary>
        /// Every element of the set must be a PSACellInfo, because the foreach casts each one. All
        /// of them are stamped at once, then given the weather nearest first.
        /// </summary>
        IEnumerator ProcessAffectWeather(HashSet<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> neighbors, float currentTime) {
            List<PSACellInfo> cellList = new List<PSACellInfo>();
           
            foreach(PSACellInfo neighbor in neighbors) {
                neighbor.affectedTime = currentTime;
                cellList.Add(neighbor);
            }

            cellList.Sort(CompareDistance);

            float lastDistance = 0f;

            foreach (PSACellInfo neighbor in cellList) {
                var distance = Distance(neighbor);

                if (distance == 0f)
                    continue;

                // Waits only for the extra distance since the previous cell, so the wave spreads
                // outward at a steady rate. With distances 1, 1, 1.41, 2 and an affect time of
                // 0.1, the waits are 0.1, 0, about 0.041 and about 0.059 s. Cells at distance 0
                // are skipped.
                yield return new WaitForSeconds((distance - lastDistance) * PSALogic.instance.weatherAffectTime);

                neighbor.affectedWeather = weather;

                lastDistance = distance;
            }
        }

        /// <summary>
        /// Orders cells by ascending distance from this cell.
        /// </summary>
        private int CompareDistance(PSACellInfo n1, PSACellInfo n2) {
            var ret = Distance(n1) - Distance(n2);

            if (ret == 0f)
                return 0;
            if (ret > 0f)
                return 1;

            return - 1;
        }

        private void UpdateAffectedWeather() {
            if (cell) {
                cell.UpdateCell();
            }
        }
    }

}
