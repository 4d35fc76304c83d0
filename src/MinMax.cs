/*
 * Serializable float range; each read of randomValue draws afresh via Random.Range, and Clamp pins
 * a value into min..max.
 */
using UnityEngine;

[System.Serializable]
public struct MinMax
{
    public float min;
    public float max;

    public MinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float randomValue
    {
        get { return Random.Range(min, max); }
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, min, max);
    }
}
