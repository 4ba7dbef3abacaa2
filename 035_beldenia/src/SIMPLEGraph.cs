/*
 * Keeps three colored channels, each with a 1024-slot history that has its newest value at index
 * 0, and one Y range shared by all of them. Feed widens the channel's own bounds and pushes them
 * into Graph's static range, which only ever grows.
 */
using UnityEngine;

public class GraphChannel
{
    public int numPoints;
    public bool isActive;
    public float[] _data = new float[Graph.MAX_HISTORY];
    public Color _color = Color.white;
    /// <summary>
    /// Both bounds start at 0, so the range always includes zero: feeding 5 and then 3 gives 0 to
    /// 5.
    /// </summary>
    private float yMin = 0f;
    private float yMax = 0f;

    public GraphChannel(Color _C)
    {
        _color = _C;
    }

    public void Feed(float val)
    {
        if (val > yMax)
        {
            yMax = val;
            Graph.UpdateMax(yMin, yMax);
        }

        if (val < yMin)
        {
            yMin = val;
            Graph.UpdateMax(yMin, yMax);
        }

        // Shifts every slot one place toward the end, dropping the value at index 1023, so each
        // Feed copies 1023 values.
        for (int i = Graph.MAX_HISTORY - 1; i >= 1; i--)
            _data[i] = _data[i - 1];
        _data[0] = val;
        numPoints = Mathf.Min(numPoints + 1, Graph.MAX_HISTORY);
        isActive = true;
    }
}

public class Graph
{
    public static float YMin = 0f;
    public static float YMax;
    public const int MAX_HISTORY = 1024;
    public const int MAX_CHANNELS = 3;
    public static GraphChannel[] channel;

    static Graph()
    {
        channel = new GraphChannel[MAX_CHANNELS];
        channel[0] = new GraphChannel(Color.gray);
        channel[1] = new GraphChannel(Color.blue);
        channel[2] = new GraphChannel(Color.red);
    }

    public static void UpdateMax(float newMin, float newMax)
    {
        YMin = Mathf.Min(YMin, newMin);
        YMax = Mathf.Max(YMax, newMax);
    }
}
