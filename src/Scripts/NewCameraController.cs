using System.Collections.Generic;
using UnityEngine;

public class NewCameraController : MonoBehaviour
{
    public delegate void MoveGate();

    public static float sortingOrderStaicPos;
    public static bool isMovingCamera;
    public static MoveGate moveGate;
    public static List<NEEnemyPass> configPasses = new List<NEEnemyPass>();
}
