using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Name -> GameObject table set in the inspector, kept as two parallel lists so Unity can
/// serialize it.
/// </summary>
[Serializable]
public class StringGameObjectDictionary
{
    [SerializeField] private List<string> keys = new List<string>();
    [SerializeField] private List<GameObject> values = new List<GameObject>();

    public GameObject this[string key]
    {
        get { return values[keys.IndexOf(key)]; }
    }
}
