/*
 * Copies a tile's sprite and color onto this object, placed just off the tile in z, then fades the
 * copy's alpha to zero over _fadeTime before destroying itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeTileGO : MonoBehaviour
{
    [SerializeField] float _fadeTime;
    [SerializeField] SpriteRenderer _spriteRenderer;

    public void StartFade(TileGO p_tileGO)
    {
        transform.position = new Vector3(p_tileGO.transform.position.x, p_tileGO.transform.position.y, p_tileGO.transform.position.z - 0.001f);
        _spriteRenderer.sprite = p_tileGO.GetSprite();
        _spriteRenderer.color = p_tileGO.GetSpriteColor();

        StartCoroutine(CR_Fade());
    }

    IEnumerator CR_Fade()
    {
        float timer = 0f;

        Color startColor = _spriteRenderer.color;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);

        while (timer < _fadeTime)
        {
            timer += Time.deltaTime;
            // Color.Lerp clamps its t, so overshooting _fadeTime on the last frame still ends
            // fully transparent. A _fadeTime of zero or less skips the loop.
            _spriteRenderer.color = Color.Lerp(startColor, endColor, timer / _fadeTime);

            yield return null;
        }

        Destroy(gameObject);
    }
}
