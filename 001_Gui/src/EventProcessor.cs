using UnityEngine;

/// <summary>The event host object GameCore creates at start; it stays alive across scene loads.</summary>
public sealed class EventProcessor : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
