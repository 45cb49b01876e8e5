using UnityEngine;
using System.Collections;

// Configuration for wheel animation
[System.Serializable]
public class WheelAnimationSettings
{
    public float minSpins = 5f;
    public float maxSpins = 8f;
    public AnimationCurve easeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public bool addRandomOffset = true;
    public float randomOffsetRange = 30f;
}

public class RouletteWheel : MonoBehaviour
{
    [Header("Wheel References")]
    public Transform outerWheel;
    public Transform middleWheel;
    public Transform innerWheel;
    public Transform centerCoin;

    [Header("Spin Settings")]
    public float spinDuration = 7f;
    /// <summary>
    /// Keyframe tangents make the spin start fast and settle to a stop at t = 1.
    /// </summary>
    public AnimationCurve spinCurve = new AnimationCurve(
        new Keyframe(0, 0, 0, 2),
        new Keyframe(1, 1, 0, 0)
    );

    [Header("Wheel Configurations")]
    // Outer wheel (Mandi) - 0 to 9
    public int[] outerNumbers = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 };

    // Middle wheel (Galar) - Special pattern
    public int[] middleNumbers = { 7, 6, 5, 4, 3, 2, 1, 0, 9, 8 };

    // Inner wheel (XValue) - X values
    public int[] innerNumbers = { 1, 2, 1, 3, 1, 4, 1, 5, 1, 6 };

    private GameManager gameManager;
    private GameResult currentResult;
    private bool isSpinning = false;

    public void Initialize(GameManager manager)
    {
        gameManager = manager;
        currentResult = new GameResult { winNumber = 0, xValue = 1 };
    }

    // Starts wheel animation with winning numbers
    public void StartSpin(int winNumber, int xValue, float duration)
    {
        // A new spin is ignored while one is running.
        if (isSpinning) return;

        // A new result each spin: GameManager keeps the earlier ones in its history.
        currentResult = new GameResult { winNumber = winNumber, xValue = xValue };

        StartCoroutine(SpinWheels(duration));
    }

    IEnumerator SpinWheels(float duration)
    {
        isSpinning = true;

        // Convert number to string to split into digits
        string numStr = currentResult.winNumber.ToString("00");
        int outerDigit = int.Parse(numStr[0].ToString());
        int middleDigit = int.Parse(numStr[1].ToString());
        int centerDigit = currentResult.xValue;

        // Calculate target rotations for each wheel
        // Outer: Clockwise, Middle: Counter-clockwise, Inner: Clockwise
        float outerTargetAngle = CalculateTargetAngle(outerDigit, outerNumbers, true);
        float middleTargetAngle = CalculateTargetAngle(middleDigit, middleNumbers, false);
        float innerTargetAngle = CalculateTargetAngle(centerDigit, innerNumbers, true);

        // Store initial rotations
        Vector3 outerInitial = outerWheel.eulerAngles;
        Vector3 middleInitial = middleWheel.eulerAngles;
        Vector3 innerInitial = innerWheel.eulerAngles;

        // Animate wheels
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            float curvedT = spinCurve.Evaluate(t);

            // Apply rotations
            outerWheel.eulerAngles = new Vector3(0, 0,
                Mathf.Lerp(outerInitial.z, outerTargetAngle, curvedT));
            middleWheel.eulerAngles = new Vector3(0, 0,
                Mathf.Lerp(middleInitial.z, middleTargetAngle, curvedT));
            innerWheel.eulerAngles = new Vector3(0, 0,
                Mathf.Lerp(innerInitial.z, innerTargetAngle, curvedT));

            yield return null;
        }

        // Final positions
        outerWheel.eulerAngles = new Vector3(0, 0, outerTargetAngle);
        middleWheel.eulerAngles = new Vector3(0, 0, middleTargetAngle);
        innerWheel.eulerAngles = new Vector3(0, 0, innerTargetAngle);

        isSpinning = false;
    }

    // Calculate target angle for wheel to show specific number
    float CalculateTargetAngle(int targetNumber, int[] numberArray, bool clockwise)
    {
        // A value not on the wheel falls back to slot 0.
        int index = System.Array.IndexOf(numberArray, targetNumber);
        if (index == -1) index = 0;

        // Example: ten slots give 36° each. Outer digit 4 is at index 3, which is 108°. Clockwise
        // gives 2520 − 108 = 2412°, and counter-clockwise gives −2412°.
        float anglePerNumber = 360f / numberArray.Length;
        float targetAngle = index * anglePerNumber;

        // Add extra rotations for dramatic effect
        float spins = 7f * 360f; // 7 full rotations

        if (clockwise)
        {
            return spins - targetAngle;
        }
        else
        {
            return -(spins - targetAngle);
        }
    }

    // Gets current result for display
    public GameResult GetCurrentResult()
    {
        return currentResult;
    }

    // Check if wheels are currently spinning
    public bool IsSpinning()
    {
        return isSpinning;
    }

    // Public method to set specific result
    public void SetResult(int winNumber, int xValue)
    {
        if (isSpinning) return;

        currentResult.winNumber = winNumber;
        currentResult.xValue = xValue;

        // Update wheels to show this result immediately
        SetWheelPositions(winNumber, xValue);
    }

    void SetWheelPositions(int winNumber, int xValue)
    {
        string numStr = winNumber.ToString("00");
        int outerDigit = int.Parse(numStr[0].ToString());
        int middleDigit = int.Parse(numStr[1].ToString());
        int centerDigit = xValue;

        float outerAngle = CalculateStaticAngle(outerDigit, outerNumbers);
        float middleAngle = CalculateStaticAngle(middleDigit, middleNumbers);
        float innerAngle = CalculateStaticAngle(centerDigit, innerNumbers);

        outerWheel.eulerAngles = new Vector3(0, 0, outerAngle);
        // The middle ring is negated here, just as its spin target is, so it shows the same slot.
        middleWheel.eulerAngles = new Vector3(0, 0, -middleAngle);
        innerWheel.eulerAngles = new Vector3(0, 0, innerAngle);
    }

    float CalculateStaticAngle(int number, int[] numberArray)
    {
        int index = System.Array.IndexOf(numberArray, number);
        if (index == -1) index = 0;

        float anglePerNumber = 360f / numberArray.Length;
        // The angle has the same sign as the clockwise spin target without the extra turns, e.g.
        // index 3 gives −108°.
        return -(index * anglePerNumber);
    }


}
