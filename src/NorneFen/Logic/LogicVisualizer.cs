/*
 * Draws a full-screen, indented text tree of a LogicBase hierarchy with Unity's immediate-mode
 * GUI, starting from rootLogic. OnGUI resets the layout cursor each frame, and OnGUILogic walks
 * the tree recursively, placing rows with AddDepth, AddLine and AddButton. mLabelRect and mDepth
 * are the shared cursor state, so these helpers only work after OnGUI has set them up. Status
 * changes reported through LogicBase.onChangeAllStatus are stored per logic and status name, and
 * SetStatusColor turns their timestamps into a colour fade. Row height and font size are fitted to
 * the number of lines drawn in the previous frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace NorneFen.Logic
{
	public class LogicVisualizer : MonoBehaviour
	{
		public LogicBase rootLogic;
		public GUISkin guiSkin;
		public Color activeContentColor = Color.red;
		public Color normalContentColor = Color.white;
		public Color inactiveContentColor = Color.gray;
		public float depthIndentation = 50f;
		public float eventFadeTime = 1f;

		private float mLabelHeight = 20f;
		private int mLineCount = 0;
		private Rect mLabelRect;
		private int mOrgFontSize;
		private int mDepth;

		/// <summary>
		/// Logics whose entered and left call stacks are expanded; the "Trace Info" button toggles
		/// membership.
		/// </summary>
		private HashSet<LogicBase> tracingLogics = new HashSet<LogicBase>();
		/// <summary>
		/// Holds, per logic, the last recorded change for each status name; OnChangeStatus fills it
		/// and SetStatusColor reads it.
		/// </summary>
		private Dictionary<LogicBase, Dictionary<string, Status>> chaingingStatus = new Dictionary<LogicBase, Dictionary<string, Status>>();

		/// <summary>
		/// entered is true when the status was switched to and false when it was left; eventTime is
		/// the Time.time of that change.
		/// </summary>
		private struct Status
		{
			public bool entered;
			public bool active;
			public float eventTime;

			public Status( bool a, bool e, float t )
			{
				active = a;
				entered = e;
				eventTime = t;
			}
		}

		private void Awake()
		{
			// Starts disabled, so nothing is drawn or traced until something enables the
			// component; Unity then runs Start, which turns on LogicBase.debugTrace and
			// subscribes.
			enabled = false;
		}

		private void Start()
		{
			if ( enabled )
			{
				LogicBase.debugTrace = true;
				LogicBase.onChangeAllStatus.Add( OnChangeStatus );
			}
			else
			{
				LogicBase.debugTrace = false;
				LogicBase.onChangeAllStatus.Remove( OnChangeStatus );
			}
		}

        private void OnDestroy()
        {
			// Unsubscribes so the static event list no longer points at this destroyed component.
			LogicBase.onChangeAllStatus.Remove( OnChangeStatus );
        }

		/// <summary>
		/// Records the previous status as left and the next as entered, both stamped with the
		/// current time. When prevStatus equals nextStatus, the second write wins and the entry
		/// reads as entered.
		/// </summary>
		private void OnChangeStatus( LogicBase logic, string prevStatus, string nextStatus )
		{
			if ( !chaingingStatus.ContainsKey( logic ) )
			{
				chaingingStatus.Add( logic, new Dictionary<string, Status>() );
			}
			var status = chaingingStatus[logic];
			if ( !status.ContainsKey( prevStatus ) )
			{
				status.Add( prevStatus, new Status( logic.isActive, false, Time.time ) );
			}
			else
			{
				status[prevStatus] = new Status( logic.isActive, false, Time.time );
			}

			if ( !status.ContainsKey( nextStatus ) )
			{
				status.Add( nextStatus, new Status( logic.isActive, true, Time.time ) );
			}
			else
			{
				status[nextStatus] = new Status( logic.isActive, true, Time.time );
			}
		}

		void SetStatusColor( LogicBase logic, string statusName )
		{
			if ( chaingingStatus.ContainsKey( logic ) && chaingingStatus[logic].ContainsKey( statusName ) )
			{
				var status = chaingingStatus[logic][statusName];
				// Fraction of eventFadeTime elapsed since the change, clamped to 1. For example,
				// with eventFadeTime 1 and a change 0.25 s ago, ratio is 0.25.
				var ratio = Mathf.Min( Time.time - status.eventTime, eventFadeTime ) / eventFadeTime;
				// An entered status shifts from its base colour toward yellow and stays yellow
				// once ratio reaches 1. A left status starts yellow and fades back to its base
				// colour.
				if ( status.entered )
				{
					GUI.contentColor = Color.Lerp( status.active ? normalContentColor : inactiveContentColor, Color.yellow, ratio );
				}
				else
				{
					GUI.contentColor = Color.Lerp( Color.yellow, status.active ? normalContentColor : inactiveContentColor, ratio );
				}
			}
			else
			{
				// Statuses with no recorded change just use the logic's active state.
				GUI.contentColor = logic.isActive ? normalContentColor : inactiveContentColor;
			}
		}

		void AddDepth( int depth )
		{
			mDepth += depth;
		}

		void AddLine( string text )
		{
			// Moves the cursor to the next row, indented by depthIndentation per depth level.
			mLabelRect.x = depthIndentation * mDepth;
			mLabelRect.width = Screen.width - mLabelRect.x;
			mLabelRect.y += mLabelHeight;
			mLineCount++;
			GUI.Label( mLabelRect, text );
			// Advances x past the drawn text plus one pixel, so an AddButton call with nextLine
			// false lands to the right on the same row.
			mLabelRect.x += (int)GUI.skin.label.CalcSize( new GUIContent( text ) ).x + 1;
			mLabelRect.width = Screen.width - mLabelRect.x;
		}

		/// <summary>
		/// Without nextLine, draws at the current cursor after the last label, with a width of
		/// horizontalRation times the remaining row width. Returns true on the frame the button is
		/// clicked.
		/// </summary>
		bool AddButton( string caption, float horizontalRation, bool nextLine )
		{
			if ( nextLine )
			{
				mLabelRect.x = depthIndentation * mDepth;
				mLabelRect.width = Screen.width - mLabelRect.x;
				mLabelRect.y += mLabelHeight;
				mLineCount++;
			}
			return GUI.Button( new Rect( mLabelRect.x, mLabelRect.y, mLabelRect.width * horizontalRation, mLabelRect.height ), caption );
		}

		/// <summary>
		/// Draws one logic and, for a StatusLogic, each status with its sub-logics by recursing.
		/// Depth is raised on entry and lowered on exit, so children indent one level deeper and
		/// the caller's depth is restored.
		/// </summary>
		public void OnGUILogic( LogicBase logic )
		{
			GUI.skin.label.normal.background = null;
			if ( logic.isActive )
			{
				GUI.contentColor = activeContentColor;
			}
			else
			{
				GUI.contentColor = inactiveContentColor;
			}
			AddDepth( 1 );
			if ( logic.isProcessing )
			{
				// "[P]" marks a logic whose isProcessing is true.
				AddLine( logic.GetType().ToString() + "[P]" );
			}
			else
			{
				AddLine( logic.GetType().ToString() );
			}
			if ( logic.enteredFrom != null || logic.leavedFrom != null )
			{
				// Tracing statements
				if ( tracingLogics.Contains( logic ) )
				{
					// Clicking while the trace is expanded collapses it on the next frame.
					if ( AddButton( "Trace Info", .5f, false ) )
					{
						tracingLogics.Remove( logic );
					}
					AddDepth( 1 );
					AddLine( "Entered Call Stack" );
					AddDepth( 1 );
					if ( logic.enteredFrom != null )
					{
						foreach ( var frame in logic.enteredFrom )
						{
							var path = System.IO.Path.GetFileName( frame.GetFileName() );
							AddLine( frame.GetMethod().Name + " at " + path + ":" + frame.GetFileLineNumber() + "," + frame.GetFileColumnNumber() );
						}
					}
					AddDepth( -1 );
					AddLine( "Leaved Call Stack" );
					AddDepth( 1 );
					if ( logic.leavedFrom != null )
					{
						foreach ( var frame in logic.leavedFrom )
						{
							var path = System.IO.Path.GetFileName( frame.GetFileName() );
							AddLine( frame.GetMethod().Name + " at " + path + ":" + frame.GetFileLineNumber() + "," + frame.GetFileColumnNumber() );
						}
					}
					AddDepth( -1 );
				}
				else
				{
					if ( AddButton( "Trace Info", .5f, false ) )
					{
						tracingLogics.Add( logic );
					}
				}
			}
			var sl = logic as StatusLogic;
			if ( sl )
			{
				// Print Logic inside state of StatusLogic
				var currentStatus = sl.GetCurrentStatus();
				GUI.skin.label.normal.background = null;
				// Status indices start at 1, so index 0 is never listed.
				for ( int j = sl.StatusCount(), i = 1; i < j; ++i )
				{
					string name;
					List<LogicBase> subLogics;
					sl.GetSubLogics( i, out name, out subLogics );
					// The current status of an active logic gets the box background as a
					// highlight; every other row has it cleared.
					if ( sl.isActive && currentStatus == name )
					{
						GUI.skin.label.normal.background = GUI.skin.box.normal.background;
						GUI.skin.label.border= GUI.skin.box.border;
					}
					else
					{
						GUI.skin.label.normal.background = null;
					}
					SetStatusColor( logic, name );
					AddLine( "<" + name + ">" );
					// A status without sub-logics still gets its name row.
					if ( subLogics == null ) continue;
					foreach ( var sub in subLogics )
					{
						OnGUILogic( sub );
					}
				}
			}
			AddDepth( -1 );
		}

		public virtual void OnGUI()
		{
			if ( guiSkin != null )
			{
				GUI.skin = guiSkin;
			}
			GUI.Box( new Rect( 0, 0, Screen.width, Screen.height ), string.Empty );
			// Saved so the font size fitted below is undone at the end of the frame.
			mOrgFontSize = GUI.skin.label.fontSize;
			if ( mLineCount != 0 )
			{
				// Uses the previous frame's row count, and both operands are int. For example, a
				// 1000-pixel screen with 30 rows gives a height of 33. On the first frame
				// mLineCount is 0, so the default height of 20 stays.
				mLabelHeight = Screen.height / mLineCount;
				var rectHeight = mLabelHeight - GUI.skin.label.padding.top - GUI.skin.label.padding.bottom;
				mLineCount = 0;
				// Runs only when the skin uses the default size (0). It measures "Wy" at size 100
				// and scales linearly; for example, rectHeight 27 and a measured text height of
				// 120 give size 22.
				if ( GUI.skin.label.fontSize == 0 )
				{
					GUI.skin.label.fontSize = 100;
					var size = GUI.skin.label.CalcSize( new GUIContent( "Wy" ) );
					GUI.skin.label.fontSize = (int)( ( rectHeight / ( size.y - GUI.skin.label.padding.top - GUI.skin.label.padding.bottom ) ) * 100f );
				}
			}
			mLabelRect.height = mLabelHeight;
			mLabelRect.width = Screen.width;
			mLabelRect.x = 0;
			// Starts one row above the screen because AddLine advances y before drawing.
			mLabelRect.y = -mLabelHeight;
			mDepth = 0;
			if ( rootLogic )
				OnGUILogic( rootLogic );
			GUI.skin.label.fontSize = mOrgFontSize;
		}
	}
}
