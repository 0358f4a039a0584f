using UnityEngine;

/// <summary>
/// Passes the engine's focus changes on to whoever listens.
/// </summary>
public class ApplicationStateManager : MonoBehaviour
{
    public static event System.Action<bool> AfterApplicationFocus;

    private void OnApplicationFocus(bool focus)
    {
        if (AfterApplicationFocus != null)
        {
            AfterApplicationFocus(focus);
        }
    }
}
