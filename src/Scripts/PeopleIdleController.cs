/*
 * Drives the animations of a group of people: idle at start, scared while any collider tagged
 * Zombie lies in a box above them, and zombie on game over. A Zombie-tagged collider entering this
 * object's trigger raises ZMManager.gameOver once. The isGameOver flag guards that call; GameOver
 * also sets it, and PeopleStart clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PeopleIdleController : MonoBehaviour
{
    [SerializeField] private List<PeopleIdle> people = new List<PeopleIdle>();
    [SerializeField] private Vector2 scareArea = new Vector2(10, 12);
    private bool isGameOver;

    public void PeopleStart()
    {
        isGameOver = false;
        foreach (var man in people)
        {
            man.SetIdleAnimation();
        }
    }

    // A zombie that reaches the fans ends the game.
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Zombie") && !isGameOver)
        {
            isGameOver = true;
            if (ZMManager.gameOver != null)
                ZMManager.gameOver();
        }
    }

    public void RaycastZombies()
    {
        bool found = false;
        // The box's bottom edge sits at this object's position, so with scareArea (10, 12) its
        // center is 6 units above it.
        Vector2 center = (Vector2)transform.position + new Vector2(0, scareArea.y / 2);
        RaycastHit2D[] raycastHit2D = Physics2D.BoxCastAll(center, scareArea, 0, Vector2.zero);
        foreach (RaycastHit2D raycastHit in raycastHit2D)
        {
            if (raycastHit.transform.tag == "Zombie")
            {
                found = true;
            }
        }

        // Every person gets the same animation on each call: scared if any zombie was hit, idle
        // otherwise.
        foreach (var man in people)
        {
            if (found)
                man.SetScareAnimation();
            else
                man.SetIdleAnimation();
        }
    }

    public void GameOver()
    {
        isGameOver = true;
        foreach (var man in people)
        {
            man.SetZombieAnimation();
        }
    }
}
