/*
 * Makes a bomb pickup that clears everything around it when a ball-tagged collider enters its
 * trigger. Bots on layer 10 that are found in the shared GameManagers bot list are announced,
 * disabled, animated out, destroyed and removed from that list. Obstacles break and are destroyed,
 * and zombies are passed to the static bombDamage delegate. Start chains an appearance animation
 * into a looping idle and switches the renderer on after 0.1 seconds. In zombie mode, Update
 * re-sorts the sprite every frame by its height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Bomb : MonoBehaviour
{
	[SerializeField] private GameObject explosion;
	/// <summary>
	/// Radius, in world units, of the circle queried for targets when the bomb goes off; the
	/// default is 2.
	/// </summary>
	[SerializeField] private float radius = 2;
	
	private SkeletonAnimation skeleton;
	private MeshRenderer rend;
	
	
	public delegate void BombDamage(GameObject go);
	public delegate void RemoveBot(GameObject go);
	
	public static RemoveBot botRemoved;
	public static BombDamage bombDamage;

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
			// Lower objects draw in front. With a reference of 0, y = 1.234 gives 123.4, which
			// rounds to 123, for order -123; y = -1 gives order 100.
			var order = Mathf.RoundToInt((transform.position.y - NewCameraController.sortingOrderStaicPos) * 100) * -1;
			rend.sortingOrder = order;
		}
	}

	// Use this for initialization
	void Start () 
	{
		skeleton = GetComponent<SkeletonAnimation>();
		// Complete fires once the one-shot Appearance clip ends, and then Idle loops on the same
		// track.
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
			AkSoundEngine.PostEvent("Play_Bomb", gameObject);
			
			skeleton.state.SetAnimation(0, "FlayingAway", false);
			

			// Every collider inside the circle is returned, including the bomb's own collider and
			// the ball.
			Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, radius);
			
			if (colls.Length > 0)
			{
				for (int i = 0; i < colls.Length; i++)
				{
					
					if (colls[i].gameObject.layer == 10)
					{
						// Bots are matched by GameObject name, so if two bots share a name, the
						// first one in the list is the one taken.
						var botRemove = GameManagers.instance.listBots.FindIndex(x => x.name == colls[i].name);

						if (botRemove != -1)
						{
							// Subscribers are told about the bot before its collider is disabled
							// and its destruction is scheduled.
							if (botRemoved != null)
								botRemoved(colls[i].gameObject);
							
							GameManagers.instance.listBots[botRemove].GetComponent<Collider2D>().enabled = false;
									
							GameManagers.instance.listBots[botRemove].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Disappearing", false);

							var freezeBuff = GameManagers.instance.listBots[botRemove].transform.Find("FreezeBuff");

							if (freezeBuff != null && freezeBuff.GetComponent<SkeletonAnimation>() != null && freezeBuff.GetComponent<SkeletonAnimation>().state != null)
							{
								freezeBuff.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Boom", false);
							}
							Debug.Log(freezeBuff);
							
							// Destruction waits 0.533 seconds so that Disappearing can play. The
							// list entry is removed at once, so if the same bot has another
							// collider later in colls, FindIndex returns -1 for it.
							Destroy(GameManagers.instance.listBots[botRemove], 0.533f);

							GameManagers.instance.listBots.RemoveAt(botRemove);
						}
					}
					
					
					// This tag check runs for every collider, whether or not the layer check above
					// matched it.
					if (colls[i].CompareTag("Obstacle"))
					{
						GameObject obst = colls[i].gameObject;
						
						obst.GetComponent<BoxCollider2D>().enabled = false;
						
						obst.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Broken", false).Complete += delegate 
						{
							Destroy(obst);
						
						};						
					}
					else if (colls[i].CompareTag("Zombie"))
					{
						// Each zombie collider in range is handed to bombDamage subscribers.
						bombDamage(colls[i].gameObject);
					}
				}
			}

			// Disabling the bomb's own collider stops a second ball from setting it off again. The
			// one-second destroy delay leaves time for the explosion object to show.
			GetComponent<Collider2D>().enabled = false;
			
			explosion.SetActive(true);
			
			Destroy(gameObject, 1);
		}
	}
}
