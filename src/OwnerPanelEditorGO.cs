/*
 * Hides the editor's tooltip and this panel on the first late update in which the mouse is outside
 * the panel's rectangle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OwnerPanelEditorGO : MonoBehaviour {

    private RectTransform rectTransform;

	void Start () {
        rectTransform = gameObject.GetComponent<RectTransform>();
	}

    private void LateUpdate()
    {
        var localMousePosition = rectTransform.InverseTransformPoint(Input.mousePosition);
        if (!rectTransform.rect.Contains(localMousePosition))
        {
            MapEditorGO.instance.tooltip.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
