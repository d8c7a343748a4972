// Stand-in for the iTween animation library: Hash, EaseType, MoveTo, ScaleTo/ScaleFrom,
// PunchScale/PunchPosition and Stop, as src/ calls them. Each tween is one iTween component that moves or
// scales its transform over frames (Time.deltaTime) and at the end sends "oncomplete" to "oncompletetarget"
// (default: its own object) with "oncompleteparams". Keys read: time, delay, islocal, position, scale,
// amount, easetype, oncomplete, oncompletetarget, oncompleteparams (in any letter case).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Unlike iTween's EaseType, this one has no spring, punch or elastic members.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		easeInBack, easeOutBack, easeInOutBack,
		easeInBounce, easeOutBounce, easeInOutBounce,
	}

	private string mType;			// "move", "scale" or "punch"
	private string mMethod;			// "to", "from", "scale" or "position"
	private Hashtable mArgs;
	private float mTime;
	private float mDelay;
	private float mElapsed;
	private bool mLocal;
	private EaseType mEase;
	private bool mStarted;
	private bool mStopped;
	private Vector3 mFrom;
	private Vector3 mTo;

	/// <summary>
	/// An odd trailing argument is silently dropped here. iTween instead logs an error and returns
	/// null when it is given an odd count.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", "to", args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", "to", args); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, "scale", "from", args); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, "punch", "scale", args); }
	public static void PunchPosition(GameObject target, Vector3 amount, float time) { PunchPosition(target, Hash("amount", amount, "time", time)); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, "punch", "position", args); }

	public static void Stop(GameObject target)
	{
		Stop(target, string.Empty);
	}

	/// <summary>Stops the target's tweens whose type and method ("moveto", "punchscale"...) start with type.</summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (!tween.mStopped && (tween.mType + tween.mMethod).StartsWith(type.ToLowerInvariant()))
			{
				tween.mStopped = true;
				Destroy(tween);
			}
		}
	}

	/// <summary>
	/// Only the keys named at the top of the file are read. iTween's other keys, such as speed,
	/// looptype, onstart and onupdate, are ignored.
	/// </summary>
	private static void Launch(GameObject target, string type, string method, Hashtable args)
	{
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
			clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		// A newer tween of the same kind replaces the older one.
		Stop(target, type + method);
		iTween tween = target.AddComponent<iTween>();
		tween.mType = type;
		tween.mMethod = method;
		tween.mArgs = clean;
		tween.mTime = clean["time"] != null ? Convert.ToSingle(clean["time"]) : 1f;
		tween.mDelay = clean["delay"] != null ? Convert.ToSingle(clean["delay"]) : 0f;
		tween.mLocal = clean["islocal"] != null && Convert.ToBoolean(clean["islocal"]);
		tween.mEase = EaseType.easeOutExpo;
		// An unknown easetype name makes Enum.TryParse fail, and its out argument then becomes
		// linear. iTween instead parses the name with Enum.Parse, which throws.
		object ease = clean["easetype"];
		if (ease is EaseType)
			tween.mEase = (EaseType)ease;
		else if (ease != null)
			Enum.TryParse(ease.ToString(), true, out tween.mEase);
	}

	void Update()
	{
		if (mStopped)
			return;
		if (mDelay > 0f)
		{
			mDelay -= Time.deltaTime;
			return;
		}
		if (!mStarted)
			Begin();
		mElapsed += Time.deltaTime;
		float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		Apply(t);
		if (t >= 1f)
			Finish();
	}

	private void Begin()
	{
		mStarted = true;
		if (mType == "punch")
		{
			mFrom = mMethod == "scale" ? transform.localScale : transform.localPosition;
			mTo = Read("amount", Vector3.zero);
			return;
		}
		Vector3 current;
		Vector3 given;
		if (mType == "move")
		{
			current = mLocal ? transform.localPosition : transform.position;
			given = Read("position", current);
		}
		else
		{
			current = transform.localScale;
			given = Read("scale", current);
		}
		mFrom = mMethod == "to" ? current : given;
		mTo = mMethod == "to" ? given : current;
	}

	private Vector3 Read(string key, Vector3 fallback)
	{
		object value = mArgs[key];
		if (value is Transform)
		{
			Transform other = (Transform)value;
			return key == "scale" ? other.localScale : (mLocal ? other.localPosition : other.position);
		}
		return value is Vector3 ? (Vector3)value : fallback;
	}

	private void Apply(float t)
	{
		// The punch here is a sine wave that fades linearly. iTween's punch curve decays
		// exponentially, so the motion differs in shape.
		if (mType == "punch")
		{
			// A shake that dies away: three swings, back to the start at the end.
			Vector3 punched = mFrom + mTo * ((1f - t) * Mathf.Sin(t * Mathf.PI * 6f));
			if (mMethod == "scale")
				transform.localScale = punched;
			else
				transform.localPosition = punched;
			return;
		}
		Vector3 value = mFrom + (mTo - mFrom) * Ease(mEase, t);
		if (mType == "scale")
			transform.localScale = value;
		else if (mLocal)
			transform.localPosition = value;
		else
			transform.position = value;
	}

	private void Finish()
	{
		mStopped = true;
		Destroy(this);
		object method = mArgs["oncomplete"];
		if (method == null)
			return;
		GameObject target = mArgs["oncompletetarget"] as GameObject;
		if (!target)
			target = gameObject;
		target.SendMessage(method.ToString(), mArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	//----------------------------------------------------------------------------------------------------------
	// Easing: "easeIn<Family>" is the family's curve, "easeOut" its mirror, "easeInOut" the two halves joined.

	private static float Ease(EaseType ease, float t)
	{
		string name = ease.ToString();
		if (name == "linear")
			return t;
		if (name.StartsWith("easeInOut"))
		{
			string family = name.Substring(9);
			return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
		}
		if (name.StartsWith("easeIn"))
			return EaseIn(name.Substring(6), t);
		return 1f - EaseIn(name.Substring(7), 1f - t);
	}

	private static float EaseIn(string family, float t)
	{
		switch (family)
		{
			case "Quad": return t * t;
			case "Cubic": return t * t * t;
			case "Quart": return t * t * t * t;
			case "Quint": return t * t * t * t * t;
			case "Sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case "Expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case "Circ": return 1f - Mathf.Sqrt(1f - t * t);
			case "Back": return t * t * (2.70158f * t - 1.70158f);
			case "Bounce": return 1f - BounceOut(1f - t);
		}
		return t;
	}

	private static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
			return Bounce(t);
		if (t < 2f / 2.75f)
			return Bounce(t - 1.5f / 2.75f) + 0.75f;
		if (t < 2.5f / 2.75f)
			return Bounce(t - 2.25f / 2.75f) + 0.9375f;
		return Bounce(t - 2.625f / 2.75f) + 0.984375f;
	}

	private static float Bounce(float t)
	{
		return 7.5625f * t * t;
	}
}
