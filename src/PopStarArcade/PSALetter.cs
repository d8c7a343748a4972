/*
 * Animates one letter piece in two phases: a spawn that throws it from a source position along a
 * gravity arc back to its local origin, and an open that moves it onto a target, fades it out and
 * reveals the target. During the spawn a tinted copy of the template sprite sits at the landing
 * spot as a shadow. The shadow is borrowed from ObjectCacheManager and handed back either when the
 * spawn ends or in OnDisable. Awake must run before PlaySpawn or PlayOpen, and template must be
 * set before PlaySpawn, because it supplies the shadow sprite and the final resting position.
 */
using UnityEngine;
using System.Collections;
using NorneFen;

namespace PopStarArcade
{
public class PSALetter : MonoBehaviour
{
    public UISprite spriteLetter;
    public GameFX activeFX = new GameFX();
    public GameFX touchFX = new GameFX();
    /// <summary>
    /// isActivated compares the neighbor count against this threshold. With 5, four neighbors leave
    /// the letter inactive and five or more activate it.
    /// </summary>
    public int activationCount = 5;

    // for spawning animation (after pull down)
    public float spawnMinTime = 1.0f;
    public float spawnMoveVelocity = 500.0f;
    public float spawnGravity = -1500.0f;
    public float spawnRotationVelocity = 3600.0f;
    public float spawnEaseTime = 0.2f;
    /// <summary>
    /// White at 30% alpha, used to tint the shadow copy shown at the landing spot during the spawn.
    /// </summary>
    Color spawnShadowColor = new Color(1, 1, 1, 0.3f);

    // open animation (moving to the destination and let the underlay to be shown)
    public Vector3 openTargetPunchScale = new Vector3(1.0f, 1.0f, 0.0f);
    public float openTafgetPunchTime = 0.2f;
    public TweenScale openTweenScale;

    public iTween.EaseType openMoveType = iTween.EaseType.easeOutQuart;
    public float openMoveTime = 1.0f;
    public float openAlphaStartTime = 0.6f;
    public float openAlphaTime = 0.2f;

    /// <summary>
    /// Assigned at runtime, not serialized. Its spriteLetter is cloned for the shadow, and its
    /// localPosition is where the spawn finally snaps this letter.
    /// </summary>
    [System.NonSerialized]
    public PSALetter template;

    int mNeighborCount = 0;
    public bool isActivated
    {
        // The count comes only from SetNeighborCount, and the comparison is inclusive.
        get { return mNeighborCount >= activationCount; }
    }

    public Transform parentTransform;
    protected Transform mTransform;
    UISprite mSpriteShadow;

    protected virtual void Awake()
    {
        mTransform = transform;
    }

    protected virtual void OnEnable()
    {
        // The open phase tweens this object's color to zero alpha, so alpha is restored whenever
        // the instance is enabled again.
        spriteLetter.alpha = 1.0f;
    }

    protected virtual void OnDisable()
    {
        // Stopping the coroutines can cut a spawn short before it returns its shadow, so the
        // shadow is returned here instead.
        StopAllCoroutines();
        if (mSpriteShadow)
        {
            ObjectCacheManager.instance.Return(mSpriteShadow.gameObject);
            mSpriteShadow = null;
        }
    }

    public void SetNeighborCount(int count)
    {
        mNeighborCount = count;
    }

    /// <summary>
    /// Static, so it scales the spawn clock of every letter at once. It does not affect the open
    /// phase, which uses WaitForSeconds and iTween.
    /// </summary>
    static float timeScale = 1.0f;
    public void PlaySpawn(Transform source)
    {
        // Sets the world position first, so ProcessPlaySpawn reads the start point as the matching
        // local position.
        mTransform.position = source.position;
        StartCoroutine(ProcessPlaySpawn());
    }

