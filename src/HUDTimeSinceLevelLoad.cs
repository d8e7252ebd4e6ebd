/*
 * Shows the time since the current scene loaded and refreshes its Text only when the whole-second
 * count changes. It stops refreshing for good once a game-over or stage-complete global event
 * arrives. Visibility follows the static show flag, which Awake sets from whether the game runs in
 * the editor and the "timer" command flips for every instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDTimeSinceLevelLoad : MonoBehaviour
{
    static bool show = false;

    [SerializeField]
    Text text;

    /// <summary>
    /// Holds the whole seconds last shown; for example, at 3.7s it stores 3 and the text next
    /// changes when 4 is reached.
    /// </summary>
    int lastTime = -1;
    bool shouldUpdate = true;

    void Awake()
    {
        // Because show is static, each instance's Awake resets it, discarding an earlier toggle.
        show = Application.isEditor;
        shouldUpdate = true;
        UpdateActiveState();
        UpdateText();

        Briralio.EventManager.AddGlobalListener<Briralio.GameOverEvent>(HandleGameOverEvent);
        Briralio.EventManager.AddGlobalListener<Briralio.StageCompleteEvent>(HandleStageClearEvent);
    }

    void OnDestroy()
    {
        Briralio.EventManager.RemoveGlobalListener<Briralio.GameOverEvent>(HandleGameOverEvent);
        Briralio.EventManager.RemoveGlobalListener<Briralio.StageCompleteEvent>(HandleStageClearEvent);
    }

    void Update()
    {
        // Optimization
        if (!shouldUpdate) return;

        if ((int)Time.timeSinceLevelLoad != lastTime)
        {
            UpdateText();
        }
    }

    void UpdateText()
    {
        lastTime = (int)Time.timeSinceLevelLoad;
        string displayText = Time.timeSinceLevelLoad.ToTimeDisplay();
        text.text = displayText;
    }

    void UpdateActiveState()
    {
        // Turning the component off also hides its Text through OnDisable.
        enabled = show;
    }

    void OnEnable()
    {
        if (text) text.enabled = true;
    }

    void OnDisable()
    {
        if (text) text.enabled = false;
    }

    void HandleGameOverEvent(Briralio.GameEvent e)
    {
        shouldUpdate = false;
    }

    void HandleStageClearEvent(Briralio.GameEvent e)
    {
        shouldUpdate = false;
    }

    [CUDLR.Command("timer", "toggle level timer display", true)]
    public static void ToggleHUDs()
    {
        show = !show;
        HUDTimeSinceLevelLoad[] instances = GameObject.FindObjectsOfType<HUDTimeSinceLevelLoad>();
        foreach (var obj in instances)
        {
            obj.UpdateActiveState();
        }
        CUDLR.Console.Log("<color=green>Level timer HUD now " + (show ? "ON" : "OFF") + "</color>");
    }
}
