using System;
using UnityEngine;

public static class JsonHelper
{
    // Parse a top-level JSON array into T[]
    public static T[] FromJson<T>(string json)
    {
        // JsonUtility ko wrapper chahiye array ke liye
        // isliye {"Items": ...} banate hai
        string wrapped = WrapArray(json);
        // JsonUtility cannot parse a bare top-level array, so the array is wrapped as the Items
        // field of a serializable class before parsing.
        var wrapper = JsonUtility.FromJson<Wrapper<T>>(wrapped);
        return wrapper.Items;
    }

    private static string WrapArray(string json)
    {
        // yaha hum non-transformed JSON ko seedha use kar rahe hain
        // ({"Items": [ {...}, {...} ]})
        return "{\"Items\":" + json + "}";
    }

    [Serializable]
    private class Wrapper<T>
    {
        /// <summary>
        /// Field name must stay "Items" to match the key written by WrapArray.
        /// </summary>
        public T[] Items;
    }
}
