/*
 * Runs an action once after a delay, as a coroutine on the owner; the returned Coroutine can be
 * handed to StopCoroutine, and the action never runs if the owner is destroyed or deactivated
 * first.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CustomInvoke
{
    public static Coroutine Invoke(MonoBehaviour owner, Action action, float delay)
    {
        return owner.StartCoroutine(InvokeAfter(action, delay));
    }

    private static IEnumerator InvokeAfter(Action action, float delay)
    {
        // WaitForSeconds counts scaled time, so a timeScale of 0 holds the action back.
        yield return new WaitForSeconds(delay);
        action();
    }
}
