/*
 * Benchmarks spawning many meteors with pooling on or off. Start pre-caches pooled instances,
 * SpawnMeteors times one burst, and Update applies the toggle to the global pool flag and
 * refreshes the count, cache and FPS labels. GetCachedString memoizes integer-to-string
 * conversions so that repeated label updates reuse the same strings.
 */
using CreativeSpore.PoolExtension;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CreativeSpore.PoolManagerDemo {
    public class SpaceShooterManager : MonoBehaviour {
        public Meteor MeteorPrefab;
        public int MeteorsToSpawn = 1000;
        public int PoolCache = 4000;
        public Text MeteorCountText;
        public Text MeteorCachedText;
        public Text FPSText;
        public Text PoolEnabledText;
        public Text SpawnTimeText;
        public bool PoolEnabled = true;

        private int m_meteorCount = 0;
        private float m_deltaTime;
        /// <summary>
        /// Grow-only table where index i holds i.ToString(). It is static, so every manager
        /// instance shares it.
        /// </summary>
        private static string[] s_cachedIntString = null;

        private void Start() {
            PoolManager.PreCacheInstances(MeteorPrefab, PoolCache);
            // Prefilling up to PoolCache means later lookups at or below that value never resize
            // the table.
            GetCachedString(PoolCache); // cache int string used for cache label
            MeteorCountText.text = GetCachedString(0);
        }
        IEnumerator UpdateFPSCO() {
            while (true) {
                yield return new WaitForSeconds(0.1f);
                FPSText.text = GetCachedString(Mathf.RoundToInt(1 / m_deltaTime));
            }
        }
        public void InvertPoolEnabled() {
            PoolEnabled = !PoolEnabled;
            PoolEnabledText.text = PoolEnabled ? "Pool Enabled" : "Pool Disabled";
        }
        public void SpawnMeteors() {
            float startTime = Time.realtimeSinceStartup;
            for (int i = 0; i < MeteorsToSpawn; ++i) {
                SpawnMeteor();
            }
            float totalTime = Time.realtimeSinceStartup - startTime;
            // The elapsed seconds are shown as rounded milliseconds; 0.0234 s becomes 23.
            SpawnTimeText.text = GetCachedString(Mathf.RoundToInt(totalTime * 1000));
        }

        private void Update() {
            // Exponential moving average that moves 10% toward each new frame time. With an
            // average of 0.020 and a frame of 0.030, the result is 0.021.
            m_deltaTime += (Time.unscaledDeltaTime - m_deltaTime) * 0.1f;

            // check pool enable 
            if (PoolExtensionMethods.PoolEnabled != PoolEnabled) {
                PoolExtensionMethods.PoolEnabled = PoolEnabled;
                if (PoolEnabled) {
                    PoolManager.PreCacheInstances(MeteorPrefab, PoolCache);
                } else {
                    PoolManager.DestroyAll();
                }
                var meteors = FindObjectsOfType<Meteor>();
                foreach (var meteor in meteors) {
                    Destroy(meteor.gameObject);
                }
            }

            // The previous count is kept so that the label is rewritten only when the value
            // changes.
            int displayMeteorCount = m_meteorCount;
            if (PoolEnabled) {
                m_meteorCount = PoolManager.GetActiveInstances(MeteorPrefab); // PoolManager is the most efficient way to get the active instances in the pool
            } else {
                m_meteorCount = Meteor.InstanceCount; // this is way less efficient because the object count can only be known on each instance's OnEnable event
            }


            if (displayMeteorCount != m_meteorCount) {
                MeteorCountText.text = GetCachedString(m_meteorCount);
            }
            MeteorCachedText.text = GetCachedString(PoolManager.GetCacheSize(MeteorPrefab));

            // to make text readable update only every 20 frames
            if (Time.frameCount % 20 == 0) {
                FPSText.text = GetCachedString(Mathf.RoundToInt(1 / m_deltaTime));
            }
        }

        /// <summary>
        /// The count must be non-negative. When it is past the end, the table grows to count + 1
        /// and only the new slots are filled: with size 5 and count 7, it resizes to 8 and fills
        /// indices 5 to 7.
        /// </summary>
        private string GetCachedString(int count) {
            if (s_cachedIntString == null) {
                s_cachedIntString = new string[0];
            }

            int oldSize = s_cachedIntString.Length;
            if (count >= oldSize) {
                Array.Resize(ref s_cachedIntString, count + 1);
                for (int i = oldSize; i < s_cachedIntString.Length; ++i) {
                    s_cachedIntString[i] = i.ToString();
                }
            }
            return s_cachedIntString[count];
        }

        private void SpawnMeteor() {
            // The integer Range excludes its maximum, so height runs from 0 to Screen.height - 1,
            // and the divisor is 1 to 4, giving scales of 1, 1/2, 1/3 or 1/4.
            int height = UnityEngine.Random.Range(0, Screen.height);
            Vector3 scale = Vector3.one / UnityEngine.Random.Range(1, 5);

            Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector2(0f, height));
            // The depth is set to the scale, and the meteor starts one world unit left of the left
            // screen edge.
            pos.z = scale.x;
            pos.x -= 1f;
            Meteor aMeteor = this.PoolInstantiate(MeteorPrefab, pos, new Quaternion());
            aMeteor.transform.localScale = scale;
            // Each meteor moves rightward at a random speed between 5 and 10 units per second.
            aMeteor.Velocity = Vector2.right * UnityEngine.Random.Range(5f, 10f);
        }
    }
}
