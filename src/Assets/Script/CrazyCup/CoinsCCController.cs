/*
 * Spawns a coin for a bot slot at the world origin with a chance of coinsProbability percent,
 * reached through the static instance that Awake sets.
 */
using UnityEngine;

public class CoinsCCController : MonoBehaviour
{
    public static CoinsCCController instance;

    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private int coinsProbability = 30;

    void Awake()
    {
        instance = this;
    }

    // A coin for a bot slot, now and then.
    public GameObject GetCoins()
    {
        // Range(0, 100) gives 0 to 99, so 30 means a 30% chance, 0 means never and 100 or more
        // means always.
        if (Random.Range(0, 100) >= coinsProbability) return null;
        return Instantiate(coinPrefab, Vector3.zero, Quaternion.identity);
    }
}
