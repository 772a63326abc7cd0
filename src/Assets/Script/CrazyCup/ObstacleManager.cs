using UnityEngine;

public class ObstacleManager : MonoBehaviour
{
}
