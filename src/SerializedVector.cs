using System;

/// <summary>
/// A Vector3 that BinaryFormatter can save, as part of SerializedStrokeRecord.
/// </summary>
[Serializable]
public struct SerializedVector
{
    public float x;
    public float y;
    public float z;
}
