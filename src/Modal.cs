/*
 * Makes a target GameObject visible or hidden by switching its active state, and ignores null
 * targets.
 */
using UnityEngine;

public class Modal : MonoBehaviour
{
    public void OpenModel(GameObject item)
    {
        if (item != null)
        {
            item.SetActive(true);
        }
    }
    public void CloseModel(GameObject item)
    {
        if (item != null)
        {
            item.SetActive(false);
        }
    }
}
