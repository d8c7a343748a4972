/*
 * Shows one user icon that also collects other users by id, with a "+N" label giving how many.
 * Clicking unfolds the collected users into an odd-sized square grid of template copies around the
 * icon, bringing the container forward and enlarging its collider. Clicking again tweens them back
 * and returns them to ObjectCacheManager. It also restores the collider and depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.SNS;

namespace NorneFen.UI {
[RequireComponent(typeof(BoxCollider))]
public class UISNSUserContainer : UISNSUser
{
    public UISNSUser template;
    public GameObject labelContainer;
    
    BoxCollider mCollider;
    Vector3 mColliderSize;
    HashSet<string> mUserIDs = new HashSet<string>();
    List<UISNSUser> mUsers = new List<UISNSUser>();
    bool mFolded = true;
    Bounds mTemplateBounds;
    

    protected override void Awake()
    {
        mCollider = GetComponent<BoxCollider>();
        // The original collider size is kept so Fold can restore it after UnFold enlarges it.
        mColliderSize = mCollider.size;
        base.Awake();
    }

    protected virtual void Start()
    {
        if(mUserIDs.Count == 0 && labelContainer)
        {
            labelContainer.SetActive(false);
        }
    }

    public void AddUser(string id)
    {
        // A HashSet, so adding an id already held leaves the count unchanged.
        mUserIDs.Add(id);
        if(labelContainer)
        {
            labelContainer.SetActive(true);
        }
        if(label)
        {
            label.text = "+" + mUserIDs.Count.ToString();
        }
    }

    public void RemoveUser(string id)
    {
        mUserIDs.Remove(id);
        if(mUserIDs.Count == 0 && labelContainer)
        {
            labelContainer.SetActive(false);
        }
        if(label)
        {
            label.text = "+" + mUserIDs.Count.ToString();
        }
    }

    public void Fold()
    {
        mFolded = true;
        mCollider.size = mColliderSize;
        StartCoroutine(ProcessFold());
    }

    IEnumerator ProcessFold()
    {
        Vector3 pos = transform.position;
        pos.z += 1;
        List<UISNSUser> users = new List<UISNSUser>(mUsers);
        mUsers.Clear();
        // Undoes the depth shift made by UnFold.
        transform.localPosition += new Vector3(0, 0, 2);
        foreach(UISNSUser user in users)
        {
            iTween.MoveTo(user.gameObject, iTween.Hash(
                "position", Vector3.zero,
                "islocal", true,
                "time", 0.3f,
                "easeType", iTween.EaseType.easeInBack));
        }
        // Waits for the 0.3 s tween to finish before returning the objects.
        yield return new WaitForSeconds(0.3f);
        foreach(UISNSUser user in users)
        {
            ManagerBase<ObjectCacheManager>.instance.Return(user.gameObject);
        }
        // The label comes back only if no UnFold happened during the wait.
        if(mFolded && labelContainer)
        {
            labelContainer.SetActive(true);
        }
    }

    public void UnFold()
    {
        mFolded = false;
        if(!template)
        {
            return;
        }
        Vector3 orgPos = transform.position;
        float templateLocalDepth = template.transform.localPosition.z;
        
        template.gameObject.SetActive(true);
        // The template is measured while active, then hidden again; its bounds set the cell
        // spacing.
        mTemplateBounds = NGUIMath.CalculateAbsoluteWidgetBounds(template.transform);
        template.gameObject.SetActive(false);
        // The grid side is made odd so a centre cell exists for the container itself. For example,
        // 3 users give ceil(sqrt 4) = 2, raised to 3; 9 users give ceil(sqrt 10) = 4, raised to 5.
        int count = Mathf.CeilToInt(Mathf.Sqrt(mUserIDs.Count + 1));
        if(count % 2 == 0)
        {
            ++count;
        }
        int half = count / 2;
        bool[,] fill = new bool[count, count];

        foreach(string id in mUserIDs)
        {
            float minMag = float.MaxValue;
            int iMin = 0, jMin = 0;
            for(int i = 0; i < count; ++i)
            {
                for(int j = 0; j < count; ++j)
                {
                    if(i == half && j == half)
                    {
                        continue;
                    }
                    if(fill[i, j])
                    {
                        continue;
                    }
                    // Picks the free cell nearest the centre. The small extra cost favours cells
                    // on the centre row, and exact ties keep the lower i, so the first user lands
                    // left of centre at (half - 1, half).
                    float mag = new Vector2(i - half, j - half).magnitude + Mathf.Abs(j - half) * 0.01f;
                    if(mag < minMag)
                    {
                        minMag = mag;
                        iMin = i;
                        jMin = j;
                    }
                }
            }
            fill[iMin, jMin] = true;

            UISNSUser user = NorneFen.Util.Generic.Instantiate<UISNSUser>(template, transform);
            user.snsUser = ManagerLogic<SNSManager, Status>.instance.GetFriend(id);
            user.transform.localPosition = Vector3.zero;
            // Offsets are applied in world space from the container's position, then converted to
            // local space with the template's depth.
            Vector3 pos = transform.InverseTransformPoint(orgPos + new Vector3(mTemplateBounds.size.x * (iMin - half), mTemplateBounds.size.y * (jMin - half), 0));
            pos.z = templateLocalDepth;
            iTween.MoveTo(user.gameObject, iTween.Hash(
                "position", pos,
                "islocal", true,
                "time", 0.3f,
                "easeType", iTween.EaseType.easeOutBounce));
            mUsers.Add(user);
        }

        transform.localPosition -= new Vector3(0, 0, 2);
        // For example, a 3-cell grid makes the collider six times its original size.
        mCollider.size = mColliderSize * count * 2;

        if(labelContainer)
        {
            labelContainer.SetActive(false);
        }
    }
    
    void OnClick()
    {
        if(mFolded)
        {
            UnFold();
        }
        else
        {
            Fold();
        }
    }

}
}
