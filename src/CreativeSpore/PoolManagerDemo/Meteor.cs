/*
 * Moves a meteor at constant velocity each physics step, tracks how many meteors are enabled in a
 * static counter, and returns the object through PoolDestroy once its lifetime runs out.
 */
using CreativeSpore;
using UnityEngine;
using UnityEngine.UI;

namespace CreativeSpore.PoolManagerDemo {
    public class Meteor : MonoBehaviour {
        public Vector2 Velocity;
        [PoolRestoreValue]
        public float TimeToLive = 10f;
        /// <summary>
        /// Shared by all meteors: OnEnable and OnDisable keep it equal to the number currently
        /// enabled.
        /// </summary>
        private static int s_count = 0;
        public static int InstanceCount { get { return s_count; } }

        private void OnEnable() { s_count++; }
        private void OnDisable() { s_count--; }
        private void FixedUpdate() {
            transform.position += (Vector3)Velocity * Time.deltaTime;
            TimeToLive -= Time.deltaTime;
            if (TimeToLive <= 0f) {
                this.PoolDestroy(gameObject);
            }
        }
    }
}
