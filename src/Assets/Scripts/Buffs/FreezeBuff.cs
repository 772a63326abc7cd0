/*
 * Gives a freeze pickup. When a ball-tagged collider enters its trigger, it plays a sound,
 * disables its collider, starts FlayingAway, which destroys the object on completion, and raises
 * the static freezeBuffCollision notification. Awake moves it to the Player sorting layer in
 * zombie mode, and Update then orders it by height each frame. Start chains Appearance into a
 * looping Idle and enables the renderer after 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class FreezeBuff : MonoBehaviour
{
	public delegate void FreezeBuffCollision();
	public static FreezeBuffCollision freezeBuffCollision;
	
	private SkeletonAnimation skeleton;
	private MeshRenderer rend;

	private void Awake()
	{
		rend = GetComponent<MeshRenderer>();
		
		if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
		{
			rend.sortingLayerName = "Player";
		}
	}
	
	private void Update()
	{
		if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
		{
			var order = Mathf.RoundToInt((transform.position.y - NewCameraController.sortingOrderStaicPos) * 100) * -1;
			rend.sortingOrder = order;
		}
	}

	// Use this for initialization
	void Start () 
	{
		skeleton = GetComponent<SkeletonAnimation>();
		skeleton.state.SetAnimation(0, "Appearance", false).Complete += delegate 
		{
			skeleton.state.SetAnimation(0, "Idle", true);
				
		};	
		
		StartCoroutine(DelayView());
	}

	IEnumerator DelayView()
	{
		yield return new WaitForSeconds(0.1f);
		
		rend.enabled = true;
	}
	
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("Ball"))
		{
			AkSoundEngine.PostEvent("Play_FreezePickUp", gameObject);
			
			// Turning the collider off means only the first ball contact triggers the pickup.
			GetComponent<Collider2D>().enabled = false;
			
			skeleton.state.SetAnimation(0, "FlayingAway", false).Complete += delegate 
			{
				Destroy(gameObject);
			};
			
			// Subscribers are notified in the same frame as the pickup, while the object still
			// exists.
			if(freezeBuffCollision != null)
				freezeBuffCollision();
		}
	}
}
