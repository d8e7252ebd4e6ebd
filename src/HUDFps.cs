/*
 * Shows frame-rate figures on UI Text labels. Each Update samples the unscaled frame time into a
 * ring buffer of frameRange ints, then recomputes the average, highest and lowest across the whole
 * buffer. It writes these to the labels and colours each one by the first matching coloring entry.
 * showFPS is static, so the "fps" command switches every instance at once through
 * UpdateActiveState.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDFps : MonoBehaviour
{
    public static bool showFPS = true;

    public int FPS { get; private set; }
    public int AverageFPS { get; private set; }
    public int HighestFPS { get; private set; }
    public int LowestFPS { get; private set; }

    [System.Serializable]
    private struct FPSColor
    {
        public Color color;
        public int minimumFPS;
    }

    [SerializeField]
    private FPSColor[] coloring;

    /// <summary>
    /// Values of 0 or below become 1, and changing this at runtime rebuilds the buffer on the next
    /// Update.
    /// </summary>
    public int frameRange = 60;

    int[] fpsBuffer;
    int fpsBufferIndex;

    public Text highFPSText;
    public Text averageFPSText;
    public Text lowFPSText;

    float timeleft;
    float fps;

    string formatString;

    void InitializeBuffer()
    {
        if (frameRange <= 0)
        {
            frameRange = 1;
        }
        // The new buffer starts as zeros, so until it fills, the lowest reads 0 and the average is
        // pulled down.
        fpsBuffer = new int[frameRange];
        fpsBufferIndex = 0;
    }

    public void UpdateActiveState()
    {
        enabled = showFPS;
        averageFPSText.enabled = showFPS;
        if (highFPSText) highFPSText.enabled = showFPS;
        if (lowFPSText) lowFPSText.enabled = showFPS;
    }

    void Start()
    {
        // This resets the shared flag from the build type each time an instance starts, overriding
        // an earlier toggle.
        showFPS = Application.isEditor || Debug.isDebugBuild;
        UpdateActiveState();

        if (!averageFPSText)
        {
            Debug.Log("UtilityFramesPerSecond needs a Text component!");
            enabled = false;
            return;
        }
    }

    void SubscribeEvents(bool shouldSubscribe)
    {
    }

    void Display(Text label, int fps)
    {
        label.text = fps.ToString();
        for (int i = 0; i < coloring.Length; i++)
        {
            if (fps >= coloring[i].minimumFPS)
            {
                label.color = coloring[i].color;
                break;
            }
        }
    }

    void Update()
    {
        if (fpsBuffer == null || fpsBuffer.Length != frameRange) InitializeBuffer();
        UpdateBuffer();
        CalculateFPS();
        // Clamping the frame time at 0.001s caps readings at 1000.
        FPS = (int)(1f / Mathf.Max(Time.unscaledDeltaTime, 0.001f));
        Display(averageFPSText, AverageFPS);
        if (highFPSText) Display(highFPSText, HighestFPS);
        if (lowFPSText) Display(lowFPSText, LowestFPS);
    }

    void CalculateFPS()
    {
        int sum = 0;
        int highest = 0;
        int lowest = int.MaxValue;
        for (int i = frameRange - 1; i >= 0; i--)
        {
            int fps = fpsBuffer[i];
            sum += fps;
            if (fps > highest)
            {
                highest = fps;
            }
            if (fps < lowest)
            {
                lowest = fps;
            }
        }
        // Integer division truncates; for example, 60 samples summing to 3590 give an average of
        // 59.
        AverageFPS = sum / frameRange;
        HighestFPS = highest;
        LowestFPS = lowest;
    }

    void UpdateBuffer()
    {
        // For example, a 0.016s frame stores 62.
        fpsBuffer[fpsBufferIndex++] = (int)(1f / Mathf.Max(Time.unscaledDeltaTime, 0.001f));
        if (fpsBufferIndex >= frameRange)
        {
            fpsBufferIndex = 0;
        }
    }

    [CUDLR.Command("fps", "toggle fps displays", true)]
    public static void ToggleFPSHUDs()
    {
        showFPS = !showFPS;
        HUDFps[] instances = GameObject.FindObjectsOfType<HUDFps>();
        foreach (var obj in instances)
        {
            obj.UpdateActiveState();
        }
        CUDLR.Console.Log("<color=green>FPS UI now " + (showFPS ? "ON" : "OFF") + "</color>");
    }

    void OnEnable()
    {
        SubscribeEvents(true);
    }

    void OnDisable()
    {
        SubscribeEvents(false);
    }
}
