/*
 * Plays the "Explosion" animation on spawn, then destroys its object one second later.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public Animator Animator;
    
    void Start()
    {
        Destroy(gameObject, 1.0f);
        Animator.Play("Explosion");
    }
}
