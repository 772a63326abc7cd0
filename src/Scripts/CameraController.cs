/*
 * Moves the camera only in y toward the ball's height, clamped to 0 through borderCamPos, at up to
 * speed units per second, unless SetSwitchCam(true) has paused it; the static isMovingCamera tells
 * others whether it moved this frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static bool isMovingCamera;

    [SerializeField] private float speed = 5;
    private bool isSwitchCam;

    // The camera follows the ball up the field, to GameManagers.borderCamPos.
    void LateUpdate()
    {
        // An early return leaves isMovingCamera at its last value.
        if (isSwitchCam || GameManagers.instance == null || GameManagers.instance.ball == null) return;
        // Example: a ball at y 40 with a border of 34 targets 34; a ball below 0 targets 0.
        float target = Mathf.Clamp(GameManagers.instance.ball.transform.position.y, 0, GameManagers.instance.borderCamPos);
        Vector3 pos = transform.position;
        // MoveTowards never overshoots; a speed of 5 at 60 fps moves at most about 0.083 units a
        // frame.
        float y = Vector2.MoveTowards(new Vector2(0, pos.y), new Vector2(0, target), speed * Time.deltaTime).y;
        isMovingCamera = y != pos.y;
        transform.position = new Vector3(pos.x, y, pos.z);
    }

    public void SetSwitchCam(bool value)
    {
        isSwitchCam = value;
    }
}
