/*
 * Wraps a completed level so it travels as one message object.
 */
using UnityEngine;

public class LevelCompletedMessage
{
    public Level levelData;

    public LevelCompletedMessage(Level levelData)
    {
        this.levelData = levelData;
    }
}
