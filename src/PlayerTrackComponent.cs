/*
 * Scrolls a strip of track sections along +X for a positive speed, spawning new ones on the -X
 * side and destroying them past KillX, while stepping through TrackProgression stages that set
 * section difficulty and target speed. InitialPopulate must run before UpdateMovement: it resets
 * progression and speed, clears old sections and fills the strip. The owner calls UpdateMovement
 * each frame with the speed from GetSpeed.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

public class PlayerTrackComponent : MonoBehaviour
{
    private List<GameObject> m_activeSections = new List<GameObject>();

    public static readonly float KillX = 40f;
    public static readonly float MinX = -50f;
    public static readonly float MaxX = 30f;

    public Player Player;

    public GroupedTrackSections Sections;

    private System.Random m_random;
    /// <summary>
    /// X where the next section is placed; it moves with the track and drops by each section's
    /// width as sections are added.
    /// </summary>
    private float m_posX;
    public SectionProgression[] TrackProgression;
    private int m_progressionIndex;
    private int m_progressionSections;
    private int m_sectionIndex;

    private float m_trackspeed;
    private float m_targetTrackspeed;

    public void InitialPopulate()
    {
        // The strip starts at speed 8 and eases toward the first stage's speed.
        m_trackspeed = 8;

        m_sectionIndex = 0;
        m_random = new System.Random();
        m_posX = MaxX;

        m_progressionIndex = 0;
        m_progressionSections = 0;
        m_targetTrackspeed = TrackProgression[0].Speed;

        foreach (var section in m_activeSections)
        {
            DestroyImmediate(section);
        }
        m_activeSections.Clear();

        UpdateSections(false);
    }

    public float GetSpeed()
    {
        return m_trackspeed;
    }

    public void UpdateMovement(float speed, bool allcrashed)
    {
        // Speed changes by at most 2 units per second toward the target.
        m_trackspeed = Mathf.MoveTowards(m_trackspeed, m_targetTrackspeed, Time.deltaTime * 2.0f);

        Vector3 delta = new Vector3(Time.deltaTime * speed, 0);
        m_posX += delta.x;

        foreach (var section in m_activeSections)
        {
            Vector3 localPos = section.transform.localPosition + delta;
            section.transform.localPosition = localPos;
        }

        // At most one section, the oldest and furthest along +X, is removed per frame.
        if (m_activeSections[0].transform.localPosition.x > KillX)
        {
            DestroyImmediate(m_activeSections[0]);
            m_activeSections.RemoveAt(0);
        }

        UpdateSections(allcrashed);
    }

    private void UpdateSections(bool allcrashed)
    {
        // Fills from m_posX down past MinX: from MaxX 30 with sections 10 wide, sections go at 30,
        // 20, down to -40, leaving m_posX at -50, where filling stops.
        while (m_posX > MinX)
        {
            var progression = TrackProgression[m_progressionIndex];

            var sectionInfo = this.Sections.GetSection(progression.Difficulty, m_random);
            var sectionObj = Instantiate<GameObject>(sectionInfo.Object, this.transform);
            sectionObj.name = string.Format("Section_{0}", m_sectionIndex++);
            sectionObj.transform.localPosition = new Vector3(m_posX, 0);
            m_activeSections.Add(sectionObj);

            m_progressionSections++;

            if (m_progressionSections >= progression.Count)
            {
                // After the last stage its section count keeps repeating; unless allcrashed is
                // set, each repeat raises the target by a quarter of the current speed (at 12 the
                // target rises by 3), otherwise the target falls back to the last stage's speed.
                bool toplevel = m_progressionIndex + 1 >= TrackProgression.Length;

                m_progressionIndex = Mathf.Clamp(m_progressionIndex + 1, 0, TrackProgression.Length - 1);
                m_progressionSections = 0;

                if (toplevel && !allcrashed)
                {
                    m_targetTrackspeed += m_trackspeed * 0.25f;
                }
                else
                {
                    m_targetTrackspeed = TrackProgression[m_progressionIndex].Speed;
                }
            }

            m_posX -= sectionInfo.Width;
        }
    }
}
