/*
 * Scales groups of particle systems by a named property. Awake indexes propertyData by name, and
 * ApplyProperty multiplies the emission rate, start speed or start size of every system in the
 * named group.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen.FX
{
    public class ParticleSystemProperty : MonoBehaviour
    {

        [System.Serializable]
        public class PropertyData
        {
            public string name;
            public PropertyType propertyType = PropertyType.None;
            public ParticleSystem[] particleSystems = new ParticleSystem[0];
        }

        public enum PropertyType
        {
            None,
            EmitAmount,
            StartSpeed,
            Size,
            Max,
        }

        public List<PropertyData> propertyData = new List<PropertyData>();

        protected ParticleSystem mParticleSystem;
        protected Dictionary<string, PropertyData> mPropertyDict = new Dictionary<string, PropertyData>();

        void Awake()
        {
            mParticleSystem = particleSystem;

            foreach (PropertyData data in propertyData)
            {
                // Names must be unique, because Dictionary.Add throws on a duplicate; an entry
                // with a null name also throws.
                mPropertyDict.Add(data.name, data);
            }
        }

        /// <summary>
        /// Returns null for unknown names.
        /// </summary>
        public PropertyData GetProperty(string propertyName)
        {
            if (!mPropertyDict.ContainsKey(propertyName))
                return null;

            return mPropertyDict[propertyName];
        }

        /// <summary>
        /// Multiplies the current values, so calls compound: applying scale 2 twice gives four
        /// times the original. None and Max change nothing, and unknown names are ignored.
        /// </summary>
        public void ApplyProperty(string propertyName, float scale)
        {
            PropertyData data = GetProperty(propertyName);

            if (data == null)
                return;

            switch (data.propertyType)
            {
                case PropertyType.EmitAmount:
                    foreach (ParticleSystem system in data.particleSystems)
                    {
                        system.emissionRate *= scale;
                    }
                    break;
                case PropertyType.StartSpeed:
                    foreach (ParticleSystem system in data.particleSystems)
                    {
                        system.startSpeed *= scale;
                    }
                    break;
                case PropertyType.Size:
                    foreach (ParticleSystem system in data.particleSystems)
                    {
                        system.startSize *= scale;
                    }
                    break;
            }
        }
    }
}
