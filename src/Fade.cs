using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen black image whose alpha runs from 1 to 0 (fade in) or 0 to 1 (fade out).
/// </summary>
public class Fade : MonoBehaviour
{
    public Image image;
    public float duration = 0.5f;

    public void Initialize()
    {
        SetAlpha(1f);
    }

    public IEnumerator FadeIn()
    {
        return Run(1f, 0f);
    }

    public IEnumerator FadeOut()
    {
        return Run(0f, 1f);
    }

    private IEnumerator Run(float from, float to)
    {
        image.gameObject.SetActive(true);
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            SetAlpha(from + (to - from) * (t / duration));
            yield return null;
        }
        SetAlpha(to);
        // A clear screen lets touches through to the buttons below.
        image.gameObject.SetActive(to > 0f);
    }

    private void SetAlpha(float alpha)
    {
        image.color = new Color(0f, 0f, 0f, alpha);
    }
}
