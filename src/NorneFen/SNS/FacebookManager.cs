/*
 * An SNSApi adapter that only reports the type "Facebook" and keeps every base default.
 */
using UnityEngine;

namespace NorneFen.SNS
{
    [ExecuteInEditMode]
    public class FacebookManager : SNSApi
    {
        public override string snsType
        {
            get
            {
                return "Facebook";
            }
        }
    }
}
