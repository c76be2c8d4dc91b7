using UnityEngine;

/// <summary>
/// Class to send collision event of one object to parent's
/// </summary>
public class SendCollisionToParent : MonoBehaviour
{
    /// <summary>
    /// Collider is trigger?
    /// </summary>
    public bool IsTrigger;

    /// <summary>
    /// Sends OnCollisionEnter2D to parent object
    /// </summary>
    /// <param name="collision">Collision info</param>
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Forwards only the event matching IsTrigger. The parent must exist, or this throws.
        if (!IsTrigger)
            transform.parent.gameObject.SendMessage("OnCollisionEnter2D", collision);
    }

    /// <summary>
    /// Sends OnTriggerEnter2D to parent object
    /// </summary>
    /// <param name="collider">Trigger info</param>
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (IsTrigger)
            transform.parent.gameObject.SendMessage("OnTriggerEnter2D", collider);
    }
}
