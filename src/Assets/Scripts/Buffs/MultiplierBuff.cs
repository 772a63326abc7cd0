/*
 * Splits a ball into three. On the first ball-tagged contact it spawns two ballPrefab copies at
 * the ball's position, gives each a destroy timer, starts them and sends them to opposite sides.
 * Each copy gets half the original horizontal speed and the same vertical speed. The pickup then
 * plays FlayingAway and is destroyed when that completes or after 0.6 seconds, whichever happens
 * first. Zombie-mode sorting follows the same height rule as the other pickups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class MultiplierBuff : MonoBehaviour
{
	public delegate void SpeedUpBuffCollision();
	public static SpeedUpBuffCollision speedUpBuffCollision;
	
	/// <summary>
	/// The prefab must carry a BallController, which is fetched from each clone.
	/// </summary>
	public GameObject ballPrefab;
	
	private SkeletonAnimation skeleton;
	/// <summary>
	/// Set on the first ball contact; later contacts before destruction are ignored, because the
	/// collider stays enabled.
	/// </summary>
	private bool used = false;
	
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
		if (collision.CompareTag("Ball") && !used)
		{
			used = true;
			
			var clone1 = Instantiate(ballPrefab, collision.transform.position, Quaternion.identity);
			var clone2 = Instantiate(ballPrefab, collision.transform.position, Quaternion.identity);
			
			var ball1 = clone1.GetComponent<BallController>();
			var ball2 = clone2.GetComponent<BallController>();
			// The ball that touched the pickup keeps its own velocity, which serves only as the
			// source for the copies.
			var main = collision.GetComponent<BallController>();
			
			ball1.SetDestroyTimer();
			ball2.SetDestroyTimer();
			
			ball1.CallStart();
			ball2.CallStart();
			
			// Example: if the main velocity is (4, 6), ball1 gets (2, 6) and ball2 gets (-2, 6).
			ball1.SetVelocity(new Vector2(main.GetVelocity().x * 0.5f,main.GetVelocity().y));
			ball2.SetVelocity(new Vector2(main.GetVelocity().x * -0.5f,main.GetVelocity().y));
			
			
			
			skeleton.state.SetAnimation(0, "FlayingAway", false).Complete += delegate 
			{
				Destroy(gameObject);
					
			};
			
			// Destroys the pickup after 0.6 seconds even if the FlayingAway Complete callback has
			// not fired yet.
			StartCoroutine(DestroyDelay());
		}
	}

	private IEnumerator DestroyDelay()
	{
		yield return new WaitForSeconds(0.6f);
		Destroy(this.gameObject);
	}
}
