/*
 * Forces a 1600×700 windowed resolution and survives scene loads.
 */
using UnityEngine;

public class ScreenScalling : MonoBehaviour
{
    void Awake()
    {
        // width x height (landscape)
        Screen.SetResolution(1600, 700, false);

        DontDestroyOnLoad(gameObject);
    }
}
