/*
 * Sets Application.targetFrameRate from the inspector value FPS once, on Awake.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    public int FPS;
    
    void Awake()
    {
        Application.targetFrameRate = FPS;
    }
}
