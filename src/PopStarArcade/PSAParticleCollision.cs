/*
 * Turns particle collisions into randomly sampled score awards while the game is playing.
 * OnParticleCollision derives a per-event chance from the award rate and the time since the
 * previous callback, then starts ProcessScore for each winning hit. ProcessScore either adds the
 * score directly, hands it to a UIWeatherScore, or shows a floating "+N" label. Labels in flight
 * are kept in mScoreLabels so OnDisable can release them after stopping the coroutines. Update
 * clears the collision clock once the particle system stops, so the next burst begins from zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.FX;

namespace PopStarArcade
{
public class PSAParticleCollision : MonoBehaviour
{
    /// <summary>
    /// When set, its unitScore and unitPerSecond overwrite this component's values on every
    /// collision.
    /// </summary>
    public PSAParticleCollision parent;
    public int unitScore = 10;
    public float unitPerSecond = 5.0f;

    public bool playWeatherScore;
    public UIWeatherScore weatherScore;
    public iTween.EaseType easeType = iTween.EaseType.linear;
    public float scoreVolume = 0.7f;

    /// <summary>
    /// Starting capacity of the event buffer, which is regrown when the system reports a larger
    /// safe size.
    /// </summary>
    const int SIZE_EVENTS = 16;
    ParticleSystem mParticleSystem;
    ParticleSystem.CollisionEvent[] collisionEvents = new ParticleSystem.CollisionEvent[SIZE_EVENTS];
    HashSet<UILabel> mScoreLabels = new HashSet<UILabel>();
    /// <summary>
    /// Zero means no earlier collision, so the first callback of a burst has zero delta and awards
    /// nothing.
    /// </summary>
    float mPrevCollisionTime = 0.0f;
    PSAFactors mGameFactors;

    void Awake()
    {
        mParticleSystem = GetComponent<ParticleSystem>();
    }

    void Start()
    {
        mGameFactors = PSALogic.instance.gameFactors;
    }

    void OnDisable()
    {
        StopAllCoroutines();

        // Labels go back to the pool when a cache manager exists. Otherwise they are destroyed
        // outright.
        if (ObjectCacheManager.instance)
        {
            foreach (var scoreLabel in mScoreLabels)
            {
                ObjectCacheManager.instance.Return(scoreLabel.gameObject);
            }
        }
        else
        {
            foreach (var scoreLabel in mScoreLabels)
            {
                Destroy(scoreLabel.gameObject);
            }
        }
        mScoreLabels.Clear();
    }

    void OnParticleCollision(GameObject collision)
    {
        if (PSALogic.instance.status != NorneFen.GGame.GameLogicStatus.Playing)
            return;

        if (parent)
        {
            unitScore = parent.unitScore;
            unitPerSecond = parent.unitPerSecond;
        }

        float time = Time.time;
        float deltaTime = mPrevCollisionTime == 0.0f ? 0.0f : time - mPrevCollisionTime;

        int collisionSize = mParticleSystem.safeCollisionEventSize;
        if (collisionEvents.Length < collisionSize)
            collisionEvents = new ParticleSystem.CollisionEvent[collisionSize];

        // Recorded before the events are read, so the next callback measures from this one.
        mPrevCollisionTime = time;
        int numEvents = mParticleSystem.GetCollisionEvents(collision, collisionEvents);

        // Spreads the expected awards over this callback's events. For 5 per second, 0.1 s elapsed
        // and 4 events, each event gets 0.125, for 0.5 expected awards in total. Above 1 every
        // event scores, and with no events the loop never runs.
        float probability = unitPerSecond * deltaTime / numEvents;
        for (int i = 0; i < numEvents; ++i)
        {
            if (Random.Range(0.0f, 1.0f) < probability)
            {
                StartCoroutine(ProcessScore(collisionEvents[i].intersection));
            }
        }
    }

    /// <summary>
    /// Without a weatherScore prefab the score is added silently. With playWeatherScore set, the
    /// prefab plays its own display. Otherwise a pooled label floats upward.
    /// </summary>
    IEnumerator ProcessScore(Vector3 position)
    {
        // score item has no label
        if (!weatherScore)
        {
            GameFXManager.instance.weatherScore += unitScore;
            yield break;
        }

        if (playWeatherScore)
        {
            UIWeatherScore score = ObjectCacheManager.instance.Instantiate(weatherScore);
            score.Play(position, unitScore);
            yield break;
        }

        GameFXManager.instance.weatherScore += unitScore;
        if (weatherScore.audioScore)
            SoundManager.instance.PlaySound(weatherScore.audioScore, SoundType.FX, weatherScore.scoreVolume);
        UILabel label = ObjectCacheManager.instance.Instantiate(weatherScore.labelScore);
        GameObject labelGameObject = label.gameObject;
        Transform labelTransform = label.transform;
        // Tracking starts before the waits, so a label interrupted by OnDisable is still released.
        mScoreLabels.Add(label);

        labelGameObject.SetActive(true);
        labelTransform.position = position;
        labelTransform.localScale = new Vector3(1, 1, 1);
        label.text = "+" + unitScore.ToString();
        label.color = Color.white;
        iTween.ScaleFrom(labelGameObject, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f),
                "time", 1.0f, "islocal", true));
        // Moves the label 50 units up in local space over the same 1 s as the scale-in.
        iTween.MoveTo(labelGameObject, iTween.Hash("position", labelTransform.localPosition + Vector3.up * 50.0f,
                "time", 1.0f, "islocal", true, "easetype", easeType.ToString()));

        // start fade 0.5 sec to 1.0 sec
        yield return new WaitForSeconds(0.5f);
        // The 1 s fade starts here, but the label is returned 0.5 s later, halfway through the
        // tween.
        TweenColor tweenColor = TweenColor.Begin(labelGameObject, 1.0f, new Color(1, 1, 1, 0));

        yield return new WaitForSeconds(0.5f);
        // The label is removed from the set before it is returned, so OnDisable does not release
        // it a second time.
        mScoreLabels.Remove(label);
        Destroy(tweenColor);
        ObjectCacheManager.instance.Return(labelGameObject);
    }

    void Update()
    {
        // Resets the clock once emission stops, so the next burst begins with zero delta.
        if (!mParticleSystem.isPlaying && mPrevCollisionTime != 0)
            mPrevCollisionTime = 0;
    }
}
}
