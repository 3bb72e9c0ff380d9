/*
 * Serializable value pair of a lane index and a position index.
 */
using System;

[Serializable]
public struct TrackPosition
{
    public int LaneIndex;

    public int PositionIndex;    
}
