// Stand-in for the EZ Camera Shake plug-in (EZCameraShake.CameraShaker): offsets its transform's
// local position by noise that fades in and out; roughness sets how fast the noise changes.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;
        public float positionInfluence = 0.15f;

        class Shake { public float magnitude, roughness, fadeIn, fadeOut, age, seed; }
        readonly List<Shake> shakes = new List<Shake>();
        Vector3 rest;

        void Awake()
        {
            Instance = this;
            rest = transform.localPosition;
        }

        /// <summary>
        /// This stub's ShakeOnce returns nothing and moves position only. The plug-in's returns the
        /// shake instance and rotates the camera as well.
        /// </summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime) =>
            shakes.Add(new Shake { magnitude = magnitude, roughness = roughness, fadeIn = fadeInTime, fadeOut = fadeOutTime, seed = Random.Range(0f, 100f) });

        void Update()
        {
            Vector3 offset = Vector3.zero;
            foreach (var s in shakes.ToArray())
            {
                s.age += Time.deltaTime;
                float amount = s.age < s.fadeIn ? s.age / s.fadeIn : 1f - (s.age - s.fadeIn) / s.fadeOut;
                if (amount <= 0f) { shakes.Remove(s); continue; }
                float p = s.seed + s.age * s.roughness;
                offset += new Vector3(Mathf.Sin(p * 1.3f), Mathf.Sin(p * 1.7f + 2f), Mathf.Sin(p * 0.9f + 4f)) * (s.magnitude * amount * positionInfluence);
            }
            transform.localPosition = rest + offset;
        }
    }
}
