/*
 * Holds scene references used to show a champion team's name, flag and player highlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChampionView : MonoBehaviour {
    
    
    public TextMeshProUGUI teamName;

    public Image playerHighLight;

    public Image flag;
}
