/*
 * Draws an obstacle layout for the current stage and then answers, for each bot slot, the prefab
 * whose name equals the obstacle text there. levelStage / 3 picks the level and levelStage % 3 the
 * low, middle or hard config list; each config turns into a place-to-obstacle map, and one map
 * chosen at random fills obstaclesByPlace. GetObstacle is only meaningful after
 * GetRandomConfObstacle has run; until then every slot is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleManager : MonoBehaviour
{
    [SerializeField] private List<GameObject> obstaclePrefabs = new List<GameObject>();

    private readonly Dictionary<int, string> obstaclesByPlace = new Dictionary<int, string>();

    // Draws one of the level's obstacle layouts: low, middle or hard by the stage (levelStage % 3).
    public void GetRandomConfObstacle()
    {
        // Cleared first, so an empty config list leaves every slot without an obstacle.
        obstaclesByPlace.Clear();
        int levelStage = MainRoot.Instance.userConfig.levelStage;
        int level = levelStage / 3;
        List<Dictionary<int, string>> layouts = new List<Dictionary<int, string>>();
        switch (levelStage % 3)
        {
            case 0:
                ServiceXML.Instance.GetObstacleLow(level).ForEach(c => layouts.Add(Layout(c.typeObstacle.ConvertAll(o => o.place), c.typeObstacle.ConvertAll(o => o.obstacle))));
                break;
            case 1:
                ServiceXML.Instance.GetObstacleMiddle(level).ForEach(c => layouts.Add(Layout(c.typeObstacle.ConvertAll(o => o.place), c.typeObstacle.ConvertAll(o => o.obstacle))));
                break;
            default:
                ServiceXML.Instance.GetObstacleHard(level).ForEach(c => layouts.Add(Layout(c.typeObstacle.ConvertAll(o => o.place), c.typeObstacle.ConvertAll(o => o.obstacle))));
                break;
        }
        // No configs for this level and difficulty: the slots stay empty.
        if (layouts.Count == 0) return;
        foreach (var pair in layouts[Random.Range(0, layouts.Count)])
            obstaclesByPlace[pair.Key] = pair.Value;
    }

    /// <summary>
    /// Pairs places and obstacles by index, so obstacles must have at least as many items as
    /// places; a duplicated place keeps the later obstacle.
    /// </summary>
    private static Dictionary<int, string> Layout(List<int> places, List<string> obstacles)
    {
        Dictionary<int, string> layout = new Dictionary<int, string>();
        for (int i = 0; i < places.Count; i++)
            layout[places[i]] = obstacles[i];
        return layout;
    }

    // The obstacle prefab for bot slot index, or null.
    public GameObject GetObstacle(int index)
    {
        string obstacle;
        if (!obstaclesByPlace.TryGetValue(index, out obstacle)) return null;
        // Null when no prefab's name matches the drawn text.
        return obstaclePrefabs.Find(p => p.name == obstacle);
    }
}
