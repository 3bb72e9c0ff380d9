/*
 * Counts frame time up toward an alert time. Update adds Time.deltaTime and returns whether the
 * alert time is reached, firing the optional callback once on the crossing frame; Reset restarts
 * it, and Loop carries the overshoot.
 */
using System;
using UnityEngine;

public class SimpleTimer
{
    private float m_currentTime;
    private float m_alertTime;
    private Action m_alertCallback;

    public SimpleTimer(float alertTime, Action alertCallback = null)
    {
        m_alertTime = alertTime;
        m_alertCallback = alertCallback;
    }

    public float NormalisedTime
    {
        get
        {
            return Mathf.Clamp01(m_currentTime / m_alertTime);
        }
    }

    public bool HasAlerted
    {
        get
        {
            return m_currentTime >= m_alertTime;
        }
    }

    public bool Update()
    {
        bool hadAlerted = HasAlerted;
        m_currentTime += Time.deltaTime;
        // Fires only on the frame the threshold is crossed, not on later Updates.
        if (m_alertCallback != null && !hadAlerted && HasAlerted)
        {
            m_alertCallback();
        }
        return HasAlerted;
    }

    public void Reset()
    {
        m_currentTime = 0f;
    }

    public void Reset(float alertTime)
    {
        m_currentTime = 0f;
        m_alertTime = alertTime;
    }

    public void Loop()
    {
        // Subtracts whole periods and keeps the overshoot: alert 2, current 5.5 leaves 1.5.
        while (m_currentTime >= m_alertTime)
        {
            m_currentTime -= m_alertTime;
        }
    }
}
