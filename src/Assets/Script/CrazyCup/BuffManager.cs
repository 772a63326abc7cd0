using System.Collections.Generic;
using UnityEngine;

public class BuffManager : MonoBehaviour
{
    [SerializeField] private List<GameObject> buffPrefabs = new List<GameObject>();

    private readonly Dictionary<int, string> buffsByPlace = new Dictionary<int, string>();

    // Draws one of the stage's buff layouts (low, middle, hard field by levelStage % 3).
    public void GetRandomConfBuff()
    {
        buffsByPlace.Clear();
        int level = MainRoot.Instance.userConfig.levelStage;
        List<List<TypeBuffLow>> layouts = new List<List<TypeBuffLow>>();
        switch (level % 3)
        {
            case 0:
                ServiceXML.Instance.GetBuffLow(level).ForEach(c => layouts.Add(c.typeBuff));
                break;
            case 1:
                ServiceXML.Instance.GetBuffMiddle(level).ForEach(c => layouts.Add(c.typeBuff.ConvertAll(b => new TypeBuffLow { id = b.id, place = b.place, buff = b.buff })));
                break;
            default:
                ServiceXML.Instance.GetBuffHard(level).ForEach(c => layouts.Add(c.typeBuff.ConvertAll(b => new TypeBuffLow { id = b.id, place = b.place, buff = b.buff })));
                break;
        }
        if (layouts.Count == 0) return;
        foreach (var b in layouts[Random.Range(0, layouts.Count)])
            buffsByPlace[b.place] = b.buff;
    }

    // The buff prefab for bot slot index, or null.
    public GameObject GetBuff(int index)
    {
        string buff;
        if (!buffsByPlace.TryGetValue(index, out buff)) return null;
        return buffPrefabs.Find(p => p.name == buff);
    }
}
