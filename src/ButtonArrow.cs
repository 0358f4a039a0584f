/*
 * Relays a UI arrow's press and release to GameManager's move handlers; the object's name must be
 * Left, Right, Up or Down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonArrow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameManager mgr;

    public void OnPointerDown(PointerEventData data)
    {
        mgr.StartMove(name);
    }

    public void OnPointerUp(PointerEventData data)
    {
        mgr.StopMove(name);
    }
}
