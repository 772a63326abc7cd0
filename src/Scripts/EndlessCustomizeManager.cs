/*
 * Finds inspector-assigned sprites by name: a ball sprite by its id, field sprites by the id plus
 * "Top" or "Middle"; the scene's instance is set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessCustomizeManager : MonoBehaviour
{
    public static EndlessCustomizeManager instance;

    [SerializeField] private List<Sprite> ballSprites = new List<Sprite>();
    [SerializeField] private List<Sprite> fieldSprites = new List<Sprite>();

    void Awake()
    {
        instance = this;
    }

    public Sprite GetSpriteBall(string ballId)
    {
        // Null when no sprite has that name; with duplicates, the first in the list wins.
        return ballSprites.Find(s => s.name == ballId);
    }

    public Sprite GetTopFieldSprite(string fieldId)
    {
        // A field id F looks for a sprite named "FTop".
        return fieldSprites.Find(s => s.name == fieldId + "Top");
    }

    public Sprite GetMiddleFieldSprite(string fieldId)
    {
        return fieldSprites.Find(s => s.name == fieldId + "Middle");
    }
}
