// Stand-in for NGUI's UIButtonColor: tints its target widget on hover and press, using TweenColor.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone;

	/// <summary>The target widget's colour when the button was set up.</summary>
	public Color defaultColor
	{
		get { if (!mInitDone) Init(); return mDefaultColor; }
		set { if (!mInitDone) Init(); mDefaultColor = value; }
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Awake()
	{
		if (!mInitDone) Init();
	}

	protected virtual void OnEnable()
	{
		if (mInitDone) SetColorNow(isEnabled ? mDefaultColor : disabledColor);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled && tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : defaultColor);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled && tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : defaultColor);
	}

	protected void Init()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	/// <summary>Puts the colour on the target at once, stopping a colour tween in progress.</summary>
	protected void SetColorNow(Color c)
	{
		if (tweenTarget == null) return;
		TweenColor tc = tweenTarget.GetComponent<TweenColor>();
		if (tc != null) tc.enabled = false;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}
}
