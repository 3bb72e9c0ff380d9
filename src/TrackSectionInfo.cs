/*
 * Holds serializable section data and groups every non-null section from the given assets into
 * buckets by difficulty. It hands out a random section from a bucket on request. Buckets are
 * indexed by each Difficulty's integer value, so the enum's values must run from 0 to n − 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TrackSectionInfo {
	public Difficulty Difficulty;
	public GameObject Object;
	public float Width = 12.5f;
};

[Serializable]
public class SectionProgression {
	public Difficulty Difficulty;
	public int Count;
	public float Speed = 6.0f;
};

[CreateAssetMenu(menuName = "Steak/Track Section Collection", order = 1)]
public class TrackSectionAsset : ScriptableObject {
	public TrackSectionInfo[] Sections;
}

public class GroupedTrackSections {
	private List<TrackSectionInfo>[] m_sections;

	public GroupedTrackSections(ICollection<TrackSectionAsset> assets) {
		Array difficulties = Enum.GetValues(typeof(Difficulty));
		m_sections = new List<TrackSectionInfo>[difficulties.Length];

		foreach(Difficulty diff in difficulties) {
			m_sections[(int)diff] = new List<TrackSectionInfo>();
			foreach(TrackSectionAsset asset in assets) {
				if (asset != null) {
					m_sections[(int)diff].AddRange(
						asset.Sections.Where(s => s != null && s.Difficulty == diff));
				}
			}
		}
	}

	public IList<TrackSectionInfo> GetSections(Difficulty difficulty) {
		return m_sections[(int)difficulty];
	}

	/// <summary>
	/// rand.Next excludes its upper bound, so the pick is uniform over the bucket. When the
	/// requested bucket is empty, the loop steps down through lower difficulty values until it
	/// reaches one that is not.
	/// </summary>
	public TrackSectionInfo GetSection(Difficulty difficulty, System.Random rand) {
		int diff = (int)difficulty;
		IList<TrackSectionInfo> sections = m_sections[diff];
		while (sections.Count == 0) {
			sections = m_sections[diff--];
		}

		return sections[rand.Next(0, sections.Count)];
	}
}
