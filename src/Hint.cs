using System;
using UnityEngine;

/// <summary>
/// One notification that ProgressionHinter shows once the player's highest fame reaches
/// requiredFame.
/// </summary>
[Serializable]
public class Hint
{
    public float requiredFame;
    public string hintHeader;
    public string hintText;
    public float hintDuration = 8f;
    public Sprite hintImage;
}
