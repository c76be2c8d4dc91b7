using UnityEngine;

public class KeepLevel : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Cancels any inherited rotation every frame so this object stays level.
        transform.rotation = Quaternion.identity;
    }
}
