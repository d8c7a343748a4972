/*
 * Displays an integer by giving each digit particle system the material of its decimal digit.
 * PlayFX clones this object, applies the number to the clone and attaches the clone under parent,
 * on parent's layer.
 */
using UnityEngine;

namespace NorneFen.FX
{
public class NumberFX : MonoBehaviour
{
    public ParticleSystem[] digits;
    public Material[] digitMaterials = new Material[10];

    public GameObject PlayFX(int number, GameObject parent)
    {
        NumberFX clone = (Instantiate(gameObject) as GameObject).GetComponent<NumberFX>();

        clone.ApplyNumber(number);
        clone.transform.parent = parent.transform;
        clone.transform.rotation = transform.rotation;
        clone.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);

        int layer = parent.layer;

        clone.gameObject.layer = layer;

        // Iterating a Transform visits only direct children, so deeper descendants keep their own
        // layer.
        foreach (Transform child in clone.transform)
        {
            child.gameObject.layer = layer;
        }

        return clone.gameObject;
    }

    public void ApplyNumber(int number)
    {
        for (int i = 0; i < digits.Length; ++i)
        {
            if (digits[i] != null)
            {
                // digits[i] shows the 10^i place. For 352: i=0 gives 2, i=1 gives 5, i=2 gives 3,
                // and any higher slots show 0.
                int digit = number / (int)Mathf.Pow(10.0f, i);
                digit = digit % 10;

                digits[i].renderer.material = digitMaterials[digit];
            }
        }
    }
}
}
