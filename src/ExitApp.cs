/*
 * Quits the application through Application.Quit when ExitGame is called.
 */
using UnityEngine;

public class ExitApp : MonoBehaviour
{
    public void ExitGame()
    {
        Application.Quit();
    }
}
