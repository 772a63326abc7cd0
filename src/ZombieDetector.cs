/*
 * Places itself below the camera's view, loops a bobbing tween on a head and an arrow, and shows a
 * notification while zombie-tagged colliders overlap its trigger. A counter tracks the overlapping
 * zombies so the notification turns on at the first entry and off when the last one leaves.
 * RaycastZombies rechecks the area with a box cast and corrects that state; it relies on
 * boxCollider, which Start assigns.
 */
using UnityEngine;
using DG.Tweening;

public class ZombieDetector : MonoBehaviour
{
    public GameObject notification;
    public RectTransform arrow;
    public RectTransform head;
    private int zombies;
    private BoxCollider2D boxCollider;

    private void Start()
    {
        // The offset grows with the zoom: an orthographic size of 5 gives a local y of -55.
        transform.localPosition = new Vector3(0, -50 - Camera.main.orthographicSize, 0);
        Animate1();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    private void Animate1()
    {
        // Animate1 and Animate2 call each other through the head-scale tween's OnComplete, so the
        // 0.4 second bob repeats without end.
        head.DOScale(1.18f, 0.4f).SetEase(Ease.InOutSine).OnComplete(Animate2);
        arrow.DOAnchorPos(new Vector2(0, -100f), 0.4f).SetEase(Ease.InOutSine);
        head.DOAnchorPos(new Vector2(0, -10f), 0.4f).SetEase(Ease.InOutSine);
    }

    private void Animate2()
    {
        head.DOScale(1f, 0.4f).SetEase(Ease.OutSine).OnComplete(Animate1);
        arrow.DOAnchorPos(new Vector2(0, -80f), 0.4f).SetEase(Ease.OutSine);
        head.DOAnchorPos(new Vector2(0, 0), 0.4f).SetEase(Ease.OutSine);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Zombie"))
        {
            zombies++;
            // Only the change from zero to one zombie shows the notification and plays the moan,
            // so further zombies do not repeat it; the sound also needs the game to be started.
            if (zombies == 1)
            {
                notification.SetActive(true);
                if (GameManagers.instance.IsStartGame)
                    AkSoundEngine.PostEvent("ZombieMoan", gameObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Zombie"))
        {
            zombies--;
            if (zombies == 0)
            {
                notification.SetActive(false);
            }
        }
    }

    public void RaycastZombies()
    {
        bool found = false;
        // The box matches the collider's size but is centred on the transform's position.
        RaycastHit2D[] raycastHit2D = Physics2D.BoxCastAll(transform.position, boxCollider.size, 0, transform.forward);
        foreach (RaycastHit2D raycastHit in raycastHit2D)
        {
            if (raycastHit.transform.tag == "Zombie")
            {
                found = true;
            }
        }

        // With no zombie hit the counter is reset to zero; when one is found the counter is left
        // as it is.
        if (!found)
        {
            zombies = 0;
            notification.SetActive(false);
        }
        else
        {
            notification.SetActive(true);
        }
    }
}
