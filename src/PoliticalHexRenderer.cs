/*
 * Draws one hex of the political overlay: Place moves it, and SetSpriteAndColor tints it and picks
 * the normal or occupied sprite.
 */
using UnityEngine;

public class PoliticalHexRenderer : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private Transform _transform;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Sprite _normal_sprite;
    [SerializeField] private Sprite _occupied_sprite;

    private bool _isOccupiedSprite;

    public void Place(Vector3 p_vector3)
    {
        _transform.position = p_vector3;
    }

    public void SetSpriteAndColor(Color p_color, bool p_occupied)
    {
        // The sprite is swapped only when the occupied state changes. A new instance starts with
        // the flag false and keeps its initial sprite until it is first occupied, while the tint
        // is set on every call.
        if (p_occupied)
        {
            if (!_isOccupiedSprite)
            {
                _spriteRenderer.sprite = _occupied_sprite;
            }
            _isOccupiedSprite = true;
        }
        else
        {
            if (_isOccupiedSprite)
            {
                _spriteRenderer.sprite = _normal_sprite;
            }

            _isOccupiedSprite = false;
        }

        _spriteRenderer.color = p_color;
    }
}
