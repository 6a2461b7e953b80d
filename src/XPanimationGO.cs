/*
 * Waits `delay` seconds, then fades every assigned TextMeshPro text and sprite from alpha 1 to 0
 * over `fadeTime` seconds while keeping their RGB. One coroutine started in `Start` drives it all
 * and ends after the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XPanimationGO : MonoBehaviour
{
	[Header("Setup")]
	[SerializeField] private float delay;
	[SerializeField] private float fadeTime;
	[SerializeField] private TMPro.TextMeshPro[] texts;
	[SerializeField] private SpriteRenderer[] spriteRenderers;
	
	void Start()
	{
		StartCoroutine(CR_FadeAlpha());
	}
	
	private IEnumerator CR_FadeAlpha()
	{
		var t_timer = 0f;

		while (true)
		{
			t_timer += Time.deltaTime;
			if (delay > 0f)
			{
				if (t_timer >= delay)
				{
					t_timer = 0f;
					// Zeroing `delay` sends later frames to the fade branch, and restarting the
					// timer makes the fade begin at full alpha.
					delay = 0;
				}
				yield return null;
			}
			else
			{
				for (int i = 0; i < texts.Length; i++)
				{
						texts[i].color = new Color(texts[i].color.r, texts[i].color.g, texts[i].color.b, Mathf.Lerp(1f, 0f, t_timer / fadeTime));
				}
				for (int i = 0; i < spriteRenderers.Length; i++)
				{
						spriteRenderers[i].color = new Color(spriteRenderers[i].color.r, spriteRenderers[i].color.g, spriteRenderers[i].color.b, Mathf.Lerp(1f, 0f, t_timer / fadeTime));
				}
				yield return null;
				if (t_timer > fadeTime)
				{
					break;
				}
			}
      
    }
	}
}
