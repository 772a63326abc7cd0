/*
 * Holds scene references for one match row: each team's name, score, flag and highlight, plus the
 * stage number the row belongs to.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GameView : MonoBehaviour
{
    public TextMeshProUGUI team1Name;
    public TextMeshProUGUI team1Score;
    public TextMeshProUGUI team2Name;
    public TextMeshProUGUI team2Score;
    public Image playerHighLight1;
    public Image playerHighLight2;
    public int stage;

    public Image team1Flag;
    public Image team2Flag;
}
