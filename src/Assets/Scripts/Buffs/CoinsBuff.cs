/*
 * Gives a coin pickup that, when a ball-tagged collider enters its trigger, adds corrency to the
 * user's soft currency, plays a sound and raises the static coinBuffCollision notification. It
 * then removes itself when the FlayingAway animation completes. Start caches the skeleton and
 * collider, plays appearance-then-idle and switches the renderer on after 0.1 seconds. In zombie
 * mode, Update sets the sorting order from the object's height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class CoinsBuff : MonoBehaviour
{
	/// <summary>
	/// Amount added to soft currency per pickup; the default is 3.
	/// </summary>
	[SerializeField] private int corrency = 3;
	
	private Collider2D coll;
	private SkeletonAnimation skeleton;
	private MeshRenderer rend;

	public delegate void CoinBuffCollision();

	public static CoinBuffCollision coinBuffCollision;
	
	private void Awake()
	{
		rend = GetComponent<MeshRenderer>();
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
	void Start () {
		
		skeleton = GetComponent<SkeletonAnimation>();

		coll = GetComponent<Collider2D>();
		
		StartAnimation();
		
		StartCoroutine(DelayView());
	}

	IEnumerator DelayView()
	{
		yield return new WaitForSeconds(0.1f);
		
		rend.enabled = true;
	}

	void StartAnimation()
	{
		skeleton.state.SetAnimation(0, "Appearance", false).Complete += delegate 
		{
			skeleton.state.SetAnimation(0, "Idle", true);
				
		};		
	}
	
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("Ball"))
		{
			// The collider goes off first, so a second ball contact during FlayingAway cannot
			// award the coins twice.
			coll.enabled = false;
			
			MainRoot.Instance.userConfig.softCurrency += corrency;

			AkSoundEngine.PostEvent("Coin", gameObject);
			
			// The notification is null-checked, so it is skipped when nothing has subscribed.
			if(coinBuffCollision != null)
				coinBuffCollision();
			
			
			skeleton.state.SetAnimation(0, "FlayingAway", false).Complete += delegate 
			{
				Destroy(gameObject);
					
			};				
		}
	}
}
