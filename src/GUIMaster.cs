/*
 * Runs the game scene's HUD. It shows health and hunger as whole numbers while saving the exact
 * values to EncryptedPlayerPrefs, and flips a shared pause flag on Escape. Two toggles switch the
 * local player's bloom and colour-correction effects on its first-person and third-person cameras.
 */
using ControlFreak2;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game scene's HUD: health, hunger, the interaction text, the death screen, the pause state
/// and the image-effect toggles.
/// </summary>
public class GUIMaster : MonoBehaviour
{
    /// <summary>
    /// Because this is static, it is shared by all code that reads it, such as CameraController's
    /// Update, and it keeps its value across scene loads.
    /// </summary>
    public static bool isPaused;

    public Image deathScreen;
    public Text interactiveText;
    public Text healthText;
    public Text hungerText;

    public Toggle bloomEffectsToggle;
    public Toggle colorEffectsToggle;

    void Update()
    {
        if (CF2Input.GetKeyDown(KeyCode.Escape))
            isPaused = !isPaused;
    }

    public void UpdateHealth(float health)
    {
        // Mathf.RoundToInt rounds halves to the even number, so a health of 72.5 shows "72" and
        // 73.5 shows "74". The saved value keeps the fraction.
        healthText.text = Mathf.RoundToInt(health).ToString();
        EncryptedPlayerPrefs.SetFloat("Health", health);
    }

    public void UpdateHunger(float hunger)
    {
        hungerText.text = Mathf.RoundToInt(hunger).ToString();
        EncryptedPlayerPrefs.SetFloat("Hunger", hunger);
    }

    public void ResetHealthAndHunger()
    {
        // Both values go through the update methods, so the reset is saved as well as shown.
        UpdateHealth(100);
        UpdateHunger(100);
    }

    public void OnToggleBloomEffects(Toggle toggle)
    {
        foreach (Camera camera in LocalPlayerCameras())
            camera.GetComponent<BloomOptimized>().enabled = toggle.isOn;
    }

    public void OnToggleColorEffects(Toggle toggle)
    {
        foreach (Camera camera in LocalPlayerCameras())
            camera.GetComponent<ColorCorrectionCurves>().enabled = toggle.isOn;
    }

    /// <summary>
    /// With no local player yet, this returns an empty array and the toggles change nothing.
    /// Otherwise it returns the first-person and third-person cameras from the player's
    /// CameraController.
    /// </summary>
    Camera[] LocalPlayerCameras()
    {
        if (PlayerController.Instance == null)
            return new Camera[0];

        CameraController cameraController = PlayerController.Instance.GetComponentInChildren<CameraController>();
        return new Camera[] { cameraController.fpsCamera, cameraController.tpsCamera };
    }
}
