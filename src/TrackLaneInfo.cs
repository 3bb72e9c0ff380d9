/*
 * Holds a 4 × 8 grid of lane slots: the world position of each slot, and which player owns it.
 * Moving takes two steps. StartMoving reserves the target while the player still holds its old
 * slot, then FinishMoving frees the old slot, so a moving player holds both.
 */
using UnityEngine;

public class TrackLaneInfo {
	public static readonly Vector3 RootPosition = new Vector3(2.0f, 0.0f, 3.0f);
	public const int PositionNotUsed = -1;
	public const int NumLanes = 4;
	public const int PositionsInLane = 8;
	public const float LaneOffsetZ = -2.5f;
	public const float LanePositionOffsetX = -2.5f;
	private Vector3[,] m_lanePositions;
	private int[,] m_lanePositionUser;

	public TrackLaneInfo() {
		m_lanePositions = new Vector3[NumLanes, PositionsInLane];
		m_lanePositionUser = new int[NumLanes, PositionsInLane];
	}

	/// <summary>
	/// Must run before use, because until then every owner reads 0, as if player 0 held every slot.
	/// As an example, lane 2, position 3 gets (2 − 7.5, 0, 3 − 5) = (−5.5, 0, −2).
	/// </summary>
	public void Clear() {
		for (int laneIndex = 0; laneIndex < NumLanes; laneIndex++) {
			for (int positionIndex = 0; positionIndex < PositionsInLane; ++positionIndex) {
				m_lanePositions[laneIndex, positionIndex] = RootPosition
					+ new Vector3(LanePositionOffsetX * positionIndex, 0.0f, LaneOffsetZ * laneIndex);
				m_lanePositionUser[laneIndex, positionIndex] = PositionNotUsed;
			}
		}
	}

	public TrackPosition SpawnPlayer(int playerIndex) {
		// Each player starts at position 1 in the lane matching its index, so the index must be
		// below NumLanes.
		TrackPosition pos = new TrackPosition { LaneIndex = playerIndex, PositionIndex = 1 };
		m_lanePositionUser[pos.LaneIndex, pos.PositionIndex] = playerIndex;
		return pos;
	}

	public void DespawnPlayer(int playerIndex) {
		for (int laneIndex = 0; laneIndex < NumLanes; laneIndex++) {
			for (int positionIndex = 0; positionIndex < PositionsInLane; ++positionIndex) {
				// Frees every slot the player owns, including a target reserved by a move that has
				// not finished.
				if (m_lanePositionUser[laneIndex, positionIndex] == playerIndex) {
					m_lanePositionUser[laneIndex, positionIndex] = PositionNotUsed;
				}
			}
		}
	}

	public Vector3 GetPosition(int playerIndex, TrackPosition pos) {
		return m_lanePositions[pos.LaneIndex, pos.PositionIndex];
	}

	public bool CanMoveLane(int playerIndex, TrackPosition pos, int delta) {
		int laneIndex = pos.LaneIndex + delta;
		if (laneIndex < 0 || laneIndex >= NumLanes) {
			return false;
		}
		// Checks only the target slot in the same position column; a slot reserved by another
		// player's move counts as taken.
		return m_lanePositionUser[laneIndex, pos.PositionIndex] == PositionNotUsed;
	}

	public bool CanMoveLanePosition(int playerIndex, TrackPosition pos, int delta) {
		int posIndex = pos.PositionIndex + delta;
		if (posIndex < 0 || posIndex >= PositionsInLane) {
			return false;
		}
		return m_lanePositionUser[pos.LaneIndex, posIndex] == PositionNotUsed;
	}

	public TrackPosition StartMoving(int playerIndex, TrackPosition pos, int deltaLane, int deltaPosition) {
		TrackPosition targetPos = pos;
		targetPos.LaneIndex += deltaLane;
		targetPos.PositionIndex += deltaPosition;

		// Reserve the target position
		m_lanePositionUser[targetPos.LaneIndex, targetPos.PositionIndex] = playerIndex;
		return targetPos;
	}

	public void FinishMoving(int playerIndex, TrackPosition pos) {
		// Old position is now free
		m_lanePositionUser[pos.LaneIndex, pos.PositionIndex] = PositionNotUsed;
	}
}
