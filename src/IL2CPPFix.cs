using UnityEngine;

/// <summary>
/// Does nothing at runtime; the self-assignment only gives this component a Start body.
/// </summary>
public class IL2CPPFix : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        this.hideFlags = this.hideFlags;
    }
}
