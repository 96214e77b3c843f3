/*
 * Maps a cell of a 6 by 6 grid to a label, an on-screen position and a scale. Rows narrow and move
 * deeper as y grows.
 */
using UnityEngine;

[System.Serializable]
public struct RoomPosition {
    const float ScaleToZ = 1.17f;
    public int x;
    public int y;
    public RoomPosition(int x, int y) {
        this.x = x;
        this.y = y;
    }
    public Vector3 position {
        get {
            return ModelPosition(x, y);
        }
    }
    public Vector3 scale {
        get {
            return Vector3.one * ModelScale(y);
        }
    }
    public bool exist {
        get {
            return 0 <= x && x < 6 && 0 <= y && y < 6;
        }
    }
    public string src {
        get {
            // The column letter comes from x, and the row digit counts down from 6: (0,0) gives
            // "A6" and (2,5) gives "C1".
            return (System.Char)((int)'A' + x) + string.Empty + (System.Char)((int)'0' + (6 - y));
        }
    }
    public static Vector3 ModelPosition(float x, float y) {
        Vector3 position;
        position.x = -260f * (1f - y * 0.06f) + x * 104f * (1f - y * 0.06f);
        position.y = 148 + y * 36;
        // The depth is taken at the row's centre. For y 0 it is 135 × 0.5 × 1.17 + 115 ≈ 193.98.
        position.z = ModelPositionZ(y + 0.5f);
        return position;
    }
    public static float ModelScale(float y) {
        return 135f + y * y * -2f;
    }
    public static float ModelPositionZ(float y) {
        if (y < 1f) {
            return ModelScale(0) * y * ScaleToZ + 115f;
        } else {
            return ModelScale(y) * ScaleToZ + ModelPositionZ(y - 1f);
        }
    }
}
