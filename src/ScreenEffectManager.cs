using UnityEngine;
using UnityEngine.UI;

using static telvivik.fluffyfall.game.ScoreSteps;

/// <summary>
/// Tints the screen-effect material from a ScoreStep and remembers the last one so a pause tint can
/// be undone.
/// </summary>
public class ScreenEffectManager : MonoBehaviour
{
    public RawImage rawImage;
    private ScoreStep currentStep;

    public void Set(ScoreStep data)
    {
        rawImage.material.SetColor("_TintColor", data.ps2Color);
        this.currentStep = data;
    }

    /// <summary>
    /// Applies the pause tint but keeps currentStep, so a later Resume reapplies the step that was
    /// active before.
    /// </summary>
    public void Pause(ScoreStep pauseValue)
    {
        rawImage.material.SetColor("_TintColor", pauseValue.ps2Color);
    }

    public void Resume()
    {
        Set(currentStep);
    }

}
