/*
 * Relays a UI button's press and release to GameManager, using the button object's name (Hold,
 * Hide or Match) as the action.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameManager mgr;

    public void OnPointerDown(PointerEventData data)
    {
        mgr.StartAction(name);
    }

    public void OnPointerUp(PointerEventData data)
    {
        mgr.StopAction(name);
    }
}
