/*
 * Floats a damage number two units up over one second, then shrinks it to zero over half a second;
 * the object is destroyed after 1.5 seconds.
 */
using UnityEngine;
using TMPro;
using System;

public class DamageTextGO : MonoBehaviour
{
	public TextMeshPro text;

	public void Animate()
	{
		if (PlayerSettings.GetInstance().ColorBlindMode)
		{
			text.color = new Color(0f, 0.6992469f, 1f);
		}
		LeanTween.move(base.gameObject, new Vector3(base.transform.position.x, base.transform.position.y + 2f, base.transform.position.z), 1f).setEaseOutCubic().setOnComplete((Action)Disappear);
		UnityEngine.Object.Destroy(base.gameObject, 1.5f);
	}

	private void Disappear()
	{
		LeanTween.scale(base.gameObject, Vector3.zero, 0.5f);
	}
}
