/*
 * Serializable settings holding only whether level progression testing is enabled.
 */
using System;
using UnityEngine;
 


[Serializable]
public class LevelProgressionTestConfig {
    public bool IsEnabled;
}
