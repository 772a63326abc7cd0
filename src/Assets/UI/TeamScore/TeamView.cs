/*
 * Groups the UI text labels and images that show one team's name, results, goal difference and
 * points.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class TeamView : MonoBehaviour
{
    public TextMeshProUGUI teamName;
    public TextMeshProUGUI won;
    public TextMeshProUGUI draw;
    public TextMeshProUGUI lost;
    public TextMeshProUGUI goalDifference;
    public TextMeshProUGUI points;
    public Image flag;
    public Image image;
}
