/*
 * Swaps the pad image to buttons[type]. GameManager passes 0 on release and 1 to 4 for Left,
 * Right, Up and Down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonManager : MonoBehaviour
{
    public Image sprite;
    public Sprite[] buttons;

    public void Direction(int type)
    {
        sprite.sprite = buttons[type];
    }
}
