/*
 * Turns any ball entering this bottom trigger back upward at GameManagers.instance.ballSpeed,
 * clears the shared IsEnemyBall flag and invokes the ballCollisionWall callback when one is set;
 * inactive balls are re-tagged as active first.
 */
using UnityEngine;

public class BottomWallController : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ball" || other.tag == "BallClone")
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                GameManagers.instance.IsEnemyBall = false;
                Rigidbody2D rb = other.gameObject.GetComponent<Rigidbody2D>();
                // Keeps only the sign of horizontal motion: x of 3 becomes 1, (1,1) normalizes to
                // about (0.707, 0.707), then scales by ballSpeed; x of exactly 0 becomes -1.
                rb.velocity = new Vector2(rb.velocity.x > 0 ? 1 : -1, 1).normalized * GameManagers.instance.ballSpeed;
                if (GameManagers.ballCollisionWall != null)
                {
                    GameManagers.ballCollisionWall();
                }
            }
            else
            {
                GameManagers.instance.IsEnemyBall = false;
                // Normalizing makes the speed equal ballSpeed whatever x CSRandom.Range returns,
                // since y stays 1.
                other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(CSRandom.Range(-1, 1), 1).normalized * GameManagers.instance.ballSpeed;
                if (GameManagers.ballCollisionWall != null)
                {
                    GameManagers.ballCollisionWall();
                }
            }
        }
        if (other.tag == "BallInactive")
        {
            // This runs after the Ball check, so the ball relaunches once here and takes the Ball
            // branch on later hits.
            other.tag = "Ball";
            GameManagers.instance.IsEnemyBall = false;
            other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(CSRandom.Range(-1, 1), 1).normalized * GameManagers.instance.ballSpeed;
            if (GameManagers.ballCollisionWall != null)
            {
                GameManagers.ballCollisionWall();
            }
        }
    }
}
