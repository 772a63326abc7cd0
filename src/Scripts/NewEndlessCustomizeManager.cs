/*
 * Keeps the inspector's ball sprites and finds one by name; other code reaches it through the
 * static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewEndlessCustomizeManager : MonoBehaviour
{
    public static NewEndlessCustomizeManager instance;

    [SerializeField] private List<Sprite> ballSprites = new List<Sprite>();

    void Awake()
    {
        instance = this;
    }

    public Sprite GetSpriteBall(string ballId)
    {
        // This gives null when no sprite's name equals ballId, and the first sprite in the list
        // when several share that name.
        return ballSprites.Find(s => s.name == ballId);
    }
}
