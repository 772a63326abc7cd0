/*
 * Draws a buff layout for the current stage and then answers, for each bot slot, the prefab whose
 * name equals the buff text at that slot. levelStage / 3 gives the level and levelStage % 3 picks
 * the low, middle or hard list from ServiceXML; each config becomes its own place-to-buff map, and
 * one map drawn at random is copied into buffsByPlace. GetRandomConfBuff has to run before
 * GetBuff, or every slot answers null.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffManager : MonoBehaviour
{
    [SerializeField] private List<GameObject> buffPrefabs = new List<GameObject>();

    /// <summary>
    /// Keyed by slot place; only GetRandomConfBuff fills it, and only from a single drawn layout.
    /// </summary>
    private readonly Dictionary<int, string> buffsByPlace = new Dictionary<int, string>();

    // Draws one of the level's buff layouts: low, middle or hard by the stage (levelStage % 3).
    public void GetRandomConfBuff()
    {
        // Cleared first, so a stage with no configs leaves no buffs from an earlier draw.
        buffsByPlace.Clear();
        int levelStage = MainRoot.Instance.userConfig.levelStage;
        // Example: levelStage 7 gives level 2, and 7 % 3 = 1 selects the middle list.
        int level = levelStage / 3;
        List<Dictionary<int, string>> layouts = new List<Dictionary<int, string>>();
        switch (levelStage % 3)
        {
            case 0:
                ServiceXML.Instance.GetBuffLow(level).ForEach(c => layouts.Add(Layout(c.typeBuff.ConvertAll(b => b.place), c.typeBuff.ConvertAll(b => b.buff))));
                break;
            case 1:
                ServiceXML.Instance.GetBuffMiddle(level).ForEach(c => layouts.Add(Layout(c.typeBuff.ConvertAll(b => b.place), c.typeBuff.ConvertAll(b => b.buff))));
                break;
            default:
                ServiceXML.Instance.GetBuffHard(level).ForEach(c => layouts.Add(Layout(c.typeBuff.ConvertAll(b => b.place), c.typeBuff.ConvertAll(b => b.buff))));
                break;
        }
        if (layouts.Count == 0) return;
        // The integer Random.Range excludes its upper end, so the index runs from 0 to Count - 1.
        foreach (var pair in layouts[Random.Range(0, layouts.Count)])
            buffsByPlace[pair.Key] = pair.Value;
    }

    /// <summary>
    /// Places and buffs are paired by index, so buffs must be at least as long as places; a
    /// repeated place keeps its last buff.
    /// </summary>
    private static Dictionary<int, string> Layout(List<int> places, List<string> buffs)
    {
        Dictionary<int, string> layout = new Dictionary<int, string>();
        for (int i = 0; i < places.Count; i++)
            layout[places[i]] = buffs[i];
        return layout;
    }

    // The buff prefab for bot slot index, or null.
    public GameObject GetBuff(int index)
    {
        string buff;
        if (!buffsByPlace.TryGetValue(index, out buff)) return null;
        // Find answers null when no prefab carries that name.
        return buffPrefabs.Find(p => p.name == buff);
    }
}
