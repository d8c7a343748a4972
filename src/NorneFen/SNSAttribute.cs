/*
 * Empty Unity PropertyAttribute subclass that carries no data.
 */
using UnityEngine;

namespace NorneFen
{
    public class SNSAttribute : PropertyAttribute
    {
    }
}
