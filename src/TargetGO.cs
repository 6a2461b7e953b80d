/*
 * Fades the sprite in whenever the object is enabled, optionally growing it from zero scale
 * through LeanTween; Destroy fades it out over the same fadeTime and then removes the GameObject.
 */
using System.Collections;
using UnityEngine;

public class TargetGO : MonoBehaviour
{
    [SerializeField] private bool scaleChange = false;
    [SerializeField] private float fadeTime;
    [SerializeField] private SpriteRenderer spriteRenderer;

    private void OnEnable()
    {
        if (scaleChange)
        {
            // Scale change
            Vector3 originalScale = transform.localScale;
            // The scale read just above is the size the tween grows back to.
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, originalScale, fadeTime);
        }
        
        StartCoroutine(CR_ChangeAlpha(true));
    }

    public void Destroy()
    {
        StartCoroutine(CR_ChangeAlpha(false));
    }

    private IEnumerator CR_ChangeAlpha(bool p_fadeIn)
    {
        float timer = 0;

        while (timer < fadeTime)
        {
            timer += Time.deltaTime;
            // Lerp clamps t, so on the last frame, where timer overshoots fadeTime, alpha lands on
            // exactly full or zero; the RGB channels are kept.
            spriteRenderer.color = p_fadeIn ? new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, Mathf.Lerp(0, 1, timer / fadeTime)) :
                new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, Mathf.Lerp(1, 0, timer / fadeTime));

            yield return null;
        }


        if (p_fadeIn == false)
        {
            Destroy(gameObject);
        }
    }
}
