/*
 * Drives one message popup in two modes: a message with an OK button and an optional close
 * callback, or a question with Yes and No callbacks. Each open hides the other mode's buttons,
 * rewires the visible ones, sets the text and activates the popup's own GameObject. Every close
 * deactivates it, and OnDisable then strips all button listeners, so each open must add them
 * again. isOpened lets a popup opened before its first Awake stay visible instead of being hidden
 * there.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The popup's own GameObject is the panel: it is hidden until Open or OpenQuestion shows it.
public class PopUpUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI messageTxt;
    [SerializeField]
    private Button okBtn;
    [SerializeField]
    private Button yesBtn;
    [SerializeField]
    private Button noBtn;

    /// <summary>
    /// Set by Show before activation, so an Awake triggered by that activation does not hide the
    /// popup again.
    /// </summary>
    private bool isOpened;
    /// <summary>
    /// Kept outside the listener so No can also be called directly and still reach the caller's
    /// callback.
    /// </summary>
    private Action noCallback;

    private void Awake()
    {
        if (!isOpened)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on every Close, since Close deactivates the object; listeners never survive from one
    /// opening to the next.
    /// </summary>
    private void OnDisable()
    {
        okBtn.onClick.RemoveAllListeners();
        yesBtn.onClick.RemoveAllListeners();
        noBtn.onClick.RemoveAllListeners();
    }

    public void Open(string text, Action onClose = null)
    {
        // Clears a No callback left over from an earlier question.
        noCallback = null;
        okBtn.gameObject.SetActive(true);
        yesBtn.gameObject.SetActive(false);
        noBtn.gameObject.SetActive(false);

        okBtn.onClick.RemoveAllListeners();
        okBtn.onClick.AddListener(() =>
        {
            // Closing before the callback lets onClose open the popup again without it being
            // hidden straight afterwards.
            Close();
            if (onClose != null)
            {
                onClose();
            }
        });

        Show(text);
    }

    public void OpenQuestion(string text, Action onYes, Action onNo = null)
    {
        noCallback = onNo;
        okBtn.gameObject.SetActive(false);
        yesBtn.gameObject.SetActive(true);
        noBtn.gameObject.SetActive(true);

        yesBtn.onClick.RemoveAllListeners();
        yesBtn.onClick.AddListener(() =>
        {
            Close();
            if (onYes != null)
            {
                onYes();
            }
        });
        noBtn.onClick.RemoveAllListeners();
        noBtn.onClick.AddListener(No);

        Show(text);
    }

    public void No()
    {
        // The callback is copied first because Close clears noCallback.
        Action callback = noCallback;
        Close();
        if (callback != null)
        {
            callback();
        }
    }

    public void Close()
    {
        isOpened = false;
        noCallback = null;
        gameObject.SetActive(false);
    }

    public bool IsOpen()
    {
        // This reflects the GameObject's active state rather than isOpened.
        return gameObject.activeSelf;
    }

    private void Show(string text)
    {
        // The text is set before activation, so the popup never shows the previous message.
        messageTxt.text = text;
        isOpened = true;
        gameObject.SetActive(true);
    }
}
