/*
 * Moves the camera up by one field part of partSize units over moveTime with a linear DOTween
 * tween, keeping isMovingCamera true until the tween completes. moveGate is raised as the move
 * starts so listeners can shift the gate and team with it. Awake resets the static moving flag and
 * records the starting y in sortingOrderStaicPos.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class NewCameraController : MonoBehaviour
{
    public delegate void MoveGate();

    public static float sortingOrderStaicPos;
    public static bool isMovingCamera;
    public static MoveGate moveGate;
    public static List<NEEnemyPass> configPasses = new List<NEEnemyPass>();

    private const float partSize = 9.48f;

    [SerializeField] private float moveTime = 0.5f;

    void Awake()
    {
        isMovingCamera = false;
        // Records the camera's y from before any move.
        sortingOrderStaicPos = transform.position.y;
    }

    // The camera, with the player's gate and team under it, climbs one part of the field.
    public void MoveToNextPart()
    {
        isMovingCamera = true;
        // The target comes from the current position, so a call during a tween starts a new move
        // from wherever the camera is.
        transform.DOMove(transform.position + new Vector3(0, partSize, 0), moveTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            isMovingCamera = false;
        });

        // Raised as the tween begins, not when it ends.
        if (moveGate != null)
            moveGate();
    }
}