    IEnumerator ProcessPlaySpawn()
    {
        Vector3 source = mTransform.localPosition;

        // The arc ends at local origin, so the displacement is simply the negated start.
        float dx = -source.x;
        float dy = -source.y;
        // Duration is distance divided by spawnMoveVelocity, but never less than spawnMinTime. For
        // a start of (300,400) the distance is 500, and 500/500 gives 1 s.
        float t = Mathf.Max(spawnMinTime, Vector3.Distance(source, Vector3.zero) / spawnMoveVelocity);

        float vx = dx / t;
        // vy is chosen so that vy*t + 0.5*g*t² equals dy, landing exactly at origin after t. For
        // dy = -400, t = 1 and g = -1500, this gives vy = -400 + 750 = 350, an upward launch.
        float vy = dy / t - 0.5f * spawnGravity * t;

        // The shadow goes under the same parent at local zero, marking where the letter will land.
        mSpriteShadow = ObjectCacheManager.instance.Instantiate(template.spriteLetter);
        mSpriteShadow.transform.parent = mTransform.parent;
        mSpriteShadow.transform.localPosition = Vector3.zero;
        mSpriteShadow.color = spawnShadowColor;

        Vector3 positionDelta = Vector3.zero;
        float elapsed = 0.0f;
        // On the final frame elapsed can overshoot t slightly, which the snap after the loop
        // corrects.
        while (elapsed < t)
        {
            yield return null;
            float deltaTime = Time.deltaTime * timeScale;
            elapsed += deltaTime;

            positionDelta.x = vx * elapsed;
            positionDelta.y = vy * elapsed + 0.5f * spawnGravity * elapsed * elapsed;
            mTransform.localPosition = source + positionDelta;

            float leftTime = t - elapsed;
            // The letter spins at a constant rate until the last spawnEaseTime seconds, then eases
            // into an upright pose.
            if (leftTime > spawnEaseTime)
            {
                mTransform.localRotation = mTransform.localRotation * Quaternion.Euler(0.0f, 0.0f, spawnRotationVelocity * deltaTime);
            }
            else
            {
                // This goes from 0 when leftTime equals spawnEaseTime to 1 when it reaches 0. With
                // leftTime 0.1 and ease 0.2, cos(π/4) ≈ 0.707 gives an angle of about -52.7°.
                float alpha = Mathf.Cos(leftTime / spawnEaseTime * Mathf.PI / 2.0f);
                mTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(-180.0f, 0.0f, alpha));
            }
        }

        // set original localPosition and rotation
        mTransform.localPosition = template.transform.localPosition;
        // The snap is needed because the loop leaves position and rotation at whatever the last
        // frame computed.
        mTransform.localRotation = Quaternion.identity;

        ObjectCacheManager.instance.Return(mSpriteShadow.gameObject);
        mSpriteShadow = null;
    }

    public void PlayOpen(Transform targetTransform)
    {
        StartCoroutine(ProcessPlayOpen(targetTransform));
    }

    IEnumerator ProcessPlayOpen(Transform targetTransform)
    {
        // Reparents while keeping the on-screen position. ParentHasChanged then lets the NGUI
        // widget refresh for its new parent.
        Vector3 position = mTransform.position;
        mTransform.parent = parentTransform;
        mTransform.position = position;
        spriteLetter.ParentHasChanged();

        // With no target the animation is skipped and only the completion check below runs.
        if (targetTransform)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", targetTransform.position,
                "time", openMoveTime, "easetype", openMoveType.ToString()));
            if (openTweenScale)
            {
                openTweenScale.duration = openMoveTime;
                openTweenScale.enabled = true;
                openTweenScale.PlayForward();
            }

            // With the defaults the fade starts at 0.6 s and ends at 0.8 s, so the target appears
            // before the 1 s move has finished.
            yield return new WaitForSeconds(openAlphaStartTime);
            TweenColor tweenColor = TweenColor.Begin(gameObject, openAlphaTime, new Color(1.0f, 1.0f, 1.0f, 0.0f));
            yield return new WaitForSeconds(openAlphaTime);
            // Removes the added TweenColor component so it does not linger on the object returned
            // to the pool.
            Destroy(tweenColor);
            targetTransform.gameObject.SetActive(true);

            iTween.PunchScale(targetTransform.gameObject, openTargetPunchScale, openTafgetPunchTime);
            activeFX.parent = targetTransform;
            activeFX.Play(targetTransform.GetComponent<MonoBehaviour>());

            ObjectCacheManager.instance.Return(gameObject);
        }

        // The completion effect fires only when every opened-letter sprite is active. The first
        // inactive one ends the coroutine, and an empty array completes at once.
        UISprite[] sprites = PSALogic.instance.spriteLettersOpened;
        foreach (UISprite sprite in sprites)
        {
            if (!sprite.gameObject.activeSelf)
                yield break;
        }
        GameFXManager.instance.CompleteLetter();
    }

    public void OnTouch()
    {
        touchFX.Play(this);
    }
}
}
