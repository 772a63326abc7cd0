/*
 * Holds the team rows shown for a single group in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GroupView : MonoBehaviour
{
	public List<TeamView> teamViews;
}
