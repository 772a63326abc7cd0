using UnityEngine;

public class NEManager : MonoBehaviour
{
    public delegate void StartRoundLoad();

    public static StartRoundLoad StartRoundGame;
}
