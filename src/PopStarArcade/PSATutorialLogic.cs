/*
 * Runs the first-level tutorial for stage 1. On game Init it swaps in a fixed cell layout. A
 * coroutine then steps through text prompts and highlighted cells, waiting at each step for a
 * touch or press flag to clear. Once an active letter is found, its parent's name is parsed into
 * remapped grid coordinates, and a neighbouring cell with a matching sprite suffix is highlighted.
 * LateUpdate works alongside the coroutine through shared fields: waitStatus times a two-second
 * delay, flag keeps selection objects under the prompt panel, and status sets where the tip text
 * sits.
 */
namespace PopStarArcade
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using NorneFen;
	using NorneFen.GGame;

	public class PSATutorialLogic : TutorialLogic
	{
		private int index_num;
		/// <summary>
		/// Starts at 0, becomes 1 on the first letter lookup and 2 after LateUpdate has counted two
		/// seconds; the highlight sequence only runs at 2.
		/// </summary>
		private int waitStatus;
		/// <summary>
		/// Once true, LateUpdate calls SelectionObjectView every frame.
		/// </summary>
		private bool flag;
		private bool tg_bool;
		int x;
		int y;
		int[] points;

		GameObject LetterObject;
		
		/// <summary>
		/// 0 leaves the tip text alone; 1 or 2 makes LateUpdate pin it to textPoints[0] or
		/// textPoints[1].
		/// </summary>
		int status;
		float statusTime;

		[Multiline]
		private string tutorialCellInfo = @"0:-1/5:2 | 0:-1/5:4 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:3 | 0:-1/5:2 | 0:-1/5:3 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:3 | 0:-1/5:3 | 0:-1/5:2 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:5 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/6:0/2 | 0:-1/5:5 | 0:-1/5:3 | 0:-1/5:3 | 0:-1/5:3 | 0:-1/5:2 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:5 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:3 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:3 | 0:-1/5:1 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:4 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:1 | 0:-1/5:5 | 0:-1/5:3 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:4 | 0:-1/5:2 | 0:-1/5:1 | 0:-1/5:3 | 0:-1/5:5 |";

		/// <summary>
		/// Name prefix before '(' of the selected letter's parent, used by isIdentical to build
		/// neighbour names.
		/// </summary>
		private string parentName = string.Empty;

		private Vector3[] textPoints = new Vector3[] {
			new Vector3(-14.5f, -80f, 0f),
			new Vector3(101f, 81.5f, 0f)
		};

		/// <summary>
		/// Neighbour cells collected by isIdentical and scanned for a sprite match.
		/// </summary>
		private List<GameObject> gamecells = new List<GameObject>();

		protected override void Start()
		{
			base.Start ();
		}
		     
		protected override void OnChangeGameStatus(GameLogicStatus prevStatus, GameLogicStatus nextStatus)
		{
			// Returning here also skips the base handling, so other stages and skipped levels get
			// no tutorial status processing from this class.
			if (StageLogic.instance.stage != 1)
				return;

			if (IsLevelTutorialSkip(gameLogic.level))
				return;

			if (nextStatus == GameLogicStatus.Init)
			{
				// 여기셔 튜터리얼 블럭 맞춰줌
				PSALogic.instance.cellInfoValues = tutorialCellInfo;
			}

			// The layout is assigned before the base class handles Init, so it is set by the time
			// the status change is passed on.
			base.OnChangeGameStatus(prevStatus, nextStatus);
		}
			
		/// <summary>
		/// Each step shows a text and highlights, then yields one frame at a time until the wait
		/// flag is cleared outside this coroutine; HideAll between steps clears the previous step's
		/// highlights.
		/// </summary>
		IEnumerator ProcessTutorial_Level_1()
		{
			Logger.Log("index_num : " + index_num);

			mWaitForAllInputs = false;

			ShowText("Tutorial_1_1");

			#region 1
			waitForTouch = true;
			while (waitForTouch) {
				yield return null;
			}
			#endregion

			ShowText("Tutorial_1_2");

			#region 2
			waitForTouch = true;
			while (waitForTouch) {
				yield return null;
			}
			#endregion

			ShowTouchCell(4, 4, false);
			ShowTouchCell(4, 5, true);
		
			ShowText("Tutorial_1_3");
		
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != 0) {
				yield return null;
			}
		
			HideAll();
			ShowTouchCell(4, 4, false);
			ShowTouchCell(4, 5, true);
			ShowText("Tutorial_1_4");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None) {
				yield return null;
			}
			HideAll();
			ShowTouchCell(3, 6, false);
			ShowText("Tutorial_1_6");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != 0) {
				yield return null;
			}
			HideAll();

			ShowTouchCell(3, 6, false);
			ShowText("Tutorial_1_7");
			
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None) {
				yield return null;
			}
		
			HideAll();

			ShowTouchCell(3, 7, false);
			ShowTouchCell(2, 7, true);
			ShowTouchCell(1, 7, true);
			
			ShowText("Tutorial_1_8");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != 0) {
				yield return null;
			}
		
			HideAll();
			
			ShowTouchCell(3, 7, false);
			ShowTouchCell(2, 7, true);
			ShowTouchCell(1, 7, true);
			ShowText("Tutorial_1_9");
			
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None) {
				yield return null;
			}
			
			HideAll();
			
			ShowTouchCell(5, 5, false);
			
			ShowText("Tutorial_1_10");
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None) {
				yield return null;
			}
			
			HideAll();

			ShowTouchCell(5, 5, false);
			ShowTouchCell(3, 5, true);
			ShowTouchCell(4, 5, true);
			ShowTouchCell(3, 4, true);
			ShowTouchCell(4, 4, true);
			ShowTouchCell(5, 6, true);
			ShowTouchCell(5, 7, true);
			ShowTouchCell(6, 5, true);
			ShowTouchCell(6, 6, true);
			ShowTouchCell(6, 7, true);
			ShowTouchCell(7, 5, true);
			ShowTouchCell(7, 6, true);
			ShowTouchCell(7, 7, true);
			ShowTouchCell(8, 6, true);
		
			// From here on LateUpdate keeps moving active selection objects into the prompt panel.
			flag = true;
			ShowText("Tutorial_1_10");
			
			mWaitingInput = TutorialInputType.Press;
			while (mWaitingInput != TutorialInputType.None) {
				yield return null;
			}

			// The first lookup sets waitStatus to 1, which starts the two-second timer in
			// LateUpdate.
			if (points == null)
			{
				points = getTouchPoint();
				waitStatus = 1;
			}
			// While no letter is active and the timer has not finished, the player sees
			// Tutorial_1_11 and each touch triggers another lookup.
			while (points == null && waitStatus != 2) {
				Logger.Log("waitStatus  is "+waitStatus);
				HideAll();
				ShowText("Tutorial_1_11");
				waitForTouch = true;

				while(waitForTouch)
				{
					yield return null;
				}
				points = getTouchPoint();
			}

			if (points == null)
			{
				points = getTouchPoint();
			}

			// The highlight steps run only when a letter position was found, tg_bool is still
			// false and LateUpdate has already advanced waitStatus to 2.
			if (points != null && points.Length > 0 && !tg_bool && waitStatus == 2) {
				HideAll();
				// Example: a letter at (3,7) gives status 1, so the tip text goes to
				// textPoints[0]; (5,5) gives status 2.
				if (points[0] < 4 && points[1] > 6) {
					status = 1;
				}
				else {
					status = 2;
				}
				
				ShowTouchCell(points[0], points[1], false);
				
				ShowText("Tutorial_1_12");
				mWaitingInput = TutorialInputType.Press;
				while (mWaitingInput != TutorialInputType.None) {
					yield return null;
				}
				
				// Repeats the Tutorial_1_12 step until isIdentical finds a neighbour whose cell
				// sprite suffix matches the letter's.
				int[] fs_points = isIdentical(points[0], points[1]);
				while (fs_points == null) {
					HideAll();
					ShowTouchCell(points[0], points[1], false);
					ShowText("Tutorial_1_12");
					
					mWaitingInput = TutorialInputType.Press;
					while (mWaitingInput != TutorialInputType.None) {
						yield return null;
					}
					
					fs_points = isIdentical(points[0], points[1]);
				}

				// x and y are taken only while both are still 0, so a pair already stored is kept.
				if (fs_points != null && x == 0 && y == 0) {	
					x = fs_points[0];
					y = fs_points[1];
				}
				
				HideAll();
				ShowTouchCell(x, y, false);
				ShowText("Tutorial_1_14");
				
				mWaitingInput = TutorialInputType.Press;
				while (mWaitingInput != TutorialInputType.None) {
					yield return null;
				}
				
				HideAll();
				ShowTouchCell(x, y, false);
				ShowText("Tutorial_1_14");

				SelectionObjectView();

				mWaitingInput = TutorialInputType.Press;
				while (mWaitingInput != TutorialInputType.None) {
					yield return null;
				}
				tg_bool = true;
				
			} 
			// Moves the cells and the mission object back under Cells before the closing texts.
			SelectionObjectView_01();
			HideAll();
			
			ShowText("Tutorial_1_15");
			// status 1 makes missionTipView enable the tip icon and has LateUpdate place the tip
			// text at textPoints[0].
			status = 1;

			missionTipView();
			#region 2
			waitForTouch = true;
			while (waitForTouch) {
				yield return null;
			}
			#endregion

			SelectionObjectView_01();
			HideAll();

			ShowText("Tutorial_1_16");
			tipIconHidden();
			#region 2
			waitForTouch = true;
			while (waitForTouch) {
				yield return null;
			}
			#endregion
		}

		void tipIconHidden()
		{
			GameObject go = GameObject.FindGameObjectWithTag("TipIcon");
			if (go != null)
			{
				go.GetComponent<UISprite>().enabled = false;
			}
		}

		/// <summary>
		/// Reparents Mission under the Prompt object's child UIPanel, then switches it off and on
		/// so its OnDisable and OnEnable run again under the new parent.
		/// </summary>
		void missionTipView()
		{
			if (status == 1)
			{
				GameObject go = GameObject.FindGameObjectWithTag("TipIcon");
				if (go != null)
				{
					go.GetComponent<UISprite>().enabled = true;
				}
			}

			GameObject mission = GameObject.FindGameObjectWithTag("Mission");
			if (mission != null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("Prompt");
				if (go != null)
				{
					UIPanel panel = go.GetComponentInChildren<UIPanel>();
					mission.transform.parent = panel.transform;
					mission.SetActive(false);
					mission.SetActive(true);
				}
			}
		}
		
		/// <summary>
		/// Example: an active letter whose parent is named "Name(1,6)" sets parentName to "Name"
		/// and LetterObject to that parent, and returns updatePosition(1,6) = {6,6}.
		/// </summary>
		int[] getTouchPoint()
		{
			int[] points = null;
			
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Letter");
			foreach (GameObject m in gos)
			{
				if (m.activeSelf) {
					points = new int[2];

					string n = m.transform.parent.name;
					LetterObject = m.transform.parent.gameObject;

					// The parent name must contain '(' and ')'; otherwise IndexOf returns -1 and
					// Substring throws ArgumentOutOfRangeException.
					parentName = n.Substring(0, n.IndexOf('('));

					n = n.Substring(n.IndexOf('(') + 1);

					n = n.Substring(0, n.IndexOf(')'));


					string[] arr = n.Split(',');

					points[0] = int.Parse(arr[0]);
					points[1] = int.Parse(arr[1]);
					// The remapped pair replaces the values parsed just above.
					points = updatePosition(int.Parse(arr[0]), int.Parse(arr[1]));

					return points;
				}
			}
			return null;
		}

		void LateUpdate()
		{
			if (waitStatus == 1)
			{
				// At about 60 frames per second this takes roughly 120 frames before waitStatus
				// becomes 2.
				statusTime += Time.deltaTime;
				if (statusTime >= 2f)
				{
					waitStatus = 2;
					statusTime = 0f;
				}
			}

			if (flag)
			{
				SelectionObjectView();
			}

			if (status != 0)
			{
				GameObject go = GameObject.FindGameObjectWithTag("TipText");
				if (go != null)
				{
					if (status == 1)
					{
						if (go.transform.localPosition != textPoints[0])
						{
							go.transform.localPosition = textPoints[0];
						}
					}
					else if (status == 2)
					{
						if (go.transform.localPosition != textPoints[1])
						{
							go.transform.localPosition = textPoints[1];
						}
					}
				}
			}
		}

		int[] isIdentical(int x, int y)
		{
			// Coordinates outside 0..9 return null, so the caller's retry loop keeps going.
			if (x < 0 || x >= 10 || y < 0 || y >= 10)
			{
				return null;
			}

			int[] points;

			// Example: parentName "Name" with x=4, y=5 looks up Name(3,5), Name(5,5), Name(4,4)
			// and Name(4,6); names not found give null and are skipped below.
			string name = parentName + "(" + (x - 1).ToString() + "," + y.ToString() + ")";
			gamecells.Add(GameObject.Find(name));

			name = parentName + "(" + (x + 1).ToString() + "," + y.ToString() + ")";
			gamecells.Add(GameObject.Find(name));

			name = parentName + "(" + x.ToString() + "," + (y - 1).ToString() + ")";
			gamecells.Add(GameObject.Find(name));

			name = parentName + "(" + x.ToString() + "," + (y + 1).ToString() + ")";
			gamecells.Add(GameObject.Find(name));

			foreach (GameObject m in gamecells)
			{
				if (m != null)
				{
					// LetterObject is set by getTouchPoint, so that method must have found a
					// letter before this runs.
					UISprite[] sps1 = LetterObject.GetComponentsInChildren<UISprite>();
					UISprite[] sps2 = m.GetComponentsInChildren<UISprite>();

					foreach (UISprite s in sps2)
					{
						if (s.name == "Sprite (Cell)")
						{
							points = new int[2];
							// Only the text after the last '_' is compared, ignoring case:
							// "a_b_Blue" matches "x_blue".
							string[] ss1 = s.spriteName.Split('_');
							string sss1 = ss1[ss1.Length - 1];
							
							foreach (UISprite ls in sps1)
							{
								string[] ss2 = ls.spriteName.Split('_');
								string sss2 = ss2[ss2.Length - 1];
								
								if (sss1.ToLower() == sss2.ToLower())
								{
									string mm = m.name;
									mm = mm.Substring(mm.IndexOf('(') + 1);
									mm = mm.Substring(0, mm.IndexOf(')'));
									
									string[] arr = mm.Split(',');
									
									points[0] = int.Parse(arr[0]);
									points[1] = int.Parse(arr[1]);

									return points;
								}
							}
						}
						
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Moves the parent of each active Selection object under the Prompt panel. The parent
		/// check means the per-frame calls from LateUpdate reparent, and switch off and on, only
		/// once.
		/// </summary>
		void SelectionObjectView()
		{
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Selection");
			foreach (GameObject m in gos)
			{
				if (m.activeSelf) {
					GameObject go = GameObject.FindGameObjectWithTag("Prompt");
					if (go != null)
					{
				        UIPanel panel = go.GetComponentInChildren<UIPanel>();
				        if (m.transform.parent.parent != panel.transform)
				        {
							m.transform.parent.parent = panel.transform;
							m.transform.parent.gameObject.SetActive(false);
							m.transform.parent.gameObject.SetActive(true);
				        }
					}
				}
			}
		}
		
		/// <summary>
		/// Returns every gamecell-tagged object and the Mission object to the Cells object.
		/// </summary>
		void SelectionObjectView_01()
		{
			GameObject[] gos = GameObject.FindGameObjectsWithTag("gamecell");
			GameObject cell = GameObject.Find("Cells");
			if (gos != null && gos.Length > 0) {
				foreach (GameObject m in gos) {
					m.transform.parent = cell.transform;
				}
			}
			
			GameObject mission = GameObject.FindGameObjectWithTag("Mission");
			mission.transform.parent = cell.transform;
		}
		
		/// <summary>
		/// Ten specific pairs are remapped and all others pass through unchanged: (1,6) becomes
		/// (6,6), while (2,5) stays (2,5). No remapped result matches a later condition, so each
		/// input changes at most once.
		/// </summary>
		int[] updatePosition(int a, int b)
		{
			if (a == 0 && b == 4) {
				a = 3;
				b = 4;
			}
			
			if (a == 0 && b == 5) {
				a = 6;
				b = 5;
			}
			
			if (a == 0 && b == 6) {
				a = 5;
				b = 6;
			}
			
			if (a == 0 && b == 7) {
				a = 5;
				b = 7;
			}
			
			if (a == 1 && b == 4) {
				a = 4;
				b = 4;
			}
			
			if (a == 1 && b == 5) {
				a = 7;
				b = 5;
			}
			
			if (a == 1 && b == 6) {
				a = 6;
				b = 6;
			}
			
			if (a == 2 && b == 6) {
				a = 7;
				b = 6;
			}
			
			if (a == 3 && b == 6) {
				a = 8;
				b = 6;
			}

			if (a == 4 && b == 7) {
				a = 6;
				b = 7;
			}
			return new int[]{ a, b };
		}
	}
}
